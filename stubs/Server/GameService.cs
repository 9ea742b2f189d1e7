// Stand-in for the game server's game connection (second part of the stand-in server): TCP on 127.0.0.1 (--game-port N,
// env GAME_SERVER_GAME_PORT, default 18081) with the client's framing and codecs: a frame is a 4-byte big-endian length
// and a BitMemStream payload (BitMemStream.FixMsg). From the client (NetManager): int seq, bool system; a system packet
// has a byte code (2 login with the cookie the HTTP login handed out, 1 ping, 5 leaving); a normal one int last
// received, uint ack mask and an action block (ActionBlock.Serial: uint cycle, [1 bit, action]..., 0 bit) whose generic
// actions carry the named messages (GenericXmlMsgHeaderManager with the shipped config/msg). To the client
// (NetManager.DecodeHeader / DecodeActions / DecodeProperties): int seq, bool system (ping reply: code 1 and the
// client's tick), else uint server tick, three runs of [1 bit, action (ActionFactory.Pack)] ended by a 0 bit, then
// visual properties (EntityProperties).
// Messages answered: CONNECTION:GET_RANDOM_ROLENAME, CREATE_CHAR, DELETE_CHAR, SELECT_CHAR, READY; the login is
// answered by USER_CHARS or NO_USER_CHAR. Entering the world: USER_CHAR, SHARD_ID and READY on SELECT_CHAR; the player
// database (DB_INIT:PLR) and the player's entity in slot 0 on the client's READY.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using FenteDex;
using ZenraLix;

namespace GameServer
{
    public static partial class GameService
    {
        public static int Port = 18081;
        /// <summary>Where a new character starts: map id and client position (metres; GameClient.ClientPosToServerPos).</summary>
        public static ushort StartMap = 1;
        public static float StartX = 10f, StartY = 0f, StartZ = 10f;

        // CONNECTION:USER_CREATE_ERROR codes (MsgClient.ImpulseServerCharError)
        public const uint CreateError = 1, CreateInvalid = 3, CreateNameExists = 4, CreateTooShort = 10, CreateTooLong = 11;

        static readonly string[] ManNames = { "Arden", "Bram", "Corin", "Doran", "Edric", "Falk", "Garet", "Hale" };
        static readonly string[] LadyNames = { "Alia", "Brina", "Cela", "Dara", "Elin", "Fara", "Gwen", "Hana" };

        public static GenericXmlMsgHeaderManager Messages;
        public static PlayerDatabase Database;
        static readonly Dictionary<uint, uint> RaceSheets = new Dictionary<uint, uint>();

        static TcpListener sListener;
        static Thread sAcceptThread;
        static readonly List<Session> sSessions = new List<Session>();
        static readonly object sLock = new object();
        static readonly Stopwatch sClock = Stopwatch.StartNew();
        [ThreadStatic] static Session sCurrent;

        /// <summary>The server tick (ClientTime.mMsPerTick = 50 ms).</summary>
        public static uint ServerTick { get { return (uint)(sClock.ElapsedMilliseconds / 50) + 1; } }

        /// <summary>Loads the message tree, the database schema and the race sheets of dataRoot and listens on port (0: any
        /// free port; Port tells which).</summary>
        public static void Start(string dataRoot, int port)
        {
            string config = Path.Combine(dataRoot, "Raw", "DataIOS", "config.ab", "config");
            Messages = new GenericXmlMsgHeaderManager();
            Messages.init(File.ReadAllBytes(Path.Combine(config, "msg.bytes")));
            Database = new PlayerDatabase(File.ReadAllBytes(Path.Combine(config, "database.bytes")));
            LoadRaceSheets(dataRoot);
            RegisterHandlers(dataRoot);

            sListener = new TcpListener(IPAddress.Loopback, port);
            sListener.Start();
            Port = ((IPEndPoint)sListener.LocalEndpoint).Port;
            sAcceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = "game accept" };
            sAcceptThread.Start();
            Log("listening on 127.0.0.1:" + Port + " (new characters start on map " + StartMap + " at " + StartX + "," + StartY + "," + StartZ + ")");
        }

        public static void Stop()
        {
            try { if (sListener != null) sListener.Stop(); } catch (Exception) { }
            Drop(null);
            sListener = null;
        }

        /// <summary>Closes the game connections (of one account when given); how many.</summary>
        public static int Drop(string account)
        {
            List<Session> drop = new List<Session>();
            lock (sLock)
            {
                foreach (Session s in sSessions)
                    if (account == null || (s.Account != null && string.Equals(s.Account.Name, account, StringComparison.OrdinalIgnoreCase))) drop.Add(s);
            }
            foreach (Session s in drop) s.Close("dropped by the server");
            return drop.Count;
        }

        /// <summary>The open connections: account and character, one a line.</summary>
        public static string Describe()
        {
            StringBuilder sb = new StringBuilder();
            lock (sLock)
            {
                foreach (Session s in sSessions)
                    sb.Append(s.Id).Append(' ').Append(s.Account != null ? s.Account.Name : "-").Append(' ')
                      .Append(s.Playing != null ? s.Playing.Name : "-").Append('\n');
            }
            return sb.ToString();
        }

        internal static void Log(string text)
        {
            Console.WriteLine("Server: game: " + text);
            Console.Out.Flush();
        }

        static void LoadRaceSheets(string dataRoot)
        {
            // ERace: Human 1, Immortal 2, Ogre 3 -> the race_stats sheets (SheetManager.GetSheetByRace).
            string[] names = { null, "human", "immortal", "ogre" };
            RaceSheets.Clear();
            string dir = Path.Combine(dataRoot, "src", "sheets");
            if (!Directory.Exists(dir)) return;
            foreach (string f in Directory.GetFiles(dir, "*.json"))
            {
                JsonNode root = JsonNode.Parse(File.ReadAllText(f));
                JsonArray records = root["records"] as JsonArray;
                if (records == null) continue;
                foreach (JsonNode r in records)
                {
                    string path = (string)r["path"];
                    if (path == null || !path.EndsWith(".race_stats")) continue;
                    int race = Array.IndexOf(names, path.Substring(0, path.Length - ".race_stats".Length));
                    if (race > 0) RaceSheets[(uint)race] = (uint)r["id"];
                }
            }
        }

        /// <summary>A level 1 character at the start place; visualB holds the role (byte 0), visualC race, sex, ... (bytes 0,
        /// 1, ...: VisualPropertyInfo.UnionVPC).</summary>
        public static Character NewCharacter(string name, ulong visualB, ulong visualC)
        {
            int sx = 0, sy = 0, sz = 0;
            GameClient.ClientPosToServerPos(StartX, StartY, StartZ, ref sx, ref sy, ref sz, StartMap);
            return new Character
            {
                Name = name,
                SheetId = SheetOfRace((uint)(visualC & 0xff)),
                Level = 1,
                VisualB = visualB,
                VisualC = visualC,
                MapId = StartMap,
                X = sx,
                Y = sy,
                Z = sz,
            };
        }

        public static uint SheetOfRace(uint race)
        {
            uint id;
            if (RaceSheets.TryGetValue(race, out id)) return id;
            foreach (uint any in RaceSheets.Values) return any;
            return 0;
        }

        static void AcceptLoop()
        {
            TcpListener listener = sListener;
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                Session s = new Session(client);
                lock (sLock) sSessions.Add(s);
                s.Start();
            }
        }

        internal static void Remove(Session s)
        {
            lock (sLock) sSessions.Remove(s);
        }

        /// <summary>How many game connections the account has.</summary>
        public static int ConnectionsOf(string account)
        {
            Account a = Accounts.Shared.Find(account);
            return a == null ? 0 : SessionsOf(a).Count;
        }

        internal static List<Session> SessionsOf(Account a)
        {
            List<Session> list = new List<Session>();
            lock (sLock) foreach (Session s in sSessions) if (s.Account == a) list.Add(s);
            return list;
        }

        // ---- named messages from the client ------------------------------------------------------------------------

        static void RegisterHandlers(string dataRoot)
        {
            // Every known name gets a handler that logs it; the ones answered get theirs below.
            string list = Path.Combine(dataRoot, "src", "msg.txt");
            if (File.Exists(list))
            {
                foreach (string line in File.ReadAllLines(list))
                {
                    string name = line.Trim();
                    if (name.Length == 0 || name.StartsWith("#")) continue;
                    Messages.SetDelegate(name, (ref BitMemStream m) => sCurrent.Note(name));
                }
            }
            Messages.SetDelegate("CONNECTION:GET_RANDOM_ROLENAME", (ref BitMemStream m) => sCurrent.OnRandomName());
            Messages.SetDelegate("CONNECTION:CREATE_CHAR", (ref BitMemStream m) => sCurrent.OnCreateChar(ref m));
            Messages.SetDelegate("CONNECTION:DELETE_CHAR", (ref BitMemStream m) => sCurrent.OnDeleteChar(ref m));
            Messages.SetDelegate("CONNECTION:SELECT_CHAR", (ref BitMemStream m) => sCurrent.OnSelectChar(ref m));
            Messages.SetDelegate("CONNECTION:READY", (ref BitMemStream m) => sCurrent.OnClientReady());
            // Each domain's file (World.cs, Combat.cs, ...) registers its own handlers.
            RegisterSystem(dataRoot);
            RegisterWorld(dataRoot);
            RegisterCombat(dataRoot);
            RegisterQuests(dataRoot);
            RegisterItems(dataRoot);
            RegisterPolish(dataRoot);
            RegisterShops(dataRoot);
            RegisterAwards(dataRoot);
            RegisterSocial(dataRoot);
            RegisterTeams(dataRoot);
            RegisterGuild(dataRoot);
            RegisterDungeons(dataRoot);
            RegisterCompanions(dataRoot);
            RegisterGems(dataRoot);
        }

        static partial void RegisterSystem(string dataRoot);
        static partial void RegisterWorld(string dataRoot);
        static partial void RegisterCombat(string dataRoot);
        static partial void RegisterQuests(string dataRoot);
        static partial void RegisterItems(string dataRoot);
        static partial void RegisterPolish(string dataRoot);
        static partial void RegisterShops(string dataRoot);
        static partial void RegisterAwards(string dataRoot);
        static partial void RegisterSocial(string dataRoot);
        static partial void RegisterTeams(string dataRoot);
        static partial void RegisterGuild(string dataRoot);
        static partial void RegisterDungeons(string dataRoot);
        static partial void RegisterCompanions(string dataRoot);

        /// <summary>The session whose message is being handled (null outside a handler).</summary>
        internal static Session Current { get { return sCurrent; } }

        internal static void Dispatch(Session s, BitMemStream message)
        {
            sCurrent = s;
            try
            {
                Messages.Execute(ref message);
            }
            finally
            {
                sCurrent = null;
            }
        }

        internal static List<string> RandomNames(string[] names)
        {
            List<string> free = new List<string>();
            foreach (string n in names) if (!Accounts.Shared.NameTaken(n)) free.Add(n);
            return free;
        }

        internal static BitMemStream Body(string name)
        {
            BitMemStream body = new BitMemStream(false);
            if (!Messages.PushNameToStream(name, ref body)) throw new InvalidOperationException("no message " + name + " in config/msg");
            return body;
        }

        // ---- one connection ---------------------------------------------------------------------------------------

        internal partial class Session
        {
            static int sNextId = 1;

            public readonly int Id;
            public Account Account;
            public Character Playing;

            readonly TcpClient mClient;
            readonly NetworkStream mStream;
            readonly object mSendLock = new object();
            int mSendSeq;
            bool mClosed;
            uint mAssociation = 1;

            // Own action instances: ActionFactory.Unpack hands out shared ones, which the client (in the same process
            // in tests) uses too.
            readonly ActionGeneric mGeneric = new ActionGeneric();
            readonly ActionPosition mPosition = new ActionPosition();
            readonly ActionSint64 mSint64 = new ActionSint64();

            public Session(TcpClient client)
            {
                Id = Interlocked.Increment(ref sNextId) - 1;
                mClient = client;
                mClient.NoDelay = true;
                mStream = client.GetStream();
            }

            public void Start()
            {
                new Thread(ReadLoop) { IsBackground = true, Name = "game session " + Id }.Start();
                Log("#" + Id + " connected");
            }

            public void Close(string why)
            {
                lock (mSendLock)
                {
                    if (mClosed) return;
                    mClosed = true;
                }
                try { mClient.Close(); } catch (Exception) { }
                GameService.Remove(this);
                Log("#" + Id + " closed (" + why + ")" + (Account != null ? " account " + Account.Name : ""));
                lock (sLock)
                {
                    LeftDungeons();
                    LeftWorld();
                    LeftSocial();
                    LeftTeams();
                }
            }

            // After the connection closed: each domain lets go of what it held for this session.
            partial void LeftDungeons();
            partial void LeftWorld();
            partial void LeftSocial();
            partial void LeftTeams();

            // The client's other actions (ActionFactory codes), handed to the domain that answers them.
            partial void OnPositionAction(ActionPosition position);
            partial void OnTargetSlot(uint bits);
            partial void OnTargetPos(byte slot, int x, int y);
            partial void OnPickItemAction(byte slot);

            void ReadLoop()
            {
                byte[] head = new byte[4];
                try
                {
                    while (true)
                    {
                        if (!ReadFully(head, 4)) break;
                        int length = (head[0] << 24) | (head[1] << 16) | (head[2] << 8) | head[3];
                        if (length < 0 || length > (1 << 24)) throw new InvalidDataException("frame of " + length + " bytes");
                        byte[] payload = new byte[length];
                        if (!ReadFully(payload, length)) break;
                        lock (sLock) Handle(payload);
                    }
                    Close("the client closed the connection");
                }
                catch (Exception e)
                {
                    if (!mClosed) Log("#" + Id + ": " + e.Message);
                    Close("error");
                }
            }

            bool ReadFully(byte[] buffer, int count)
            {
                int got = 0;
                while (got < count)
                {
                    int n = mStream.Read(buffer, got, count - got);
                    if (n <= 0) return false;
                    got += n;
                }
                return true;
            }

            void Handle(byte[] payload)
            {
                BitMemStream msgin = new BitMemStream(payload, payload.Length);
                int seq = 0;
                bool system = false;
                msgin.Serial(ref seq);
                msgin.Serial(ref system);
                if (system)
                {
                    byte code = 0;
                    msgin.Serial(ref code);
                    switch (code)
                    {
                        case NetManager.SYSTEM_PING_CODE:
                        {
                            uint tick = 0;
                            msgin.Serial(ref tick);
                            SendPong(tick);
                            break;
                        }
                        case NetManager.SYSTEM_LOGIN_CODE_WITH_GAMEID:
                            OnLogin(msgin);
                            break;
                        case NetManager.SYSTEM_DISCONNECTION_CODE:
                            Close("the client left the game");
                            break;
                        default:
                            Log("#" + Id + ": system code " + code + " (not handled)");
                            break;
                    }
                    return;
                }

                int lastReceived = 0;
                uint ackMask = 0;
                uint cycle = 0;
                msgin.Serial(ref lastReceived);
                msgin.Serial(ref ackMask);
                msgin.Serial(ref cycle);
                while (true)
                {
                    bool present = false;
                    msgin.Serial(ref present);
                    if (!present) break;
                    // The action header as ActionFactory.Pack writes it: a flag bit, then a 2-bit code when it is set,
                    // else an 8-bit one.
                    bool shortCode = false;
                    msgin.Serial(ref shortCode);
                    uint code = 0;
                    msgin.Serial(ref code, shortCode ? 2 : 8);
                    switch (code)
                    {
                        case ZenraLix.Action.ACTION_GENERIC_CODE:
                            mGeneric.Reset();
                            mGeneric.Unpack(ref msgin);
                            if (Account == null) { Log("#" + Id + ": message before the login"); break; }
                            Dispatch(this, mGeneric.Get());
                            break;
                        case ZenraLix.Action.ACTION_POSITION_CODE:
                            mPosition.Unpack(ref msgin);
                            OnPositionAction(mPosition);
                            break;
                        case ZenraLix.Action.ACTION_TARGET_SLOT_CODE:
                        {
                            uint bits = 0;
                            msgin.Serial(ref bits, 10);
                            OnTargetSlot(bits);
                            break;
                        }
                        case ZenraLix.Action.ACTION_TARGET_POS:
                        {
                            byte slot = 0;
                            int x = 0, y = 0;
                            msgin.Serial(ref slot);
                            msgin.Serial(ref x);
                            msgin.Serial(ref y);
                            OnTargetPos(slot, x, y);
                            break;
                        }
                        case ZenraLix.Action.ACTION_PICK_ITEM:
                        {
                            byte slot = 0;
                            msgin.Serial(ref slot);
                            OnPickItemAction(slot);
                            break;
                        }
                        default:
                            mSint64.Reset();
                            mSint64.SetNbBits((byte)code);
                            mSint64.Unpack(ref msgin);
                            break;
                    }
                }
            }

            public void Note(string name)
            {
                Log("#" + Id + " " + name + " (not answered)");
            }

            // ---- sending ----

            void Write(BitMemStream outmsg)
            {
                outmsg.FixMsg();
                lock (mSendLock)
                {
                    if (mClosed) return;
                    mStream.Write(outmsg.Buffer(), 0, outmsg.Length() + 4);
                }
            }

            void SendPong(uint clientTick)
            {
                BitMemStream outmsg = new BitMemStream(false);
                int seq = mSendSeq++;
                bool system = true;
                byte code = NetManager.SYSTEM_PING_CODE;
                outmsg.Serial(ref seq);
                outmsg.Serial(ref system);
                outmsg.Serial(ref code);
                outmsg.Serial(ref clientTick);
                Write(outmsg);
            }

            /// <summary>One normal packet: the messages as generic actions of the first block, then the properties
            /// written by properties (may be null).</summary>
            public void Send(IList<BitMemStream> bodies, System.Action<BitMemStream> properties)
            {
                BitMemStream outmsg = new BitMemStream(false);
                int seq = mSendSeq++;
                bool system = false;
                uint tick = ServerTick;
                outmsg.Serial(ref seq);
                outmsg.Serial(ref system);
                outmsg.Serial(ref tick);
                for (int block = 0; block < 3; block++)
                {
                    if (block == 0 && bodies != null)
                    {
                        foreach (BitMemStream body in bodies)
                        {
                            bool present = true;
                            outmsg.Serial(ref present);
                            ActionGeneric action = new ActionGeneric();
                            action.Set(body);
                            ActionFactory.Pack(action, ref outmsg);
                        }
                    }
                    bool end = false;
                    outmsg.Serial(ref end);
                }
                if (properties != null) properties(outmsg);
                Write(outmsg);
            }

            public void Send(params BitMemStream[] bodies)
            {
                Send(bodies, null);
            }

            // ---- the login and the characters ----

            void OnLogin(BitMemStream msgin)
            {
                LoginCookie cookie = new LoginCookie(0, 0, 0);
                string account = null, device = null;
                uint gameId = 0;
                cookie.Serial(ref msgin);
                msgin.Serial(ref account);
                msgin.Serial(ref device);
                msgin.Serial(ref gameId);
                // The cookie's fields are private: read them back from the same bits.
                BitMemStream again = new BitMemStream(false);
                cookie.Serial(ref again);
                again.Invert();
                uint addr = 0, key = 0, uid = 0;
                again.Serial(ref addr);
                again.Serial(ref key);
                again.Serial(ref uid);

                Account a = Accounts.Shared.FindById(uid);
                if (a == null || a.CookieKey == 0 || a.CookieKey != key)
                {
                    Log("#" + Id + ": login with a cookie the HTTP login did not hand out (user id " + uid + ")");
                    Close("bad cookie");
                    return;
                }
                foreach (Session other in SessionsOf(a)) if (other != this) other.Close("the account logged in again");
                Account = a;
                Log("#" + Id + " login " + a.Name + " (game id " + gameId + ", " + a.Characters.Count + " characters)");
                SendCharacters();
            }

            void SendCharacters()
            {
                if (Account.Characters.Count == 0)
                {
                    Send(Body("CONNECTION:NO_USER_CHAR"));
                    return;
                }
                BitMemStream body = Body("CONNECTION:USER_CHARS");
                int count = Account.Characters.Count;
                body.Serial(ref count);
                foreach (Character c in Account.Characters)
                {
                    CharSummary summary = Summary(c);
                    summary.Serial(ref body);
                }
                Send(body);
            }

            static CharSummary Summary(Character c)
            {
                CharSummary s = new CharSummary();
                s.RoleID = c.RoleId;
                s.CharacterSlot = c.Slot;
                s.Name = c.Name;
                s.SheetID = c.SheetId;
                s.Level = c.Level;
                s.MainLand = c.MainLand;
                s.VisualPropA.VProperty64 = c.VisualA;
                s.VisualPropB.VProperty64 = c.VisualB;
                s.VisualPropC.VProperty64 = c.VisualC;
                return s;
            }

            public void OnRandomName()
            {
                BitMemStream body = Body("CONNECTION:USER_RANDOM_ROLE_NAME");
                foreach (string[] names in new string[][] { ManNames, LadyNames })
                {
                    List<string> free = RandomNames(names);
                    int count = free.Count;
                    body.Serial(ref count);
                    foreach (string n in free)
                    {
                        string name = n;
                        body.SerialUnicodeString(ref name);
                    }
                }
                Send(body);
            }

            public void OnCreateChar(ref BitMemStream m)
            {
                CharSummary summary = new CharSummary();
                m.Serial(ref summary.Name);
                m.Serial(ref summary.VisualPropB.Role);
                m.SerialUInt64(ref summary.VisualPropC.VProperty64);
                string name = (summary.Name ?? "").Trim();
                int bytes = Encoding.UTF8.GetByteCount(name);

                uint error = 0;
                if (bytes == 0) error = CreateInvalid;
                else if (bytes < 2) error = CreateTooShort;
                else if (bytes > 31) error = CreateTooLong;
                else if (Accounts.Shared.NameTaken(name)) error = CreateNameExists;
                else if (Account.Characters.Count >= Accounts.MaxCharacters) error = CreateError;
                if (error != 0)
                {
                    Log("#" + Id + " CREATE_CHAR " + name + " -> USER_CREATE_ERROR " + error);
                    BitMemStream err = Body("CONNECTION:USER_CREATE_ERROR");
                    err.Serial(ref error);
                    Send(err);
                    return;
                }

                Character c = NewCharacter(name, summary.VisualPropB.VProperty64, summary.VisualPropC.VProperty64);
                Accounts.Shared.AddCharacter(Account, c);
                Log("#" + Id + " CREATE_CHAR " + name + " (race " + summary.VisualPropC.Race + ", role " + summary.VisualPropB.Role + ") -> slot " + c.Slot);
                SendCharacters();
            }

            public void OnDeleteChar(ref BitMemStream m)
            {
                byte slot = 0;
                m.Serial(ref slot);
                bool removed = Accounts.Shared.RemoveCharacter(Account, slot);
                Log("#" + Id + " DELETE_CHAR " + slot + (removed ? "" : " (no such character)"));
                SendCharacters();
            }

            public void OnSelectChar(ref BitMemStream m)
            {
                byte slot = 0;
                int version = 0;
                m.Serial(ref slot);
                m.Serial(ref version);
                Playing = Account.Characters.Find(c => c.Slot == slot);
                if (Playing == null)
                {
                    Log("#" + Id + " SELECT_CHAR " + slot + ": no such character");
                    SendCharacters();
                    return;
                }
                Log("#" + Id + " SELECT_CHAR " + slot + " " + Playing.Name + " -> map " + Playing.MapId);

                BitMemStream userChar = Body("CONNECTION:USER_CHAR");
                int x = Playing.X, y = Playing.Y, z = Playing.Z;
                float heading = Playing.Heading;
                ushort map = Playing.MapId;
                userChar.Serial(ref x);
                userChar.Serial(ref y);
                userChar.Serial(ref z);
                userChar.Serial(ref heading);
                userChar.Serial(ref map);

                BitMemStream shard = Body("CONNECTION:SHARD_ID");
                ushort mapInstance = 0;
                byte shardId = 1;
                shard.Serial(ref map);
                shard.Serial(ref mapInstance);
                shard.Serial(ref shardId);

                BitMemStream ready = Body("CONNECTION:READY");
                int zero = 0;
                string name = Playing.Name, groups = "0";
                ready.Serial(ref zero);
                ready.Serial(ref name);
                ready.Serial(ref groups);

                Send(userChar, shard, ready);
            }

            /// <summary>The client has loaded the map: its player database and its entity (slot 0).</summary>
            public void OnClientReady()
            {
                if (Playing == null)
                {
                    Log("#" + Id + " READY without a character");
                    return;
                }
                Log("#" + Id + " READY: " + Playing.Name + " enters (level " + Playing.Level + ", sheet " + Playing.SheetId + ")");
                BitMemStream db = Body("DB_INIT:PLR");
                List<KeyValuePair<string, long>> values = new List<KeyValuePair<string, long>>
                {
                    new KeyValuePair<string, long>("USER:LEVEL", Playing.Level),
                    new KeyValuePair<string, long>("USER:EXP_VALUE", 0),
                    new KeyValuePair<string, long>("USER:MAX_EXP", ExpNeed(Playing.Level)),
                    new KeyValuePair<string, long>("USER:ENERGY", 100),
                    new KeyValuePair<string, long>("USER:MAX_ENERGY", 100),
                    // Every window of the HUD open to the player (one bit a window).
                    new KeyValuePair<string, long>("USER:WINDOW_OPEN", -1),
                };
                // Each domain adds the leaves it keeps (bags, quests, money...).
                EnterSystem(values);
                EnterWorld(values);
                EnterCombat(values);
                EnterQuests(values);
                EnterItems(values);
                EnterPolish(values);
                EnterShops(values);
                EnterAwards(values);
                EnterSocial(values);
                EnterTeams(values);
                EnterGuild(values);
                EnterDungeons(values);
                EnterCompanions(values);
                EnterGems(values);
                Database.WriteDelta(db, ServerTick, values);

                Character c = Playing;
                uint association = mAssociation;
                mAssociation = mAssociation == 1 ? 2u : 1u;
                Send(new BitMemStream[] { db }, outmsg =>
                {
                    Dictionary<byte, long> props = new Dictionary<byte, long>
                    {
                        { (byte)NEPropertyType.EntityUID, c.SheetId },
                        { PropertyTypes.PROPERTY_VPB, (long)c.VisualB },
                        { PropertyTypes.PROPERTY_VPC, (long)c.VisualC },
                    };
                    EntityProperties.Write(outmsg, 0, association, new int[] { c.X, c.Y, c.Z }, props);
                });
                Entered();
            }

            partial void EnterSystem(List<KeyValuePair<string, long>> values);
            partial void EnterWorld(List<KeyValuePair<string, long>> values);
            partial void EnterCombat(List<KeyValuePair<string, long>> values);
            partial void EnterQuests(List<KeyValuePair<string, long>> values);
            partial void EnterItems(List<KeyValuePair<string, long>> values);
            partial void EnterPolish(List<KeyValuePair<string, long>> values);
            partial void EnterShops(List<KeyValuePair<string, long>> values);
            partial void EnterAwards(List<KeyValuePair<string, long>> values);
            partial void EnterSocial(List<KeyValuePair<string, long>> values);
            partial void EnterTeams(List<KeyValuePair<string, long>> values);
            partial void EnterGuild(List<KeyValuePair<string, long>> values);
            partial void EnterDungeons(List<KeyValuePair<string, long>> values);
            partial void EnterCompanions(List<KeyValuePair<string, long>> values);
            partial void EnterGems(List<KeyValuePair<string, long>> values);

            /// <summary>After the player database and entity went out: each domain may push more (entities, mail...).</summary>
            void Entered()
            {
                EnteredWorld();
                EnteredCombat();
                EnteredQuests();
                EnteredItems();
                EnteredShops();
                EnteredSocial();
                EnteredTeams();
                EnteredCompanions();
                EnteredSystem();
            }

            partial void EnteredWorld();
            partial void EnteredCombat();
            partial void EnteredQuests();
            partial void EnteredItems();
            partial void EnteredShops();
            partial void EnteredSocial();
            partial void EnteredTeams();
            partial void EnteredCompanions();
            partial void EnteredSystem();
        }
    }
}
