// Stand-in for the game server's chat, string and friend services and for the invite web service (third part of the
// stand-in server, social domain).
// Game connection: STRING:CHAT_WITH_CHANNEL relayed as STRING:CHAT to the characters the channel reaches (say: the same
// map, universe: everyone in the world, team/guild: the members the team and guild parts name, shout: a horn, sent as
// STRING:UCSTRING with the VIP flag), STRING:FRIEND_PRIVATE_CHAT to one character (channel tell); texts over 512 UTF-8
// bytes are refused with STRING:MSG_KEY CHAT_WORDS_LIMIT as the client checks them; the string manager's
// STRING_MANAGER:STRING_RQ answered from the server's string table (names of characters, dynamic string formats).
// Broadcasts: Broadcast (STRING:UCSTRING without the flag: an announcement), Horn (with the flag), MessageKey
// (STRING:MSG_KEY), DynString (STRING_MANAGER:PHRASE_SEND then STRING:DYN_STRING); console commands announce, horn,
// msgkey, dynstring, together.
// FRIEND:* kept per character: find by role id, apply, approve, refuse, delete, online/offline as clients enter and
// leave, give/get energy with daily counts, the last-chat list, SHOW_MENU; FRIEND:RECOMMEND after two characters
// played together (PlayedTogether), sent at once or when they next enter.
// HTTP (the InviteUrl setting, path /invite): generateInviteCode.php, queryInviteCode.php, invite.php with
// InviteManager's parameters and MD5 signature (the InviteMD5Key of client_config); a code per account with an expiry,
// the accounts that entered each code counted. The answers are InviteManager's CodeInfoResult / InviteGiftResult.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Xml.Linq;
using FenteDex;
using ZenraLix;

namespace GameServer
{
    public partial class Character
    {
        /// <summary>The id the client's friend messages carry: the role id in the bits above 24 (FriendManager).</summary>
        public ulong FullId { get { return (ulong)RoleId << 24; } }
        public readonly List<Character> Friends = new List<Character>();
        /// <summary>Characters that asked to be this one's friend.</summary>
        public readonly List<Character> Applicants = new List<Character>();
        public readonly List<Character> LastChat = new List<Character>();
        /// <summary>Energy this character gave each friend today.</summary>
        public readonly Dictionary<Character, int> GaveEnergy = new Dictionary<Character, int>();
        /// <summary>Energy each friend gave this character, not collected yet.</summary>
        public readonly Dictionary<Character, int> EnergyFrom = new Dictionary<Character, int>();
        public int EnergyGivenToday, EnergyCollectedToday, EnergyCollected;
        public DateTime EnergyDay;
        /// <summary>Friend points earned with each character played with; recommendations not delivered yet.</summary>
        public readonly Dictionary<Character, int> FriendPoints = new Dictionary<Character, int>();
        public readonly List<Character> PendingRecommend = new List<Character>();
        /// <summary>Private lines received (sender name: text), for the server's log and tests.</summary>
        public readonly List<string> PrivateLines = new List<string>();
    }

    public partial class Account
    {
        public string InviteCode { get; set; }
        public DateTime InviteExpiry { get; set; }
        /// <summary>Accounts that entered each of this account's codes (code -> count).</summary>
        public Dictionary<string, int> InviteCounts { get; set; } = new Dictionary<string, int>();
        /// <summary>The code this account entered (null: none yet).</summary>
        public string EnteredInviteCode { get; set; }
    }

    public static partial class GameService
    {
        public const int ChatMaxBytes = 512;
        public const int EnergyGiveLimit = 10, EnergyGetLimit = 10, EnergyPerGift = 5;
        public const int FriendPointsTogether = 10, FriendLimit = 50;
        // TChatChannel
        const byte Say = 0, Shout = 1, Team = 2, Region = 3, Tell = 4, Universe = 5, Guild = 6, SystemChannel = 7;
        // FRIEND_TYPE
        const uint FriendList = 0, ApproveList = 1;

        static readonly Dictionary<uint, string> sStrings = new Dictionary<uint, string>();
        static readonly Dictionary<string, uint> sStringIds = new Dictionary<string, uint>();
        static uint sNextDynString = 1;
        static string sInviteKey = "";
        static int sInviteCodeLength = 10;
        /// <summary>How long an invite code lasts.</summary>
        public static TimeSpan InviteLifetime = TimeSpan.FromDays(7);

        static partial void RegisterSocial(string dataRoot)
        {
            Messages.SetDelegate("STRING:CHAT_WITH_CHANNEL", (ref BitMemStream m) => sCurrent.OnChannelChat(ref m));
            Messages.SetDelegate("STRING:FRIEND_PRIVATE_CHAT", (ref BitMemStream m) => sCurrent.OnPrivateChat(ref m));
            Messages.SetDelegate("STRING_MANAGER:STRING_RQ", (ref BitMemStream m) => sCurrent.OnStringRequest(ref m));
            Messages.SetDelegate("FRIEND:FIND", (ref BitMemStream m) => sCurrent.OnFriendFind(ref m));
            Messages.SetDelegate("FRIEND:APPLY", (ref BitMemStream m) => sCurrent.OnFriendApply(ref m));
            Messages.SetDelegate("FRIEND:APPROVE", (ref BitMemStream m) => sCurrent.OnFriendAnswer(ref m, true));
            Messages.SetDelegate("FRIEND:REFUSE", (ref BitMemStream m) => sCurrent.OnFriendAnswer(ref m, false));
            Messages.SetDelegate("FRIEND:DELETE", (ref BitMemStream m) => sCurrent.OnFriendDelete(ref m));
            Messages.SetDelegate("FRIEND:GIVE_ENERGY", (ref BitMemStream m) => sCurrent.OnGiveEnergy(ref m));
            Messages.SetDelegate("FRIEND:GET_ENERGY", (ref BitMemStream m) => sCurrent.OnGetEnergy(ref m));
            Messages.SetDelegate("FRIEND:SHOW_MENU", (ref BitMemStream m) => sCurrent.OnShowMenu(ref m));
            Messages.SetDelegate("FRIEND:ADD_LAST_CHAT", (ref BitMemStream m) => sCurrent.OnAddLastChat(ref m));
            LoadInviteSettings(dataRoot);
            if (!Program.Routes.Contains(InviteRoute)) Program.Routes.Add(InviteRoute);
        }

        // ---- strings ----------------------------------------------------------------------------------------------

        /// <summary>The id of a string in the server's table (made on first use; ids start at 9000).</summary>
        public static uint StringId(string text)
        {
            lock (sStrings)
            {
                uint id;
                if (sStringIds.TryGetValue(text, out id)) return id;
                id = 9000 + (uint)sStrings.Count;
                sStrings[id] = text;
                sStringIds[text] = id;
                return id;
            }
        }

        static List<Session> InWorld()
        {
            List<Session> list = new List<Session>();
            lock (sLock) foreach (Session s in sSessions) if (s.InTheWorld && s.Playing != null) list.Add(s);
            return list;
        }

        internal static Session SessionOf(Character c)
        {
            foreach (Session s in InWorld()) if (s.Playing == c) return s;
            return null;
        }

        /// <summary>A character by its full id or its role id (the id the friend panel shows).</summary>
        public static Character FindCharacter(ulong id)
        {
            lock (Accounts.Shared.Sync)
            {
                foreach (Account a in Accounts.Shared.All())
                    foreach (Character c in a.Characters)
                        if (c.FullId == id || c.RoleId == id) return c;
            }
            return null;
        }

        public static Character FindCharacter(string name)
        {
            lock (Accounts.Shared.Sync)
            {
                foreach (Account a in Accounts.Shared.All())
                    foreach (Character c in a.Characters)
                        if (string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase)) return c;
            }
            return null;
        }

        // ---- broadcasts ---------------------------------------------------------------------------------------------

        /// <summary>An announcement to everyone in the world (STRING:UCSTRING without the VIP flag).</summary>
        public static int Broadcast(string text)
        {
            List<Session> all = InWorld();
            foreach (Session s in all)
            {
                BitMemStream body = Body("STRING:UCSTRING");
                string t = text;
                bool flag = false;
                body.Serial(ref t);
                body.Serial(ref flag);
                s.Send(body);
            }
            Log("announce \"" + text + "\" to " + all.Count);
            return all.Count;
        }

        /// <summary>A horn (VIP) line of a character to everyone in the world (STRING:UCSTRING with the flag, the name and
        /// the id).</summary>
        public static int Horn(Character from, string text)
        {
            List<Session> all = InWorld();
            foreach (Session s in all)
            {
                BitMemStream body = Body("STRING:UCSTRING");
                string t = text, name = from.Name;
                bool flag = true;
                ulong id = from.FullId;
                body.Serial(ref t);
                body.Serial(ref flag);
                body.Serial(ref name);
                body.SerialUInt64(ref id);
                s.Send(body);
            }
            Log("horn of " + from.Name + " \"" + text + "\" to " + all.Count);
            return all.Count;
        }

        /// <summary>A message code (STRING:MSG_KEY) to one character, or to everyone when to is null.</summary>
        public static int MessageKey(Character to, string key)
        {
            int n = 0;
            foreach (Session s in InWorld())
            {
                if (to != null && s.Playing != to) continue;
                s.SendMessageKey(key);
                n++;
            }
            return n;
        }

        /// <summary>A dynamic string (format with %s names) to everyone: STRING_MANAGER:PHRASE_SEND, then STRING:DYN_STRING.
        /// The format's %s take the arguments as string ids.</summary>
        public static int DynString(string format, params string[] args)
        {
            uint dyn;
            lock (sStrings) dyn = sNextDynString++;
            uint formatId = StringId(format);
            List<Session> all = InWorld();
            foreach (Session s in all)
            {
                BitMemStream phrase = Body("STRING_MANAGER:PHRASE_SEND");
                uint d = dyn, f = formatId;
                phrase.Serial(ref d);
                phrase.Serial(ref f);
                foreach (string a in args)
                {
                    uint id = StringId(a);
                    phrase.Serial(ref id);
                }
                BitMemStream show = Body("STRING:DYN_STRING");
                show.Serial(ref d);
                s.Send(phrase, show);
            }
            Log("dynamic string " + dyn + " \"" + format + "\" to " + all.Count);
            return all.Count;
        }

        /// <summary>from asks to be to's friend (to sees the request now if in the world, else when entering); false when
        /// they are friends already, from asked before or from is to.</summary>
        public static bool Apply(Character from, Character to)
        {
            if (to == from || from.Friends.Contains(to) || to.Applicants.Contains(from))
            {
                Log("FRIEND:APPLY of " + from.Name + " to " + to.Name + ": already a friend, asked or oneself");
                return false;
            }
            to.Applicants.Add(from);
            Session s = SessionOf(to);
            if (s != null) s.Send(Session.FriendAdd(ApproveList, from, null));
            Log(from.Name + " asks " + to.Name + " to be friends");
            return true;
        }

        /// <summary>Makes a and b friends (as an approved request does), telling those in the world.</summary>
        public static void MakeFriends(Character a, Character b)
        {
            if (a.Friends.Contains(b)) return;
            a.Applicants.Remove(b);
            b.Applicants.Remove(a);
            a.Friends.Add(b);
            b.Friends.Add(a);
            Session s = SessionOf(a);
            if (s != null) s.Send(Session.FriendAdd(FriendList, b, a));
            s = SessionOf(b);
            if (s != null) s.Send(Session.FriendAdd(FriendList, a, b));
        }

        /// <summary>Ends the friendship of a and b (as FRIEND:DELETE does), telling those in the world.</summary>
        public static void Unfriend(Character a, Character b)
        {
            if (!a.Friends.Remove(b)) return;
            b.Friends.Remove(a);
            a.GaveEnergy.Remove(b);
            b.GaveEnergy.Remove(a);
            a.EnergyFrom.Remove(b);
            b.EnergyFrom.Remove(a);
            Session s = SessionOf(a);
            if (s != null) s.Send(Session.FriendDeleted(FriendList, b));
            s = SessionOf(b);
            if (s != null) s.Send(Session.FriendDeleted(FriendList, a));
        }

        /// <summary>A chat line of a character on a channel, to the characters in the world it reaches; how many.</summary>
        public static int Relay(Character from, byte channel, string text)
        {
            List<Session> reach = new List<Session>();
            foreach (Session s in InWorld()) if (s.Reaches(from, channel)) reach.Add(s);
            foreach (Session s in reach) s.SendChat(from, channel, text);
            Log(from.Name + " on channel " + channel + ": \"" + text + "\" to " + reach.Count);
            return reach.Count;
        }

        /// <summary>Two characters played together (e.g. finished a dungeon in one team): each earns friend points with the
        /// other and gets FRIEND:RECOMMEND (now if in the world, else when entering).</summary>
        public static void PlayedTogether(Character a, Character b)
        {
            if (a == null || b == null || a == b) return;
            foreach (Character[] pair in new[] { new[] { a, b }, new[] { b, a } })
            {
                Character me = pair[0], other = pair[1];
                int points;
                me.FriendPoints.TryGetValue(other, out points);
                me.FriendPoints[other] = points + FriendPointsTogether;
                Session s = SessionOf(me);
                if (s != null) s.SendRecommend(other);
                else if (!me.PendingRecommend.Contains(other)) me.PendingRecommend.Add(other);
            }
            Log(a.Name + " and " + b.Name + " played together (+" + FriendPointsTogether + " friend points)");
        }

        /// <summary>Sends a character in the world to a map (the world's TP:DEST), as leaving a dungeon does; false when it is
        /// not in the world.</summary>
        public static bool SendToMap(Character c, ushort map, float x, float z)
        {
            Session s = SessionOf(c);
            if (s == null) return false;
            s.TeleportTo(map, x, z);
            return true;
        }

        /// <summary>The console's social commands (announce TEXT, horn NAME TEXT, msgkey KEY, dynstring FORMAT [ARG...],
        /// together NAME NAME); null when the line is none of them.</summary>
        public static string SocialCommand(string line)
        {
            string[] w = line.Trim().Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) return null;
            string rest = line.Trim().Length > w[0].Length ? line.Trim().Substring(w[0].Length).Trim() : "";
            switch (w[0])
            {
                case "announce":
                    return "announced to " + Broadcast(rest) + "\n";
                case "horn":
                {
                    Character c = w.Length > 2 ? FindCharacter(w[1]) : null;
                    if (c == null) return "horn NAME TEXT: no such character\n";
                    return "horn to " + Horn(c, w[2]) + "\n";
                }
                case "msgkey":
                    return "message key to " + MessageKey(null, rest) + "\n";
                case "dynstring":
                {
                    string[] p = rest.Split('|');
                    string[] args = new string[p.Length - 1];
                    Array.Copy(p, 1, args, 0, args.Length);
                    return "dynamic string to " + DynString(p[0], args) + "\n";
                }
                case "together":
                {
                    string[] names = rest.Split(' ');
                    Character a = FindCharacter(names[0]), b = names.Length > 1 ? FindCharacter(names[1]) : null;
                    if (a == null || b == null) return "together NAME NAME: no such character\n";
                    PlayedTogether(a, b);
                    return "recommended\n";
                }
            }
            return null;
        }

        // ---- one connection -----------------------------------------------------------------------------------------

        internal partial class Session
        {
            /// <summary>The client entered the world (READY answered).</summary>
            public bool InTheWorld;

            partial void EnterSocial(List<KeyValuePair<string, long>> values)
            {
                values.Add(new KeyValuePair<string, long>("USER:FRIEND_UPPER_LIMIT", FriendLimit));
                values.Add(new KeyValuePair<string, long>("USER:FRIEND_GET_ENERGY_LIMIT", EnergyGetLimit));
                values.Add(new KeyValuePair<string, long>("USER:GIVE_ENERGY_FRIEND_NUM_LIMIT", EnergyGiveLimit));
            }

            partial void EnteredSocial()
            {
                InTheWorld = true;
                Character me = Playing;
                ResetEnergyDay(me);
                List<BitMemStream> bodies = new List<BitMemStream>();
                foreach (Character f in me.Friends) bodies.Add(FriendAdd(FriendList, f, me));
                foreach (Character f in me.Applicants) bodies.Add(FriendAdd(ApproveList, f, null));
                foreach (Character f in me.LastChat)
                {
                    BitMemStream last = Body("FRIEND:ADD_LAST_CHAT");
                    WriteInfo(last, f, null);
                    bodies.Add(last);
                }
                if (bodies.Count > 0) Send(bodies, null);
                foreach (Character f in me.Friends)
                {
                    Session s = SessionOf(f);
                    if (s != null) s.SendId("FRIEND:ONLINE", me.FullId);
                }
                foreach (Character other in me.PendingRecommend) SendRecommend(other);
                me.PendingRecommend.Clear();
            }

            partial void LeftSocial()
            {
                if (!InTheWorld || Playing == null) return;
                InTheWorld = false;
                Character me = Playing;
                if (SessionOf(me) != null) return;
                foreach (Character f in me.Friends)
                {
                    Session s = SessionOf(f);
                    if (s != null) s.SendId("FRIEND:OFFLINE", me.FullId);
                }
            }

            // ---- chat ----

            public void OnChannelChat(ref BitMemStream m)
            {
                byte channel = 0;
                string text = "";
                m.Serial(ref channel);
                m.SerialUnicodeString(ref text);
                if (Playing == null) return;
                if (!CheckChat(text)) return;
                // An item link ($ and a bag slot, UIBagTooltipPanel.OnSendBtnClick): the name of the sender's item there.
                text = System.Text.RegularExpressions.Regex.Replace(text, @"\$(\d{3})", t => { int slot = int.Parse(t.Groups[1].Value);
                    return slot < Character.BagSlots && Playing.Items[slot] != null ? ItemName(Playing.Items[slot].Sheet) : t.Value; });
                if (channel == Shout)
                {
                    Horn(Playing, text);
                    return;
                }
                Relay(Playing, channel, text);
            }

            // The team and guild parts tell whether a character is in the sender's team / guild (channel 2 / 6).
            partial void ReachesMember(byte channel, Character other, ref bool reached);
            partial void ReachesGuildMember(byte channel, Character other, ref bool reached);

            internal bool Reaches(Character from, byte channel)
            {
                bool reached;
                switch (channel)
                {
                    case Universe:
                    case SystemChannel:
                        return true;
                    case Say:
                    case Region:
                        return Playing.MapId == from.MapId;
                    default:
                        // team and guild: the members the team / guild parts name (none known: only the sender).
                        reached = Playing == from;
                        SessionOf(from)?.ReachesMember(channel, Playing, ref reached);
                        SessionOf(from)?.ReachesGuildMember(channel, Playing, ref reached);
                        return reached;
                }
            }

            bool CheckChat(string text)
            {
                if (Encoding.UTF8.GetByteCount(text ?? "") > ChatMaxBytes)
                {
                    Log("#" + Id + " chat over " + ChatMaxBytes + " bytes refused");
                    SendMessageKey("CHAT_WORDS_LIMIT");
                    return false;
                }
                return !string.IsNullOrEmpty(text);
            }

            public void SendChat(Character from, byte channel, string text)
            {
                BitMemStream body = Body("STRING:CHAT");
                ulong id = from.FullId;
                uint nameId = StringId(from.Name);
                byte color = 0;
                body.SerialUInt64(ref id);
                body.Serial(ref nameId);
                body.Serial(ref channel);
                body.Serial(ref color);
                body.SerialUnicodeString(ref text);
                Send(body);
            }

            // SendMessageKey (STRING:MSG_KEY): the items part's.

            public void OnPrivateChat(ref BitMemStream m)
            {
                ulong to = 0;
                string text = "";
                m.SerialUInt64(ref to);
                m.SerialUnicodeString(ref text);
                if (Playing == null || !CheckChat(text)) return;
                Character other = FindCharacter(to);
                Session s = other == null ? null : SessionOf(other);
                if (s == null)
                {
                    Log("#" + Id + " private chat to " + to + ": not in the world");
                    SendMessageKey("FRIEND_NOT_ONLINE");
                    return;
                }
                s.SendChat(Playing, Tell, text);
                other.PrivateLines.Add(Playing.Name + ": " + text);
                AddLastChat(Playing, other);
                s.AddLastChat(other, Playing);
                Log("#" + Id + " " + Playing.Name + " tells " + other.Name + ": \"" + text + "\"");
            }

            void AddLastChat(Character me, Character other)
            {
                if (me.LastChat.Contains(other)) return;
                me.LastChat.Add(other);
                BitMemStream body = Body("FRIEND:ADD_LAST_CHAT");
                WriteInfo(body, other, null);
                Send(body);
            }

            public void OnAddLastChat(ref BitMemStream m)
            {
                ulong id = 0;
                m.SerialUInt64(ref id);
                Character other = FindCharacter(id);
                if (other != null && other != Playing) AddLastChat(Playing, other);
            }

            public void OnStringRequest(ref BitMemStream m)
            {
                uint id = 0;
                m.Serial(ref id);
                string text;
                lock (sStrings) if (!sStrings.TryGetValue(id, out text)) text = "";
                BitMemStream body = Body("STRING_MANAGER:STRING_RESP");
                body.Serial(ref id);
                body.Serial(ref text);
                Send(body);
            }

            // ---- friends ----

            /// <summary>FriendInfo.SerialInfo's fields; the energy counts when viewer is given (its friend list).</summary>
            static void WriteInfo(BitMemStream b, Character c, Character viewer)
            {
                bool online = SessionOf(c) != null;
                byte level = (byte)c.Level;
                byte sex = (byte)((c.VisualC >> 8) & 0xff);
                int battle = 0, pvp = 0;
                uint role = (uint)(c.VisualB & 0xff), roleId = c.RoleId;
                string name = c.Name;
                ulong full = c.FullId;
                b.Serial(ref online);
                b.Serial(ref level);
                b.Serial(ref sex);
                b.Serial(ref battle);
                b.Serial(ref pvp);
                b.Serial(ref role);
                b.Serial(ref roleId);
                b.SerialUnicodeString(ref name);
                b.SerialUInt64(ref full);
                bool energy = viewer != null;
                b.Serial(ref energy);
                if (energy)
                {
                    int gave, from;
                    viewer.GaveEnergy.TryGetValue(c, out gave);
                    viewer.EnergyFrom.TryGetValue(c, out from);
                    b.Serial(ref gave);
                    b.Serial(ref from);
                }
            }

            internal static BitMemStream FriendAdd(uint type, Character c, Character viewer)
            {
                BitMemStream body = Body("FRIEND:ADD");
                body.Serial(ref type);
                WriteInfo(body, c, viewer);
                return body;
            }

            internal static BitMemStream FriendDeleted(uint type, Character c)
            {
                BitMemStream body = Body("FRIEND:DELETE_ANS");
                ulong id = c.FullId;
                body.Serial(ref type);
                body.SerialUInt64(ref id);
                return body;
            }

            public void SendId(string name, ulong id)
            {
                BitMemStream body = Body(name);
                body.SerialUInt64(ref id);
                Send(body);
            }

            public void SendRecommend(Character other)
            {
                BitMemStream body = Body("FRIEND:RECOMMEND");
                ulong id = other.FullId;
                string name = other.Name;
                int points;
                Playing.FriendPoints.TryGetValue(other, out points);
                body.SerialUInt64(ref id);
                body.Serial(ref name);
                body.Serial(ref points);
                Send(body);
            }

            Character Target(ref BitMemStream m, string what)
            {
                ulong id = 0;
                m.SerialUInt64(ref id);
                Character c = FindCharacter(id);
                if (c == null || Playing == null) Log("#" + Id + " " + what + " " + id + ": no such character");
                return Playing == null ? null : c;
            }

            public void OnFriendFind(ref BitMemStream m)
            {
                Character c = Target(ref m, "FRIEND:FIND");
                if (c == null)
                {
                    SendMessageKey("FRIEND_NOT_FOUND");
                    return;
                }
                BitMemStream body = Body("FRIEND:FIND_ANS");
                WriteInfo(body, c, null);
                Send(body);
                Log("#" + Id + " FRIEND:FIND -> " + c.Name);
            }

            public void OnFriendApply(ref BitMemStream m)
            {
                Character c = Target(ref m, "FRIEND:APPLY");
                if (c != null) SendMessageKey(Apply(Playing, c) ? "FRIEND_APPLY_SENT" : "FRIEND_APPLY_AGAIN");
            }

            public void OnFriendAnswer(ref BitMemStream m, bool approve)
            {
                Character c = Target(ref m, approve ? "FRIEND:APPROVE" : "FRIEND:REFUSE");
                if (c == null || !Playing.Applicants.Remove(c)) return;
                List<BitMemStream> mine = new List<BitMemStream> { FriendDeleted(ApproveList, c) };
                if (approve && (Playing.Friends.Count >= FriendLimit || c.Friends.Count >= FriendLimit))
                {
                    Log("#" + Id + " FRIEND:APPROVE " + c.Name + ": a friend list is full (" + FriendLimit + ")");
                    SendMessageKey("FRIEND_LIST_FULL");
                    Playing.Applicants.Add(c);
                    return;
                }
                if (approve && !Playing.Friends.Contains(c))
                {
                    Playing.Friends.Add(c);
                    c.Friends.Add(Playing);
                    c.Applicants.Remove(Playing);
                    mine.Add(FriendAdd(FriendList, c, Playing));
                    Session s = SessionOf(c);
                    if (s != null) s.Send(FriendAdd(FriendList, Playing, c));
                }
                Send(mine, null);
                Log("#" + Id + " " + Playing.Name + (approve ? " approves " : " refuses ") + c.Name);
            }

            public void OnFriendDelete(ref BitMemStream m)
            {
                Character c = Target(ref m, "FRIEND:DELETE");
                if (c == null || !Playing.Friends.Remove(c)) return;
                c.Friends.Remove(Playing);
                Send(FriendDeleted(FriendList, c));
                Session s = SessionOf(c);
                if (s != null) s.Send(FriendDeleted(FriendList, Playing));
                Log("#" + Id + " " + Playing.Name + " deletes friend " + c.Name);
            }

            static void ResetEnergyDay(Character c)
            {
                if (c.EnergyDay == DateTime.UtcNow.Date) return;
                c.EnergyDay = DateTime.UtcNow.Date;
                c.EnergyGivenToday = 0;
                c.EnergyCollectedToday = 0;
                c.GaveEnergy.Clear();
            }

            static BitMemStream Times(string name, Character c, int times)
            {
                BitMemStream body = Body(name);
                ulong id = c.FullId;
                body.SerialUInt64(ref id);
                body.Serial(ref times);
                return body;
            }

            public void OnGiveEnergy(ref BitMemStream m)
            {
                Character c = Target(ref m, "FRIEND:GIVE_ENERGY");
                if (c == null || !Playing.Friends.Contains(c)) return;
                ResetEnergyDay(Playing);
                ResetEnergyDay(c);
                Session s = SessionOf(c);
                if (s == null || Playing.GaveEnergy.ContainsKey(c) || Playing.EnergyGivenToday >= EnergyGiveLimit)
                {
                    Log("#" + Id + " GIVE_ENERGY to " + c.Name + " refused (offline, given today or " + EnergyGiveLimit + " a day)");
                    SendMessageKey("FRIEND_ENERGY_LIMIT");
                    return;
                }
                Playing.GaveEnergy[c] = 1;
                Playing.EnergyGivenToday++;
                int from;
                c.EnergyFrom.TryGetValue(Playing, out from);
                c.EnergyFrom[Playing] = from + 1;
                Send(Times("FRIEND:GIVE_ENERGY", c, 1));
                s.Send(Times("FRIEND:GET_ENERGY", Playing, from + 1));
                Log("#" + Id + " " + Playing.Name + " gives energy to " + c.Name + " (" + Playing.EnergyGivenToday + " today)");
            }

            public void OnGetEnergy(ref BitMemStream m)
            {
                Character c = Target(ref m, "FRIEND:GET_ENERGY");
                if (c == null) return;
                ResetEnergyDay(Playing);
                int from;
                Playing.EnergyFrom.TryGetValue(c, out from);
                if (from <= 0 || Playing.EnergyCollectedToday >= EnergyGetLimit)
                {
                    Log("#" + Id + " GET_ENERGY from " + c.Name + " refused (nothing given or " + EnergyGetLimit + " a day)");
                    SendMessageKey("FRIEND_ENERGY_LIMIT");
                    return;
                }
                Playing.EnergyFrom.Remove(c);
                Playing.EnergyCollectedToday++;
                Playing.EnergyCollected += from * EnergyPerGift;
                AddEnergy((uint)(from * EnergyPerGift));
                Send(Times("FRIEND:GET_ENERGY", c, 0));
                Log("#" + Id + " " + Playing.Name + " collects " + (from * EnergyPerGift) + " energy from " + c.Name);
            }

            public void OnShowMenu(ref BitMemStream m)
            {
                uint dataSet = 0;
                m.Serial(ref dataSet);
                // The id of the entity the player tapped (the world's data set index); another player's names its session.
                WorldEntity e = FindEntity(dataSet);
                Character c = e != null && e.Kind == WorldEntityKind.Player && e.Owner != null ? e.Owner.Playing : null;
                if (c == null)
                {
                    Log("#" + Id + " FRIEND:SHOW_MENU " + dataSet + ": no such character");
                    return;
                }
                BitMemStream body = Body("FRIEND:SHOW_MENU");
                ulong id = c.FullId;
                string name = c.Name;
                body.SerialUInt64(ref id);
                body.SerialUnicodeString(ref name);
                Send(body);
            }
        }

        // ---- invites (HTTP) -----------------------------------------------------------------------------------------

        // Result codes (InviteManager shows a code other than 0 and 307 as a message code).
        public const int InviteOk = 0, InviteNoCode = 307, InviteBadSign = 301, InviteUnknownCode = 302, InviteExpired = 303,
            InviteOwnCode = 304, InviteAlreadyEntered = 305, InviteWrongLength = 202, InviteNoAccount = 306;

        static void LoadInviteSettings(string dataRoot)
        {
            string file = Path.Combine(dataRoot, "Raw", "DataIOS", "config.ab", "config", "client_config.xml");
            if (!File.Exists(file)) return;
            XElement root = XDocument.Load(file).Root;
            XElement key = root.Element("InviteMD5Key"), len = root.Element("InviteCodeLen");
            if (key != null) sInviteKey = key.Value.Trim();
            if (len != null) int.TryParse(len.Value.Trim(), out sInviteCodeLength);
        }

        static string Md5(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(text))) sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }

        static bool InviteRoute(HttpListenerContext context, string path)
        {
            if (!path.StartsWith("/invite/")) return false;
            var q = context.Request.QueryString;
            string user = q["userName"] ?? "", game = q["gameId"] ?? "", gateway = q["gatewayId"] ?? "", sign = q["sign"] ?? "";
            Dictionary<string, object> answer = new Dictionary<string, object>();
            int code;
            lock (Accounts.Shared.Sync)
            {
                Account a = Accounts.Shared.Find(user);
                switch (path.Substring("/invite".Length))
                {
                    case "/generateInviteCode.php":
                        code = Md5(user + q["type"] + game + gateway + sInviteKey) != sign ? InviteBadSign
                            : a == null ? InviteNoAccount : GenerateCode(a);
                        if (code == InviteOk) InviteInfo(a, answer);
                        break;
                    case "/queryInviteCode.php":
                        code = Md5(user + game + gateway + sInviteKey) != sign ? InviteBadSign
                            : a == null ? InviteNoAccount : a.InviteCode == null ? InviteNoCode : InviteOk;
                        if (code == InviteOk) InviteInfo(a, answer);
                        break;
                    case "/invite.php":
                    {
                        string entered = q["inviteCode"] ?? "";
                        code = Md5(user + entered + game + gateway + sInviteKey) != sign ? InviteBadSign
                            : a == null ? InviteNoAccount : EnterCode(a, entered);
                        break;
                    }
                    default:
                        return false;
                }
            }
            answer["code"] = code;
            answer["errorMsg"] = code == InviteOk ? "" : "error " + code;
            Console.WriteLine("Server: invite: " + path + " " + user + " -> " + code);
            Program.Send(context, 200, "application/json", Encoding.UTF8.GetBytes(JsonSerializer.Serialize(answer)));
            return true;
        }

        static int GenerateCode(Account a)
        {
            if (a.InviteCode != null && a.InviteExpiry > DateTime.Now) return InviteOk;
            const string letters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            string made;
            do
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < sInviteCodeLength; i++) sb.Append(letters[RandomNumberGenerator.GetInt32(letters.Length)]);
                made = sb.ToString();
            } while (OwnerOf(made) != null);
            a.InviteCode = made;
            a.InviteExpiry = DateTime.Now + InviteLifetime;
            a.InviteCounts[made] = 0;
            Console.WriteLine("Server: invite: " + a.Name + " gets code " + made + " until " + a.InviteExpiry.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture));
            return InviteOk;
        }

        static void InviteInfo(Account a, Dictionary<string, object> answer)
        {
            int total = 0;
            foreach (int n in a.InviteCounts.Values) total += n;
            int current;
            a.InviteCounts.TryGetValue(a.InviteCode, out current);
            answer["inviteCode"] = a.InviteCode;
            answer["expireTime"] = a.InviteExpiry.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
            answer["inviteCodeNumber"] = current.ToString(CultureInfo.InvariantCulture);
            answer["inviteTotalNumber"] = total.ToString(CultureInfo.InvariantCulture);
        }

        static Account OwnerOf(string code)
        {
            foreach (Account a in Accounts.Shared.All()) if (a.InviteCounts.ContainsKey(code)) return a;
            return null;
        }

        static int EnterCode(Account a, string code)
        {
            if (code.Length != sInviteCodeLength) return InviteWrongLength;
            Account owner = OwnerOf(code.ToUpperInvariant());
            if (owner == null) return InviteUnknownCode;
            code = code.ToUpperInvariant();
            if (owner == a) return InviteOwnCode;
            if (code == owner.InviteCode ? owner.InviteExpiry <= DateTime.Now : true) return InviteExpired;
            if (a.EnteredInviteCode != null) return InviteAlreadyEntered;
            a.EnteredInviteCode = code;
            owner.InviteCounts[code]++;
            Console.WriteLine("Server: invite: " + a.Name + " entered " + owner.Name + "'s code " + code + " (" + owner.InviteCounts[code] + ")");
            return InviteOk;
        }
    }
}
