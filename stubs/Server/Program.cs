// Stand-in for the game's servers (first part): one program on 127.0.0.1 answering the client's HTTP requests.
//   GET /serverlist?cv=&lv=&chid=&device=   the server list: DomainInfo JSON with the shards of shards.json
//   GET /data/<version>/DataIOS/FileList.ab  the resource list: a bundle (zip) holding FileList.txt (= FileList.t3lk)
//   GET /data/<version>/DataIOS/<path>       a resource file of data/Raw/DataIOS (a bundle folder comes as a zip)
//   GET /upgrade                             the page the forced-upgrade prompt opens
// Options (or environment): --port N (GAME_SERVER_PORT, default 18080), --data DIR (GAME_DATA_ROOT, default the data
// folder beside Client.sln), --data-version N (default 10000000 = resource version 1.0.0.0),
// --force-upgrade / --can-upgrade (GAME_SERVER_UPGRADE=force|can): the list tells the client it must / may upgrade.
// Later parts (HTTP login, the TCP game server) add their handlers to Routes: ServerHost.cs (second part: the login
// routes, the game connection on TCP, console commands, more options).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        // ServiceManager.EControlCode
        public const int CC_UpdateList = 0, CC_AppCanUpgrade = 1, CC_AppForceUpgrade = 2, CC_None = 3;

        public static int Port = 18080;
        public static string DataRoot;
        public static int DataVersion = 10000000;
        public static int ControlCode = CC_None;

        public static string Host { get { return "127.0.0.1:" + Port; } }
        public static string ResourceFolder { get { return Path.Combine(DataRoot, "Raw", "DataIOS"); } }

        public delegate bool Route(HttpListenerContext context, string path);
        public static readonly List<Route> Routes = new List<Route> { ServerList, Resources, Upgrade };

        public static int Main(string[] args)
        {
            string env = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
            if (!string.IsNullOrEmpty(env)) Port = int.Parse(env);
            DataRoot = Environment.GetEnvironmentVariable("GAME_DATA_ROOT");
            env = Environment.GetEnvironmentVariable("GAME_SERVER_UPGRADE");
            if (env == "force") ControlCode = CC_AppForceUpgrade;
            else if (env == "can") ControlCode = CC_AppCanUpgrade;
            for (int i = 0; i < args.Length; i++)
            {
                string a = args[i];
                if (a == "--port" && i + 1 < args.Length) Port = int.Parse(args[++i]);
                else if (a == "--data" && i + 1 < args.Length) DataRoot = args[++i];
                else if (a == "--data-version" && i + 1 < args.Length) DataVersion = int.Parse(args[++i]);
                else if (a == "--force-upgrade") ControlCode = CC_AppForceUpgrade;
                else if (a == "--can-upgrade") ControlCode = CC_AppCanUpgrade;
                else if (ServerHost.Option(args, ref i)) { }
                else
                {
                    Console.Error.WriteLine("usage: Server [--port N] [--data DIR] [--data-version N] [--force-upgrade|--can-upgrade] " + ServerHost.Usage);
                    return 2;
                }
            }
            if (string.IsNullOrEmpty(DataRoot)) DataRoot = FindDataFolder();
            DataRoot = Path.GetFullPath(DataRoot);
            if (!Directory.Exists(ResourceFolder))
            {
                Console.Error.WriteLine("Server: no resource folder " + ResourceFolder);
                return 2;
            }

            ServerHost.Install();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            listener.Start();
            Console.WriteLine("Server: listening on http://" + Host + "/ (data " + DataRoot + ", data version " + DataVersion
                + (ControlCode == CC_AppForceUpgrade ? ", clients must upgrade" : ControlCode == CC_AppCanUpgrade ? ", clients may upgrade" : "") + ")");
            Console.Out.Flush();

            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
            while (!stop.WaitOne(0))
            {
                IAsyncResult pending = listener.BeginGetContext(null, null);
                if (WaitHandle.WaitAny(new WaitHandle[] { pending.AsyncWaitHandle, stop }) != 0) break;
                HttpListenerContext context = listener.EndGetContext(pending);
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
            listener.Close();
            return 0;
        }

        static string FindDataFolder()
        {
            foreach (string start in new string[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    if (File.Exists(Path.Combine(d.FullName, "Client.sln"))) return Path.Combine(d.FullName, "data");
                }
            }
            return Path.Combine(Directory.GetCurrentDirectory(), "data");
        }

        static void Handle(HttpListenerContext context)
        {
            string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
            int status = 404;
            try
            {
                foreach (Route route in Routes)
                {
                    if (route(context, path))
                    {
                        status = context.Response.StatusCode;
                        break;
                    }
                }
                if (status == 404) Send(context, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
            }
            catch (Exception e)
            {
                status = 500;
                Console.Error.WriteLine("Server: " + path + ": " + e);
                try { Send(context, 500, "text/plain", Encoding.UTF8.GetBytes("error")); } catch (Exception) { }
            }
            Console.WriteLine("Server: " + context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery + " -> " + status);
            Console.Out.Flush();
        }

        public static void Send(HttpListenerContext context, int status, string type, byte[] body)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = type;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.OutputStream.Close();
        }

        // ---- server list ----------------------------------------------------------------------------------------

        static bool ServerList(HttpListenerContext context, string path)
        {
            if (path != "/serverlist") return false;
            JsonObject domain = new JsonObject();
            domain["result_code"] = ControlCode;
            domain["list_version"] = 1;
            domain["unified_data_addr"] = "http://" + Host + "/data/";
            domain["unified_login_addr"] = Host;
            domain["data_version"] = DataVersion;
            domain["app_upgrade_addr"] = "http://" + Host + "/upgrade";
            domain["all_closed"] = false;
            domain["shards"] = LoadShards();
            Send(context, 200, "application/json", Encoding.UTF8.GetBytes(domain.ToJsonString()));
            return true;
        }

        static JsonArray LoadShards()
        {
            string file = Path.Combine(AppContext.BaseDirectory, "shards.json");
            JsonNode root = JsonNode.Parse(File.ReadAllText(file));
            JsonArray shards = root["shards"].AsArray().DeepClone().AsArray();
            // The client builds a shard's data address from the shard's own data_version: 0 means this list's version.
            foreach (JsonNode shard in shards)
            {
                if ((int)shard["data_version"] == 0) shard["data_version"] = DataVersion;
            }
            return shards;
        }

        // ---- resource update files -------------------------------------------------------------------------------

        static bool Resources(HttpListenerContext context, string path)
        {
            // /data/<version>/DataIOS/<relative path>
            string[] parts = path.TrimStart('/').Split('/', 4);
            if (parts.Length < 4 || parts[0] != "data" || parts[2] != "DataIOS") return false;
            string relative = parts[3];
            if (relative.Contains("..")) return false;

            if (relative == "FileList.ab")
            {
                string list = Path.Combine(ResourceFolder, "FileList.t3lk");
                if (!File.Exists(list)) return false;
                Send(context, 200, "application/octet-stream", Zip(new Dictionary<string, byte[]> { { "FileList.txt", File.ReadAllBytes(list) } }));
                return true;
            }

            string full = Path.Combine(ResourceFolder, relative);
            if (File.Exists(full))
            {
                Send(context, 200, "application/octet-stream", File.ReadAllBytes(full));
                return true;
            }
            if (Directory.Exists(full))
            {
                string top = Path.GetFileName(full.TrimEnd('/'));
                Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();
                foreach (string f in Directory.GetFiles(full, "*", SearchOption.AllDirectories))
                    entries[top + "/" + Path.GetRelativePath(full, f).Replace('\\', '/')] = File.ReadAllBytes(f);
                Send(context, 200, "application/octet-stream", Zip(entries));
                return true;
            }
            return false;
        }

        static byte[] Zip(Dictionary<string, byte[]> entries)
        {
            MemoryStream ms = new MemoryStream();
            using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            {
                List<string> names = new List<string>(entries.Keys);
                names.Sort(StringComparer.Ordinal);
                foreach (string name in names)
                {
                    using (Stream s = zip.CreateEntry(name).Open()) s.Write(entries[name], 0, entries[name].Length);
                }
            }
            return ms.ToArray();
        }

        static bool Upgrade(HttpListenerContext context, string path)
        {
            if (path != "/upgrade") return false;
            Send(context, 200, "text/plain", Encoding.UTF8.GetBytes("A new client version is available."));
            return true;
        }
    }
}
