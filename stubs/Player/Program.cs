// Stand-in for the engine's player program: loads the native layer stand-in, lays out the first scene, runs the first
// frame (the game starts) and then carries out the commands read from standard input, one a line (PlayerSession.Help).
//   dotnet run --project stubs/Player -- [--data <dir>] [--dt <seconds>] [--quiet]
// Exit code: 0, or 1 when a command failed (e.g. an `until` that timed out), 2 for bad arguments.
using System;
using System.Globalization;
using System.IO;
using HeadlessNative;
using UnityEngine;

namespace HeadlessPlayer
{
    public static class Program
    {
        const string Usage =
            "usage: Player [--data <dir>] [--dt <seconds>] [--quiet]\n" +
            "  --data <dir>    the game's data folder (default: env GAME_DATA_ROOT, else ./data)\n" +
            "  --dt <seconds>  length of a frame (default 1/30 s)\n" +
            "  --quiet         no engine log on standard error (`log on` turns it on again)\n" +
            "Commands are read from standard input, one a line; `help` lists them.";

        public static int Main(string[] args)
        {
            float dt = 1f / 30f;
            for (int i = 0; i < args.Length; i++)
            {
                string a = args[i];
                if (a == "--data" && i + 1 < args.Length) HeadlessEngine.DataRoot = Path.GetFullPath(args[++i]);
                else if (a == "--dt" && i + 1 < args.Length && float.TryParse(args[i + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out dt) && dt > 0f) i++;
                else if (a == "--quiet") HeadlessEngine.LogToConsole = false;
                else if (a == "--help" || a == "-h") { Console.WriteLine(Usage); return 0; }
                else { Console.Error.WriteLine(Usage); return 2; }
            }

            NativeLayer.Install(typeof(xyjClient).Assembly);
            HeadlessScene.Build();
            PlayerSession session = new PlayerSession(Console.Out);
            session.DeltaTime = dt;
            session.RunFrames(1);

            bool echo = Console.IsInputRedirected;
            if (!echo) Console.WriteLine("headless player: `help` lists the commands");
            string line;
            while (!session.Finished)
            {
                if (!echo) Console.Write("> ");
                line = Console.ReadLine();
                if (line == null) break;
                if (echo && line.Trim().Length > 0) Console.WriteLine("> " + line.Trim());
                session.Execute(line);
                Console.Out.Flush();
            }
            if (!session.Finished) HeadlessEngine.Quit();
            return session.Failures > 0 ? 1 : 0;
        }
    }
}
