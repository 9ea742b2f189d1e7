// Stand-in for the game server's system services (the system and HUD part of the stand-in server): the GM commands that
// the client sends as DEBUG:CMD (bool addEntity, string destination, string command, string arguments). It carries out
// the ones it can on the sender's character - "ug LEVEL" sets the level (DB_UPD_PLR USER:LEVEL) - answers each
// command with a line on the system chat channel (STRING:CHAT), and logs the rest as not answered.
using System;
using System.Collections.Generic;
using FenteDex;
using ZenraLix;

namespace GameServer
{
    public static partial class GameService
    {
        static partial void RegisterSystem(string dataRoot)
        {
            Messages.SetDelegate("DEBUG:CMD", (ref BitMemStream m) => Current.OnDebugCommand(ref m));
        }

        internal partial class Session
        {
            public void OnDebugCommand(ref BitMemStream m)
            {
                bool addEntity = false;
                string dst = string.Empty, command = string.Empty, args = string.Empty;
                m.Serial(ref addEntity);
                m.Serial(ref dst);
                m.Serial(ref command);
                m.Serial(ref args);
                Log("#" + Id + " DEBUG:CMD " + dst + " " + command + " " + args);
                if (Playing == null)
                {
                    Log("#" + Id + " DEBUG:CMD without a character (not answered)");
                    return;
                }
                switch (command.ToLowerInvariant())
                {
                    case "ug":
                        SetLevel(args);
                        break;
                    default:
                        Log("#" + Id + " DEBUG:CMD " + command + " (not answered)");
                        SystemLine("unknown command: " + command);
                        break;
                }
            }

            void SetLevel(string args)
            {
                uint level;
                if (!uint.TryParse(args.Trim(), out level) || level < 1 || level > ushort.MaxValue)
                {
                    SystemLine("ug: a level from 1 is needed, not \"" + args + "\"");
                    return;
                }
                uint old = Playing.Level;
                Playing.Level = level;
                BitMemStream db = Body("DB_UPD_PLR");
                Database.WriteDelta(db, ServerTick, new List<KeyValuePair<string, long>>
                {
                    new KeyValuePair<string, long>("USER:LEVEL", level),
                });
                Send(db, SystemLineBody("level " + old + " -> " + level));
            }

            /// <summary>A line on the system chat channel from nobody (STRING:CHAT).</summary>
            public void SystemLine(string text)
            {
                Send(SystemLineBody(text));
            }

            static BitMemStream SystemLineBody(string text)
            {
                BitMemStream body = Body("STRING:CHAT");
                ulong sender = 0;
                uint senderName = 0;
                byte channel = (byte)Common.TChatChannel.system, color = 0;
                body.SerialUInt64(ref sender);
                body.Serial(ref senderName);
                body.Serial(ref channel);
                body.Serial(ref color);
                body.SerialUnicodeString(ref text);
                return body;
            }
        }
    }
}
