// Stand-in for the game server's dungeon service (part of the stand-in server): the records of each character
// (DUNGN:GET_LIST -> LIST_INFO), entering a dungeon (DUNGN:ENTER: level and energy from the dungeon sheet; DUNGN:RUN,
// TP:DEST onto the dungeon's map, its monsters, seen and struck by that run alone; DUNGN:REQUESTSTART once its map is
// loaded: the clock, DUNGN:STAT, the phase timer AIS_EGS_CLIENT FB_TIME_DS), the end when its
// monsters are killed (DUNGN:SCORE: stars from the time used, the reward candidates from the sheet, money and
// experience; DUNGN:REWARD for the PC reward box) or when its time runs out (DUNGN:ERROR), the picked reward
// (DUNGN:SEL_RWD), leaving (DUNGN:LEAVE: back to the map it came from), the fastest clears (DUNGN:DUN_RANK ->
// DUN_RANK_INFO) and the sweep of a cleared dungeon (DUNGN:DUNGEON_RUSH -> DUNGEON_RUSH_INFO), and the pets lent for an
// elite dungeon (MAGIC_WEAPON:REQUIRE_FAKEMWLIST -> FAKEMWLIST: the other characters' fighting pets from Character.Pets;
// MAGIC_WEAPON:REQUIRINFO -> SENDINFO: a lent pet's properties, GameService.PetProperties).
// The rules the client reads come from the same sheet sources (data/src/sheets: class "dungeon" and "dglist"); the
// server's own part (maps, monsters, money, star times, sweep) from data/src/dungeons.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading;
using FenteDex;
using ZenraLix;

namespace GameServer
{
    /// <summary>A character's record of one dungeon.</summary>
    public class DungeonRecord
    {
        public uint Sheet { get; set; }
        public int BestStar { get; set; }
        public int Clears { get; set; }
        public int BestSeconds { get; set; }
    }

    public partial class Character
    {
        public List<DungeonRecord> DungeonRecords { get; set; } = new List<DungeonRecord>();
        /// <summary>The pet lent for the dungeon the character is in (null outside one or without a lent pet).</summary>
        public Pet LentPet { get; set; }
    }

    public static partial class GameService
    {
        /// <summary>A dungeon: its sheet row and the server's own part.</summary>
        public class DungeonRow
        {
            public uint Id;
            public string Path = "";
            public string Name = "";
            public int Level, TimeLimit, Energy, Exp, Money, SweepSeconds, SweepCost;
            public int[] StarSeconds = new int[2];
            public readonly List<uint> Rewards = new List<uint>();
            public ushort Map;
            public float X, Z;
            public readonly List<int[]> Monsters = new List<int[]>();
            /// <summary>The run's type when dungeons.json names one (the PvP fight's row: SinglePvP).</summary>
            public Common.TDungeonType Type = Common.TDungeonType.Unknown;
        }

        public static readonly Dictionary<uint, DungeonRow> Dungeons = new Dictionary<uint, DungeonRow>();
        /// <summary>The fastest clears of each dungeon: name, character id, seconds.</summary>
        static readonly Dictionary<uint, List<KeyValuePair<string, int>>> sClears = new Dictionary<uint, List<KeyValuePair<string, int>>>();
        /// <summary>Seconds of the phase timer (FB_TIME_DS) shown on entering.</summary>
        public const int PhaseSeconds = 30;
        const uint FbTimeDsFlag = 13;

        static partial void RegisterDungeons(string dataRoot)
        {
            LoadDungeons(dataRoot);
            Messages.SetDelegate("DUNGN:GET_LIST", (ref BitMemStream m) => Current.OnDungeonList());
            Messages.SetDelegate("DUNGN:ENTER", (ref BitMemStream m) => Current.OnEnterDungeon(ref m));
            Messages.SetDelegate("DUNGN:REQUESTSTART", (ref BitMemStream m) => Current.OnRequestDungeonStart());
            Messages.SetDelegate("DUNGN:LEAVE", (ref BitMemStream m) => Current.OnLeaveDungeon());
            Messages.SetDelegate("DUNGN:SEL_RWD", (ref BitMemStream m) => Current.OnSelectReward());
            Messages.SetDelegate("DUNGN:DUN_RANK", (ref BitMemStream m) => Current.OnDungeonRank(ref m));
            Messages.SetDelegate("DUNGN:DUNGEON_RUSH", (ref BitMemStream m) => Current.OnDungeonRush(ref m));
            Messages.SetDelegate("MAGIC_WEAPON:REQUIRE_FAKEMWLIST", (ref BitMemStream m) => Current.OnRequireLentPets());
            Messages.SetDelegate("MAGIC_WEAPON:REQUIRINFO", (ref BitMemStream m) => Current.OnRequireLentPetInfo(ref m));
        }

        static void LoadDungeons(string dataRoot)
        {
            Dungeons.Clear();
            lock (sClears) sClears.Clear();
            string dir = Path.Combine(dataRoot, "src", "sheets");
            if (!Directory.Exists(dir)) return;
            Dictionary<string, DungeonRow> byPath = new Dictionary<string, DungeonRow>();
            foreach (string f in Directory.GetFiles(dir, "*.json"))
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(f)))
                {
                    JsonElement root = doc.RootElement;
                    if (root.GetProperty("class").GetString() != "dungeon") continue;
                    foreach (JsonElement r in root.GetProperty("records").EnumerateArray())
                    {
                        JsonElement fields = r.GetProperty("fields");
                        DungeonRow d = new DungeonRow { Id = r.GetProperty("id").GetUInt32(), Path = r.GetProperty("path").GetString() };
                        d.Name = Field(fields[0]).GetString();
                        int.TryParse(Field(fields[2]).GetString(), out d.Level);
                        JsonElement ai = Field(fields[5]);
                        if (ai.ValueKind == JsonValueKind.Array) d.TimeLimit = Field(ai[0]).GetInt32();
                        JsonElement reward = Field(fields[6]);
                        if (reward.ValueKind == JsonValueKind.Array)
                        {
                            d.Exp = Field(reward[0]).GetInt32();
                            for (int i = 1; i < reward.GetArrayLength(); i++)
                            {
                                string item = Field(reward[i]).GetString();
                                ItemRow row = string.IsNullOrEmpty(item) ? null : ItemRowByName(item);
                                if (row != null) d.Rewards.Add(row.Id);
                            }
                        }
                        d.Energy = Field(fields[9]).GetInt32();
                        Dungeons[d.Id] = d;
                        byPath[d.Path] = d;
                    }
                }
            }
            string own = Path.Combine(dataRoot, "src", "dungeons.json");
            if (!File.Exists(own)) return;
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(own)))
            {
                foreach (JsonElement e in doc.RootElement.GetProperty("dungeons").EnumerateArray())
                {
                    DungeonRow d;
                    if (!byPath.TryGetValue(e.GetProperty("sheet").GetString(), out d)) { Log("dungeons.json: no dungeon row " + e.GetProperty("sheet").GetString()); continue; }
                    d.Map = (ushort)e.GetProperty("map").GetInt32();
                    d.X = e.GetProperty("x").GetSingle();
                    d.Z = e.GetProperty("z").GetSingle();
                    d.Money = e.GetProperty("money").GetInt32();
                    d.StarSeconds[0] = e.GetProperty("stars")[0].GetInt32();
                    d.StarSeconds[1] = e.GetProperty("stars")[1].GetInt32();
                    d.SweepSeconds = e.GetProperty("sweep_seconds").GetInt32();
                    d.SweepCost = e.GetProperty("sweep_cost").GetInt32();
                    JsonElement type;
                    if (e.TryGetProperty("type", out type)) d.Type = Enum.Parse<Common.TDungeonType>(type.GetString());
                    if (d.Type == Common.TDungeonType.SinglePvP) PvpFightSeconds = d.TimeLimit;
                    foreach (JsonElement mo in e.GetProperty("monsters").EnumerateArray())
                    {
                        JsonElement hp;
                        d.Monsters.Add(new int[] { mo.GetProperty("sheet").GetInt32(), mo.GetProperty("level").GetInt32(), (int)mo.GetProperty("x").GetSingle(), (int)mo.GetProperty("z").GetSingle(), mo.TryGetProperty("hp", out hp) ? hp.GetInt32() : 0 });
                    }
                }
            }
        }

        /// <summary>The fastest clears recorded for a dungeon (name, seconds), fastest first.</summary>
        public static List<KeyValuePair<string, int>> FastestClears(uint sheet)
        {
            lock (sClears)
            {
                List<KeyValuePair<string, int>> list;
                return sClears.TryGetValue(sheet, out list) ? new List<KeyValuePair<string, int>>(list) : new List<KeyValuePair<string, int>>();
            }
        }

        /// <summary>A dungeon a session runs.</summary>
        internal class DungeonRun
        {
            public DungeonRow Row;
            public double Started;
            public ushort FromMap;
            public int FromX, FromY, FromZ;
            public readonly List<WorldEntity> Monsters = new List<WorldEntity>();
            public int Killed, Money, Exp;
            public bool Over;
            public uint Reward;
            public Timer Timer;
            /// <summary>The pet lent for the run (the owner's fighting pet), or null.</summary>
            public Pet Lent;
        }

        /// <summary>A sweep: the dungeon, the runs ordered and done, the timer of the running one.</summary>
        internal class DungeonSweep
        {
            public uint Sheet;
            public int Tasks, Done;
            public bool Running;
            public Timer Timer;
        }

        internal partial class Session
        {
            internal DungeonRun Dungeon;
            internal DungeonSweep Sweep;

            DungeonRecord RecordOf(uint sheet, bool create)
            {
                DungeonRecord r = Playing.DungeonRecords.Find(x => x.Sheet == sheet);
                if (r == null && create)
                {
                    r = new DungeonRecord { Sheet = sheet };
                    Playing.DungeonRecords.Add(r);
                }
                return r;
            }

            static void WriteRecord(BitMemStream b, DungeonRecord r)
            {
                uint sheet = r.Sheet;
                int star = r.BestStar, clears = r.Clears, best = 0;
                b.Serial(ref sheet);
                b.Serial(ref star);
                b.Serial(ref clears);
                b.Serial(ref best);
            }

            /// <summary>DUNGN:GET_LIST: the character's records.</summary>
            internal void OnDungeonList()
            {
                if (Playing == null) return;
                BitMemStream b = Body("DUNGN:LIST_INFO");
                ushort count = (ushort)Playing.DungeonRecords.Count;
                b.Serial(ref count);
                foreach (DungeonRecord r in Playing.DungeonRecords) WriteRecord(b, r);
                Send(b);
                Log("#" + Id + " DUNGN:GET_LIST -> " + count + " record(s)");
            }

            BitMemStream RunBody(uint sheet, bool playing, uint remaining)
            {
                BitMemStream run = Body("DUNGN:RUN");
                bool pvp = false;
                // The lottery's run opens its window (UIHUDMenuPanel.OnDungeonRunChanged).
                DungeonRow d;
                uint type = (uint)(Dungeons.TryGetValue(sheet, out d) && d.Path == LotteryDungeon ? Common.TDungeonType.SingleGameble : Common.TDungeonType.Unknown);
                run.Serial(ref sheet);
                run.Serial(ref playing);
                run.Serial(ref remaining);
                run.Serial(ref pvp);
                run.Serial(ref type);
                return run;
            }

            BitMemStream StatBody(DungeonRun run)
            {
                BitMemStream b = Body("DUNGN:STAT");
                WriteStat(b, run);
                return b;
            }

            static void WriteStat(BitMemStream b, DungeonRun run)
            {
                int damage = 0, none = 0, injured = 0, killed = run.Killed, money = run.Money, lingqi = 0;
                long exp = run.Exp, zhenqi = 0;
                uint max = (uint)run.Row.Monsters.Count;
                b.Serial(ref damage);
                b.Serial(ref none);
                b.Serial(ref none);
                b.Serial(ref injured);
                b.Serial(ref killed);
                b.Serial(ref money);
                b.Serial(ref exp);
                b.Serial(ref zhenqi);
                b.Serial(ref lingqi);
                b.Serial(ref none);
                b.Serial(ref max);
            }

            /// <summary>The pets other characters lend: each other character's fighting pet (or its first pet).</summary>
            internal void OnRequireLentPets()
            {
                Character me = Playing;
                if (me == null) return;
                List<KeyValuePair<Character, Pet>> lent = new List<KeyValuePair<Character, Pet>>();
                lock (Accounts.Shared.Sync)
                {
                    foreach (Account a in Accounts.Shared.All())
                        foreach (Character c in a.Characters)
                        {
                            if (c == me || c.Pets == null || c.Pets.Count == 0) continue;
                            Pet p = c.Pets.Find(x => x.Id == c.ActivePetId) ?? c.Pets.Find(x => x.State != 1);
                            if (p != null) lent.Add(new KeyValuePair<Character, Pet>(c, p));
                        }
                }
                BitMemStream o = Body("MAGIC_WEAPON:FAKEMWLIST");
                int count = lent.Count;
                o.Serial(ref count);
                foreach (KeyValuePair<Character, Pet> e in lent)
                {
                    ulong id = e.Key.FullId;
                    string name = e.Key.Name;
                    byte role = (byte)(e.Key.VisualB & 0xff);
                    int level = (int)e.Key.Level;
                    uint sheet = e.Value.Sheet, main = e.Value.MainSkill, vice = e.Value.ViceSkill;
                    byte petLevel = e.Value.Level;
                    o.SerialUInt64(ref id);
                    o.Serial(ref name);
                    o.Serial(ref role);
                    o.Serial(ref level);
                    o.Serial(ref sheet);
                    o.Serial(ref petLevel);
                    o.Serial(ref main);
                    o.Serial(ref vice);
                }
                Log("#" + Id + " MAGIC_WEAPON:REQUIRE_FAKEMWLIST -> " + count + " pet(s)");
                Send(o);
            }

            /// <summary>A lent pet's properties, from its owner's pet of that sheet.</summary>
            internal void OnRequireLentPetInfo(ref BitMemStream m)
            {
                uint sheet = 0;
                byte level = 0;
                ulong owner = 0;
                m.Serial(ref sheet);
                m.Serial(ref level);
                m.SerialUInt64(ref owner);
                Character c = FindCharacter(owner);
                Pet p = c == null || c.Pets == null ? null : c.Pets.Find(x => x.Sheet == sheet);
                if (p == null) { Log("#" + Id + " MAGIC_WEAPON:REQUIRINFO " + sheet + " of " + owner + ": no such pet"); return; }
                int[] props = PetProperties(p.Sheet, p.Level);
                BitMemStream o = Body("MAGIC_WEAPON:SENDINFO");
                int count = props.Length;
                o.Serial(ref count);
                for (int i = 0; i < props.Length; i++) o.Serial(ref props[i]);
                o.Serial(ref sheet);
                Send(o);
            }

            /// <summary>DUNGN:ENTER sheet, difficulty, lent pet: checks the level and energy of the sheet, takes the
            /// energy, puts the character on the dungeon's map with its monsters; the clock starts at DUNGN:REQUESTSTART.</summary>
            internal void OnEnterDungeon(ref BitMemStream m)
            {
                uint sheet = 0;
                byte difficulty = 0;
                ulong pet = 0;
                m.Serial(ref sheet);
                m.Serial(ref difficulty);
                m.SerialUInt64(ref pet);
                Character c = Playing;
                DungeonRow d;
                if (c == null) return;
                string refused = null;
                if (!Dungeons.TryGetValue(sheet, out d) || d.Map == 0) refused = "no such dungeon";
                else if (Dungeon != null) refused = "already in a dungeon";
                else if (c.Level < d.Level) refused = "level " + c.Level + " < " + d.Level;
                else if (c.Energy < d.Energy) refused = "energy " + c.Energy + " < " + d.Energy;
                if (refused != null)
                {
                    Log("#" + Id + " DUNGN:ENTER " + sheet + ": refused (" + refused + ")");
                    if (d != null && c.Level < d.Level) SendMessageKey("DUNGEON_LEVEL_LIMIT");
                    else if (d != null && c.Energy < d.Energy) SendMessageKey("PVE_NO_ENERGY");
                    return;
                }
                c.Energy -= (uint)d.Energy;
                SendPlayerUpdate(new List<KeyValuePair<string, long>> { new KeyValuePair<string, long>("USER:ENERGY", c.Energy) });
                DungeonRun run = new DungeonRun { Row = d, Started = Now, FromMap = c.MapId, FromX = c.X, FromY = c.Y, FromZ = c.Z };
                Character owner = pet == 0 ? null : FindCharacter(pet);
                if (owner != null && owner != c && owner.Pets != null)
                    run.Lent = owner.Pets.Find(x => x.Id == owner.ActivePetId) ?? owner.Pets.Find(x => x.State != 1);
                Dungeon = run;
                c.LentPet = run.Lent;
                Log("#" + Id + " DUNGN:ENTER " + d.Path + " (" + d.Name + ", " + d.TimeLimit + " s, energy " + d.Energy + ", pet " + (run.Lent == null ? "none" : run.Lent.Sheet + " of " + pet) + ")");
                Send(RunBody(sheet, true, (uint)d.TimeLimit));
                TeleportTo(d.Map, d.X, d.Z);
                foreach (int[] mo in d.Monsters)
                {
                    int x, y, z;
                    ToServer(mo[2], 0f, mo[3], d.Map, out x, out y, out z);
                    WorldEntity e = new WorldEntity { Kind = WorldEntityKind.Monster, MapId = d.Map, SheetId = (uint)mo[0], X = x, Y = y, Z = z, Run = run };
                    if (mo[4] > 0) e.Props[PropertyTypes.PROPERTY_BARS_HP] = Bars(mo[4], mo[4]);
                    Spawn(e);
                    SetMonsterLevel(e, mo[1]);
                    run.Monsters.Add(e);
                }
            }

            /// <summary>DUNGN:REQUESTSTART, sent by the client once a map is loaded: a dungeon entered runs from now on
            /// (its clock, DUNGN:STAT and the phase timer FB_TIME_DS); one already running sends its statistics again; a run
            /// with no time limit (the pet house) has no clock.
            /// (DUNGN:RUN went with the entry: a second one would start a second countdown on the client.)</summary>
            internal void OnRequestDungeonStart()
            {
                DungeonRun run = Dungeon;
                if (run == null || run.Over) { Log("#" + Id + " DUNGN:REQUESTSTART: no dungeon to start"); return; }
                if (run.Row.TimeLimit <= 0)
                {
                    Log("#" + Id + " DUNGN:REQUESTSTART: " + run.Row.Name + " has no clock");
                    // The map change hid the lottery's window: its run again, on the loaded map, opens it.
                    if (run.Row.Path == LotteryDungeon) Send(RunBody(run.Row.Id, true, 0));
                    return;
                }
                if (run.Timer != null)
                {
                    Log("#" + Id + " DUNGN:REQUESTSTART: " + run.Row.Name + " runs, " + (int)(Now - run.Started) + " s since its start");
                    Send(StatBody(run));
                    return;
                }
                run.Started = Now;
                BitMemStream phase = Body("AIS_EGS_CLIENT");
                uint flag = FbTimeDsFlag, count = 1;
                string seconds = PhaseSeconds.ToString();
                phase.Serial(ref flag);
                phase.Serial(ref count);
                phase.Serial(ref seconds);
                Log("#" + Id + " DUNGN:REQUESTSTART: " + run.Row.Name + " starts (" + run.Row.TimeLimit + " s)");
                Send(StatBody(run), phase);
                Session self = this;
                run.Timer = new Timer(_ => { lock (sLock) self.DungeonTimeUp(run); }, null, run.Row.TimeLimit * 1000, Timeout.Infinite);
            }

            void DungeonTimeUp(DungeonRun run)
            {
                if (Dungeon != run || run.Over) return;
                run.Over = true;
                Log("#" + Id + " " + run.Row.Name + ": time is up (" + run.Killed + "/" + run.Monsters.Count + " killed) -> DUNGN:ERROR");
                Send(Body("DUNGN:ERROR"));
            }

            partial void MonsterKilled(WorldEntity e)
            {
                DungeonRun run = Dungeon;
                if (run == null || run.Over || !run.Monsters.Contains(e)) return;
                run.Killed++;
                run.Exp += MonsterOf(e).Exp;
                if (run.Killed < run.Monsters.Count)
                {
                    Send(StatBody(run));
                    return;
                }
                FinishDungeon(run);
            }

            /// <summary>Every monster is dead: the score (stars from the seconds used), the reward candidates, the
            /// money and experience, the record and the fastest clears.</summary>
            void FinishDungeon(DungeonRun run)
            {
                run.Over = true;
                if (run.Timer != null) run.Timer.Dispose();
                Character c = Playing;
                DungeonRow d = run.Row;
                int used = (int)Math.Ceiling(Now - run.Started);
                int left = d.TimeLimit - used;
                byte star = (byte)(left >= d.StarSeconds[0] ? 3 : left >= d.StarSeconds[1] ? 2 : 1);
                run.Money = d.Money;
                run.Exp += d.Exp;
                AddMoney(T3MoneyType.UNBOUND_MONEY, d.Money);
                GainExp((uint)d.Exp);
                DungeonRecord r = RecordOf(d.Id, true);
                r.Clears++;
                r.BestStar = Math.Max(r.BestStar, star);
                r.BestSeconds = r.BestSeconds == 0 ? used : Math.Min(r.BestSeconds, used);
                lock (sClears)
                {
                    List<KeyValuePair<string, int>> list;
                    if (!sClears.TryGetValue(d.Id, out list)) sClears[d.Id] = list = new List<KeyValuePair<string, int>>();
                    list.Add(new KeyValuePair<string, int>(c.Name, used));
                    list.Sort((a, b) => a.Value.CompareTo(b.Value));
                }
                // The reward drawn for this clear, one of the candidates: the clear count picks it.
                run.Reward = d.Rewards.Count > 0 ? d.Rewards[(r.Clears - 1) % d.Rewards.Count] : 0;
                Accounts.Shared.Changed();

                BitMemStream b = Body("DUNGN:SCORE");
                int exp = run.Exp;
                byte s3 = 3, s2 = 2, s1 = 1;
                uint usedTime = (uint)used;
                b.Serial(ref exp);
                b.Serial(ref s3);
                b.Serial(ref s2);
                b.Serial(ref s1);
                b.Serial(ref star);
                b.Serial(ref usedTime);
                uint candidates = (uint)d.Rewards.Count;
                b.Serial(ref candidates);
                foreach (uint id in d.Rewards) { uint x = id; b.Serial(ref x); }
                WriteStat(b, run);
                bool valid = true, completed = true;
                b.Serial(ref valid);
                b.Serial(ref completed);
                WriteRecord(b, r);
                Log("#" + Id + " " + d.Name + " cleared in " + used + " s: " + star + " star(s), " + d.Money + " silver, " + exp + " experience, reward " + run.Reward);
                Send(b, Body("DUNGN:REWARD"));
            }

            /// <summary>DUNGN:SEL_RWD: the reward drawn at the clear goes to the bag (once).</summary>
            internal void OnSelectReward()
            {
                DungeonRun run = Dungeon;
                if (run == null || run.Reward == 0) { Log("#" + Id + " DUNGN:SEL_RWD: no reward waiting"); return; }
                uint reward = run.Reward;
                run.Reward = 0;
                GiveItem(reward, 1);
                Log("#" + Id + " DUNGN:SEL_RWD -> item " + reward);
            }

            /// <summary>DUNGN:LEAVE: the dungeon ends (its monsters go) and the character returns where it came from.</summary>
            internal void OnLeaveDungeon()
            {
                DungeonRun run = Dungeon;
                if (run == null) { if (!LeavePvp()) Log("#" + Id + " DUNGN:LEAVE: not in a dungeon"); return; }
                EndRun(run);
                Log("#" + Id + " DUNGN:LEAVE " + run.Row.Name + " -> map " + run.FromMap);
                Send(RunBody(run.Row.Id, false, 0));
                TeleportTo(run.FromMap, run.FromX, run.FromY, run.FromZ, Playing.Heading);
            }

            /// <summary>The run ends: its clock stops and its monsters go.</summary>
            void EndRun(DungeonRun run)
            {
                Dungeon = null;
                if (Playing != null) Playing.LentPet = null;
                run.Over = true;
                if (run.Timer != null) run.Timer.Dispose();
                foreach (WorldEntity e in run.Monsters) Despawn(e);
            }

            /// <summary>The connection closed inside a dungeon: the run ends and the character is back where it came from.</summary>
            partial void LeftDungeons()
            {
                DungeonRun run = Dungeon;
                if (run == null) return;
                EndRun(run);
                Log("#" + Id + " " + run.Row.Name + " ends: the player left");
                if (Playing == null) return;
                Playing.MapId = run.FromMap;
                Playing.X = run.FromX;
                Playing.Y = run.FromY;
                Playing.Z = run.FromZ;
            }

            /// <summary>DUNGN:DUN_RANK sheet: the three fastest clears recorded.</summary>
            internal void OnDungeonRank(ref BitMemStream m)
            {
                uint sheet = 0;
                m.Serial(ref sheet);
                List<KeyValuePair<string, int>> list = FastestClears(sheet);
                BitMemStream b = Body("DUNGN:DUN_RANK_INFO");
                uint count = (uint)Math.Min(3, list.Count);
                b.Serial(ref count);
                b.Serial(ref sheet);
                for (int i = 0; i < count; i++)
                {
                    ulong charId = 0;
                    string name = list[i].Key;
                    int seconds = list[i].Value;
                    foreach (Account a in Accounts.Shared.All())
                        foreach (Character ch in a.Characters) if (ch.Name == name) charId = ch.RoleId;
                    b.SerialUInt64(ref charId);
                    b.SerialUnicodeString(ref name);
                    b.Serial(ref seconds);
                }
                Send(b);
                Log("#" + Id + " DUNGN:DUN_RANK " + sheet + " -> " + count + " clear(s)");
            }

            BitMemStream RushBody(Common.TDungeonRushInfoType type)
            {
                BitMemStream b = Body("DUNGN:DUNGEON_RUSH_INFO");
                byte t = (byte)type;
                b.Serial(ref t);
                return b;
            }

            void SendSweepOrder()
            {
                BitMemStream b = RushBody(Common.TDungeonRushInfoType.TaskChangeRespone);
                uint sheet = Sweep.Sheet;
                ushort count = (ushort)Sweep.Tasks;
                b.Serial(ref sheet);
                b.Serial(ref count);
                Send(b);
            }

            void StopSweep(int code)
            {
                if (Sweep.Timer != null) Sweep.Timer.Dispose();
                Sweep.Running = false;
                BitMemStream b = RushBody(Common.TDungeonRushInfoType.RushStop);
                b.Serial(ref code);
                Send(b);
                Log("#" + Id + " sweep of " + Sweep.Sheet + " stops (code " + code + ") after " + Sweep.Done + " run(s)");
            }

            /// <summary>DUNGN:DUNGEON_RUSH type, sheet, count: the sweep of a cleared dungeon.</summary>
            internal void OnDungeonRush(ref BitMemStream m)
            {
                byte type = 0;
                uint sheet = 0;
                int times = 0;
                m.Serial(ref type);
                m.Serial(ref sheet);
                m.Serial(ref times);
                if (Playing == null) return;
                DungeonRow d;
                switch ((Common.TDungeonRushInfoMsgType)type)
                {
                    case Common.TDungeonRushInfoMsgType.RUSH_REQUIRE_INFO:
                    {
                        DungeonRecord r = RecordOf(sheet, false);
                        if (!Dungeons.TryGetValue(sheet, out d) || r == null || r.Clears == 0)
                        {
                            Log("#" + Id + " DUNGN:DUNGEON_RUSH info " + sheet + ": refused (not cleared)");
                            SendMessageKey("DUNGEON_RUSH_NOT_CLEARED");
                            return;
                        }
                        if (Sweep == null || !Sweep.Running) Sweep = new DungeonSweep { Sheet = sheet };
                        BitMemStream b = RushBody(Common.TDungeonRushInfoType.RushSetting);
                        bool rushing = Sweep.Running && Sweep.Sheet != sheet;
                        b.Serial(ref rushing);
                        if (!rushing)
                        {
                            int cost = ((int)T3MoneyType.UNBOUND_MONEY << 24) | d.SweepCost;
                            ushort seconds = (ushort)d.SweepSeconds;
                            byte energy = (byte)d.Energy, count = (byte)Sweep.Tasks;
                            b.Serial(ref sheet);
                            b.Serial(ref cost);
                            b.Serial(ref seconds);
                            b.Serial(ref energy);
                            b.Serial(ref count);
                        }
                        Send(b);
                        Log("#" + Id + " DUNGN:DUNGEON_RUSH info " + d.Name + ": " + d.SweepCost + " silver, " + d.SweepSeconds + " s a run");
                        return;
                    }
                    case Common.TDungeonRushInfoMsgType.RUSH_ADD_TASK:
                    case Common.TDungeonRushInfoMsgType.RUSH_REMOVE_TASK:
                        if (Sweep == null || Sweep.Sheet != sheet || Sweep.Running) { Log("#" + Id + " DUNGN:DUNGEON_RUSH order: no sweep set"); return; }
                        Sweep.Tasks = Math.Max(0, Sweep.Tasks + (type == (byte)Common.TDungeonRushInfoMsgType.RUSH_ADD_TASK ? times : -times));
                        SendSweepOrder();
                        return;
                    case Common.TDungeonRushInfoMsgType.RUSH_CLEAR_TASKS:
                        if (Sweep == null) return;
                        if (Sweep.Running) StopSweep(0);
                        Sweep.Tasks = 0;
                        Sweep.Done = 0;
                        SendSweepOrder();
                        return;
                    case Common.TDungeonRushInfoMsgType.RUSH_FORCE_STOP:
                        if (Sweep != null && Sweep.Running) StopSweep(0);
                        return;
                    case Common.TDungeonRushInfoMsgType.RUSH_START:
                    {
                        if (Sweep == null || Sweep.Running || Sweep.Tasks == 0 || !Dungeons.TryGetValue(Sweep.Sheet, out d)) { Log("#" + Id + " DUNGN:DUNGEON_RUSH start: nothing ordered"); return; }
                        Sweep.Running = true;
                        Sweep.Done = 0;
                        BitMemStream b = RushBody(Common.TDungeonRushInfoType.RushBegin);
                        uint s = Sweep.Sheet;
                        ushort count = (ushort)Sweep.Tasks;
                        b.Serial(ref s);
                        b.Serial(ref count);
                        Send(b);
                        Log("#" + Id + " DUNGN:DUNGEON_RUSH start " + d.Name + " x" + count);
                        NextSweepRun(d);
                        return;
                    }
                    default:
                        Note("DUNGN:DUNGEON_RUSH " + type);
                        return;
                }
            }

            /// <summary>One run of the sweep: its cost (silver and energy) is taken when it starts; after its seconds the
            /// loot (a reward candidate), the money and the experience of a clear.</summary>
            void NextSweepRun(DungeonRow d)
            {
                DungeonSweep sweep = Sweep;
                if (sweep.Done >= sweep.Tasks)
                {
                    sweep.Running = false;
                    BitMemStream end = RushBody(Common.TDungeonRushInfoType.RushEnd);
                    uint s = sweep.Sheet;
                    end.Serial(ref s);
                    sweep.Tasks = 0;
                    Send(end);
                    Log("#" + Id + " sweep of " + d.Name + " done: " + sweep.Done + " run(s)");
                    return;
                }
                if (Playing.Energy < d.Energy) { StopSweep(2); return; }
                if (!TakeMoney(T3MoneyType.UNBOUND_MONEY, d.SweepCost)) { StopSweep(1); return; }
                Playing.Energy -= (uint)d.Energy;
                SendPlayerUpdate(new List<KeyValuePair<string, long>> { new KeyValuePair<string, long>("USER:ENERGY", Playing.Energy) });
                BitMemStream start = RushBody(Common.TDungeonRushInfoType.RushStart);
                uint sheet = sweep.Sheet;
                ushort cur = (ushort)(sweep.Done + 1), seconds = (ushort)d.SweepSeconds;
                start.Serial(ref sheet);
                start.Serial(ref cur);
                start.Serial(ref seconds);
                Send(start);
                Session self = this;
                sweep.Timer = new Timer(_ => { lock (sLock) self.SweepRunDone(sweep, d); }, null, d.SweepSeconds * 1000, Timeout.Infinite);
            }

            void SweepRunDone(DungeonSweep sweep, DungeonRow d)
            {
                if (Sweep != sweep || !sweep.Running) return;
                sweep.Done++;
                uint loot = d.Rewards.Count > 0 ? d.Rewards[(sweep.Done - 1) % d.Rewards.Count] : 0;
                if (loot != 0) GiveItem(loot, 1);
                AddMoney(T3MoneyType.UNBOUND_MONEY, d.Money);
                GainExp((uint)d.Exp);
                Accounts.Shared.Changed();
                BitMemStream b = RushBody(Common.TDungeonRushInfoType.RushFinish);
                uint sheet = sweep.Sheet, count = loot != 0 ? 1u : 0u;
                ushort cur = (ushort)sweep.Done;
                b.Serial(ref sheet);
                b.Serial(ref cur);
                b.Serial(ref count);
                if (loot != 0) { int quality = 0; b.Serial(ref loot); b.Serial(ref quality); }
                bool yes = true, no = false;
                int money = d.Money, exp = d.Exp;
                b.Serial(ref yes);
                b.Serial(ref money);
                b.Serial(ref no);
                b.Serial(ref yes);
                b.Serial(ref exp);
                Send(b);
                Log("#" + Id + " sweep run " + sweep.Done + "/" + sweep.Tasks + " of " + d.Name + ": item " + loot + ", " + money + " silver, " + exp + " experience");
                NextSweepRun(d);
            }
        }
    }
}
