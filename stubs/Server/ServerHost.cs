// Stand-in for the game's servers (second part): hooks the login (LoginService) and the game connection (GameService)
// into the stand-in server program, and runs the whole server inside another program (in-process tests).
//   Program:   ServerHost.Option(args, ref i) takes the options below; ServerHost.Install() starts the game connection,
//              adds the login routes and reads console commands on standard input:
//                drop [ACCOUNT]   close the game connections (of one account), as a server would drop them
//                sessions         the open game connections
//                accounts         the accounts and their characters
//   Options (or environment): --game-port N (GAME_SERVER_GAME_PORT, default 18081), --accounts FILE
//   (GAME_SERVER_ACCOUNTS_FILE: keep the accounts in FILE too, e.g. data/Persistent/accounts.json),
//   --start MAP,X,Y,Z (GAME_SERVER_START: map id and client position where new characters start, default 1,10,0,10).
//   In-process:  using (ServerHost host = ServerHost.Start(dataRoot)) { ... host.LoginAddress ... }   (free ports)
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServer
{
    public sealed class ServerHost : IDisposable
    {
        public static int GamePort = 18081;
        public static string AccountsFile;

        public int HttpPort { get; private set; }
        public int GamePortInUse { get { return GameService.Port; } }
        /// <summary>The shard's login address ("127.0.0.1:port"), as the server list hands it out.</summary>
        public string LoginAddress { get { return "127.0.0.1:" + HttpPort; } }

        HttpListener mListener;
        Thread mThread;

        static ServerHost()
        {
            string env = Environment.GetEnvironmentVariable("GAME_SERVER_GAME_PORT");
            if (!string.IsNullOrEmpty(env)) GamePort = int.Parse(env);
            AccountsFile = Environment.GetEnvironmentVariable("GAME_SERVER_ACCOUNTS_FILE");
            env = Environment.GetEnvironmentVariable("GAME_SERVER_START");
            if (!string.IsNullOrEmpty(env)) SetStart(env);
        }

        /// <summary>Takes one of this part's options at args[i] (moving i past its value); false when it is none.</summary>
        public static bool Option(string[] args, ref int i)
        {
            string a = args[i];
            if (i + 1 >= args.Length) return false;
            if (a == "--game-port") GamePort = int.Parse(args[++i]);
            else if (a == "--accounts") AccountsFile = args[++i];
            else if (a == "--start") SetStart(args[++i]);
            else return false;
            return true;
        }

        public const string Usage = "[--game-port N] [--accounts FILE] [--start MAP,X,Y,Z]";

        static void SetStart(string text)
        {
            string[] p = text.Split(',');
            GameService.StartMap = ushort.Parse(p[0], CultureInfo.InvariantCulture);
            GameService.StartX = float.Parse(p[1], CultureInfo.InvariantCulture);
            GameService.StartY = float.Parse(p[2], CultureInfo.InvariantCulture);
            GameService.StartZ = float.Parse(p[3], CultureInfo.InvariantCulture);
        }

        /// <summary>Starts the game connection beside Program's HTTP server, adds the login routes, reads console
        /// commands.</summary>
        public static void Install()
        {
            if (!string.IsNullOrEmpty(AccountsFile)) Accounts.Shared.Load(AccountsFile);
            if (!Program.Routes.Contains(LoginService.Route)) Program.Routes.Add(LoginService.Route);
            GameService.Start(Program.DataRoot, GamePort);
            new Thread(ConsoleLoop) { IsBackground = true, Name = "server console" }.Start();
        }

        static void ConsoleLoop()
        {
            while (true)
            {
                string line;
                try { line = Console.ReadLine(); } catch (Exception) { return; }
                if (line == null) return;
                Console.Write(Command(line));
                Console.Out.Flush();
            }
        }

        /// <summary>Carries out one console command; what it prints.</summary>
        public static string Command(string line)
        {
            string[] w = line.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) return "";
            switch (w[0])
            {
                case "drop":
                    return "dropped " + GameService.Drop(w.Length > 1 ? w[1] : null) + "\n";
                case "sessions":
                    return GameService.Describe();
                case "accounts":
                {
                    StringBuilder sb = new StringBuilder();
                    lock (Accounts.Shared.Sync)
                    {
                        foreach (Account a in Accounts.Shared.All())
                        {
                            sb.Append(a.Name).Append(a.Guest ? " (guest)" : "").Append(':');
                            foreach (Character c in a.Characters) sb.Append(' ').Append(c.Slot).Append('=').Append(c.Name).Append(" L").Append(c.Level);
                            sb.Append('\n');
                        }
                    }
                    return sb.ToString();
                }
                default:
                    return GameService.SocialCommand(line) ?? "commands: drop [ACCOUNT], sessions, accounts, announce TEXT, horn NAME TEXT, msgkey KEY, dynstring FORMAT|ARG..., together NAME NAME\n";
            }
        }

        // ---- in-process ---------------------------------------------------------------------------------------------

        /// <summary>The whole server (server list, resources, login, game connection) on free ports of 127.0.0.1.</summary>
        public static ServerHost Start(string dataRoot)
        {
            ServerHost host = new ServerHost();
            Program.DataRoot = Path.GetFullPath(dataRoot);
            host.HttpPort = FreePort();
            Program.Port = host.HttpPort;
            if (!Program.Routes.Contains(LoginService.Route)) Program.Routes.Add(LoginService.Route);
            host.mListener = new HttpListener();
            host.mListener.Prefixes.Add("http://127.0.0.1:" + host.HttpPort + "/");
            host.mListener.Start();
            GameService.Start(Program.DataRoot, 0);     // after the HTTP port is held: its free game port can't take it
            host.mThread = new Thread(host.Serve) { IsBackground = true, Name = "server http" };
            host.mThread.Start();
            return host;
        }

        static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        void Serve()
        {
            HttpListener listener = mListener;
            while (true)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        static void Handle(HttpListenerContext context)
        {
            string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
            try
            {
                foreach (Program.Route route in Program.Routes)
                    if (route(context, path)) return;
                Program.Send(context, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Server: " + path + ": " + e);
                try { Program.Send(context, 500, "text/plain", Encoding.UTF8.GetBytes("error")); } catch (Exception) { }
            }
        }

        public void Dispose()
        {
            try { mListener.Close(); } catch (Exception) { }
            GameService.Stop();
        }
    }
}
