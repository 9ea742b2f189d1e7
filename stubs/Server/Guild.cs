// Stand-in for the game server's immortal union (guild), online 1v1 PvP and leaderboard services (guild part of the
// stand-in server).
// IMMORTAL_UNION:*: guilds kept in memory with their leader, members and applicants; GET_IU_STATUS answers SEND_IU_STATUS
// (8 member, 14 leader, 9 none), GET_IU_LIST / GET_IU_MEMBERS / GET_IU_INFO / GET_APPLIED_LIST their lists; CREATE,
// APPLY_FOR_JOIN_IN, CANCLE_JOIN_IN, AGREE_JOIN_IN, REFUSE, FIRE_OUT, DEMISS, DISBAND and LEAVE answer
// SEND_IU_ACT_STATUS with the op codes MsgGroup reads (errors: 30 name too short, 24 name taken, 20/32 too little
// money, 26 already in a guild, 29 guild full). The guild chat channel reaches the guild's members (ReachesGuildMember).
// PVP:*: ASK_MATCH queues a character (level 9 and up), two waiting characters are paired (PVP:STATE 1) and asked to
// confirm; OK_IN from both puts them on the PvP map (DUNGN:RUN with the dungeon row of type SinglePvP, TP:DEST,
// FB_PVP_COUNTDOWN), CANCEL_IN puts both back to matching (the other gets PVP:STATE 2), where the waiting are paired
// again; a strike on the opponent (Combat.cs HitTarget -> StrikeFoe) takes his HP as a monster's, and when one falls the
// fight ends at once with the other as victor; else it ends after the countdown and the row's time limit: the higher
// battle score wins. DUNGN:PVP_SCORE gives the result; the PvP score (USER:PVP_SCORE) and honour (the awards riches
// leaf USER:PVP_HONOR) change by it;
// DUNGN:LEAVE after the result (Dungeons.cs hands it to LeavePvp) takes each fighter back where he came from, the
// fallen one standing again with full HP.
// RANK:REQUIRE: the four leaderboards (level, combat power, PvP score, LingQi) computed from the characters held,
// RANK:RANKCHANGED (the top) and RANK:CHARRANK (the asker's rank and neighbourhood) for each.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using FenteDex;
using ZenraLix;

namespace GameServer
{
    public partial class Character
    {
        /// <summary>The guild this character belongs to (null: none).</summary>
        public GameService.GuildState Guild;
        public int PvpScore { get; set; }
    }

    public static partial class GameService
    {
        public class GuildState
        {
            public ulong Id;
            public string Name = "";
            public Character Leader;
            public readonly List<Character> Members = new List<Character>();
            public readonly List<Character> Applicants = new List<Character>();
            public uint Level = 1;
        }

        public static readonly List<GuildState> Guilds = new List<GuildState>();
        static ulong sNextGuildId = 1;
        public const int GuildMinNameLength = 2, GuildMaxMembers = 2;
        /// <summary>What a guild costs: gold (the in-game money) or bound yuanbao.</summary>
        public const long GuildCostGold = 50, GuildCostYuanbao = 10;
        public const uint PvpMinLevel = 9;
        public const int PvpWinScore = 10, PvpLoseScore = 5, PvpWinHonour = 20, PvpLoseHonour = 5, PvpDrawHonour = 10;
        /// <summary>The PvP arena: map and the two starting places (client metres), the countdown and the fight's length
        /// (the PvP row's time limit, Dungeons.cs).</summary>
        public static ushort PvpMap = 2;
        public static int PvpCountDown = 3;
        public static double PvpFightSeconds = 2;
        const string HonourRiches = "USER:PVP_HONOR", LingQiRiches = "USER:POINTS1:POINTVALUE";
        const uint FbPvpCountDown = 14;

        static readonly List<Character> sPvpWaiting = new List<Character>();
        public static List<Character> PvpWaiting { get { lock (sLock) return sPvpWaiting.ToList(); } }
        /// <summary>Matched pairs waiting for both confirmations: character -> (opponent, confirmed).</summary>
        static readonly Dictionary<Character, Character> sPvpPairs = new Dictionary<Character, Character>();
        static readonly HashSet<Character> sPvpConfirmed = new HashSet<Character>();

        static partial void RegisterGuild(string dataRoot)
        {
            lock (sLock)
            {
                Guilds.Clear();
                sNextGuildId = 1;
                sPvpWaiting.Clear();
                sPvpPairs.Clear();
                sPvpConfirmed.Clear();
            }
            Messages.SetDelegate("IMMORTAL_UNION:GET_IU_STATUS", (ref BitMemStream m) => sCurrent.OnGuildStatus());
            Messages.SetDelegate("IMMORTAL_UNION:GET_IU_LIST", (ref BitMemStream m) => sCurrent.SendGuildList());
            Messages.SetDelegate("IMMORTAL_UNION:GET_IU_MEMBERS", (ref BitMemStream m) => sCurrent.SendGuildMembers());
            Messages.SetDelegate("IMMORTAL_UNION:GET_IU_INFO", (ref BitMemStream m) => sCurrent.SendGuildInfo());
            Messages.SetDelegate("IMMORTAL_UNION:GET_APPLIED_LIST", (ref BitMemStream m) => sCurrent.SendApplicants());
            Messages.SetDelegate("IMMORTAL_UNION:CREATE", (ref BitMemStream m) => sCurrent.OnGuildCreate(ref m));
            Messages.SetDelegate("IMMORTAL_UNION:APPLY_FOR_JOIN_IN", (ref BitMemStream m) => sCurrent.OnGuildApply(ref m, true));
            Messages.SetDelegate("IMMORTAL_UNION:CANCLE_JOIN_IN", (ref BitMemStream m) => sCurrent.OnGuildApply(ref m, false));
            Messages.SetDelegate("IMMORTAL_UNION:AGREE_JOIN_IN", (ref BitMemStream m) => sCurrent.OnGuildAnswer(ref m, true));
            Messages.SetDelegate("IMMORTAL_UNION:REFUSE", (ref BitMemStream m) => sCurrent.OnGuildAnswer(ref m, false));
            Messages.SetDelegate("IMMORTAL_UNION:FIRE_OUT", (ref BitMemStream m) => sCurrent.OnGuildFire(ref m));
            Messages.SetDelegate("IMMORTAL_UNION:DEMISS", (ref BitMemStream m) => sCurrent.OnGuildHandOver(ref m));
            Messages.SetDelegate("IMMORTAL_UNION:DISBAND", (ref BitMemStream m) => sCurrent.OnGuildDisband());
            Messages.SetDelegate("IMMORTAL_UNION:LEAVE", (ref BitMemStream m) => sCurrent.OnGuildLeave());
            Messages.SetDelegate("PVP:ASK_MATCH", (ref BitMemStream m) => sCurrent.OnPvpAsk());
            Messages.SetDelegate("PVP:CANCEL_MATCH", (ref BitMemStream m) => sCurrent.OnPvpCancelMatch());
            Messages.SetDelegate("PVP:OK_IN", (ref BitMemStream m) => sCurrent.OnPvpConfirm(true));
            Messages.SetDelegate("PVP:CANCEL_IN", (ref BitMemStream m) => sCurrent.OnPvpConfirm(false));
            Messages.SetDelegate("RANK:REQUIRE", (ref BitMemStream m) => sCurrent.OnRankRequire());
        }

        public static GuildState FindGuild(ulong id)
        {
            lock (sLock) return Guilds.FirstOrDefault(g => g.Id == id);
        }

        static void ToGuild(GuildState g, Action<Session> send)
        {
            foreach (Character c in g.Members.ToList())
            {
                Session s = SessionOf(c);
                if (s != null) send(s);
            }
        }

        /// <summary>The battle score a character brings to a fight and the leaderboard's combat power.</summary>
        public static int CombatPower(Character c)
        {
            return (int)c.Level * 100;
        }

        static long RichesOf(Character c, string leaf)
        {
            long v = 0;
            if (c.Riches != null) c.Riches.TryGetValue(leaf, out v);
            return v;
        }

        internal partial class Session
        {
            partial void EnterGuild(List<KeyValuePair<string, long>> values)
            {
                values.Add(new KeyValuePair<string, long>("USER:PVP_SCORE", Playing.PvpScore));
            }

            partial void ReachesGuildMember(byte channel, Character other, ref bool reached)
            {
                if (channel == Guild && Playing != null && Playing.Guild != null) reached = Playing.Guild.Members.Contains(other);
            }

            // ---- guild ----

            internal void SendActStatus(uint op, ulong guild, ulong player)
            {
                BitMemStream body = Body("IMMORTAL_UNION:SEND_IU_ACT_STATUS");
                body.Serial(ref op);
                body.SerialUInt64(ref guild);
                body.SerialUInt64(ref player);
                Send(body);
                Log("#" + Id + " IMMORTAL_UNION:SEND_IU_ACT_STATUS " + op);
            }

            internal void SendStatus(uint op, ulong guild)
            {
                BitMemStream body = Body("IMMORTAL_UNION:SEND_IU_STATUS");
                body.Serial(ref op);
                body.SerialUInt64(ref guild);
                Send(body);
            }

            public void OnGuildStatus()
            {
                if (Playing == null) return;
                GuildState g = Playing.Guild;
                if (g == null) SendStatus(9, 0);
                else SendStatus(g.Leader == Playing ? 14u : 8u, g.Id);
            }

            static void SerialGuild(BitMemStream body, GuildState g)
            {
                ulong id = g.Id;
                string name = g.Name, leader = g.Leader.Name, notice = "";
                uint level = g.Level, count = (uint)g.Members.Count, max = GuildMaxMembers;
                uint rank = (uint)Guilds.IndexOf(g) + 1;
                body.SerialUInt64(ref id);
                body.SerialUnicodeString(ref name);
                body.SerialUnicodeString(ref leader);
                body.Serial(ref level);
                body.Serial(ref count);
                body.Serial(ref max);
                body.Serial(ref rank);
                body.SerialUnicodeString(ref notice);
            }

            public void SendGuildList()
            {
                BitMemStream body = Body("IMMORTAL_UNION:SEND_IU_LIST");
                lock (sLock)
                {
                    uint count = (uint)Guilds.Count;
                    body.Serial(ref count);
                    foreach (GuildState g in Guilds) SerialGuild(body, g);
                }
                Send(body);
            }

            public void SendGuildInfo()
            {
                GuildState g = Playing == null ? null : Playing.Guild;
                if (g == null) { Log("#" + Id + " IMMORTAL_UNION:GET_IU_INFO without a guild"); return; }
                BitMemStream body = Body("IMMORTAL_UNION:SEND_IU_INFO");
                lock (sLock) SerialGuild(body, g);
                Send(body);
            }

            public void SendGuildMembers()
            {
                GuildState g = Playing == null ? null : Playing.Guild;
                if (g == null) { Log("#" + Id + " IMMORTAL_UNION:GET_IU_MEMBERS without a guild"); return; }
                BitMemStream body = Body("IMMORTAL_UNION:SEND_IU_MEMBERS");
                lock (sLock)
                {
                    uint count = (uint)g.Members.Count;
                    body.Serial(ref count);
                    uint rank = 1;
                    foreach (Character c in g.Members)
                    {
                        ulong id = c.FullId;
                        string name = c.Name;
                        uint title = c == g.Leader ? 0u : 2u, r = rank++, honour = (uint)RichesOf(c, HonourRiches), level = c.Level;
                        uint job = JobOf(c);
                        bool online = SessionOf(c) != null;
                        body.SerialUInt64(ref id);
                        body.SerialUnicodeString(ref name);
                        body.Serial(ref title);
                        body.Serial(ref r);
                        body.Serial(ref honour);
                        body.Serial(ref level);
                        body.Serial(ref job);
                        body.Serial(ref online);
                    }
                }
                Send(body);
                if (g.Leader == Playing) SendApplicants();
            }

            /// <summary>The role (1..4) of a character from its sheet id's last digit.</summary>
            static uint JobOf(Character c)
            {
                return c.SheetId % 10;
            }

            public void SendApplicants()
            {
                GuildState g = Playing == null ? null : Playing.Guild;
                if (g == null || g.Leader != Playing) { Log("#" + Id + " IMMORTAL_UNION:GET_APPLIED_LIST: not a leader"); return; }
                BitMemStream body = Body("IMMORTAL_UNION:SEND_APPLIED_PLAYERS");
                lock (sLock)
                {
                    uint count = (uint)g.Applicants.Count;
                    body.Serial(ref count);
                    foreach (Character c in g.Applicants)
                    {
                        ulong id = c.FullId;
                        string name = c.Name;
                        uint level = c.Level, job = JobOf(c), honour = (uint)RichesOf(c, HonourRiches);
                        body.SerialUInt64(ref id);
                        body.SerialUnicodeString(ref name);
                        body.Serial(ref level);
                        body.Serial(ref job);
                        body.Serial(ref honour);
                    }
                }
                Send(body);
            }

            public void OnGuildCreate(ref BitMemStream m)
            {
                string name = null;
                uint moneyType = 0;
                m.Serial(ref name);
                m.Serial(ref moneyType);
                if (Playing == null) return;
                name = (name ?? "").Trim();
                Log("#" + Id + " IMMORTAL_UNION:CREATE \"" + name + "\" paid in " + (moneyType == 0 ? "gold" : "yuanbao"));
                if (Playing.Guild != null) { SendActStatus(26, Playing.Guild.Id, 0); return; }
                if (name.Length < GuildMinNameLength) { SendActStatus(30, 0, 0); return; }
                lock (sLock)
                {
                    if (Guilds.Any(g => g.Name == name)) { SendActStatus(24, 0, 0); return; }
                }
                bool paid = moneyType == 0 ? TakeMoney(T3MoneyType.BOUND_MONEY, GuildCostGold) : TakeMoney(T3MoneyType.BOUND_YUANBAO, GuildCostYuanbao);
                if (!paid) { SendActStatus(moneyType == 0 ? 20u : 32u, 0, 0); return; }
                GuildState guild = new GuildState { Name = name, Leader = Playing };
                lock (sLock)
                {
                    guild.Id = sNextGuildId++;
                    guild.Members.Add(Playing);
                    Guilds.Add(guild);
                    foreach (GuildState other in Guilds) other.Applicants.Remove(Playing);
                }
                Playing.Guild = guild;
                SendActStatus(22, guild.Id, Playing.FullId);
            }

            public void OnGuildApply(ref BitMemStream m, bool apply)
            {
                ulong id = 0;
                m.SerialUInt64(ref id);
                if (Playing == null) return;
                GuildState g = FindGuild(id);
                if (g == null) { Log("#" + Id + " IMMORTAL_UNION: no guild " + id); return; }
                if (apply)
                {
                    if (Playing.Guild != null) { SendActStatus(26, id, Playing.FullId); return; }
                    if (g.Members.Count >= GuildMaxMembers) { SendActStatus(29, id, Playing.FullId); return; }
                    lock (sLock) if (!g.Applicants.Contains(Playing)) g.Applicants.Add(Playing);
                    SendActStatus(6, id, Playing.FullId);
                }
                else
                {
                    lock (sLock) if (!g.Applicants.Remove(Playing)) return;
                    SendActStatus(17, id, Playing.FullId);
                }
                Session leader = SessionOf(g.Leader);
                if (leader != null) leader.SendApplicants();
            }

            GuildState LedGuild(string what)
            {
                GuildState g = Playing == null ? null : Playing.Guild;
                if (g == null || g.Leader != Playing) { Log("#" + Id + " IMMORTAL_UNION:" + what + ": not a leader"); return null; }
                return g;
            }

            public void OnGuildAnswer(ref BitMemStream m, bool agree)
            {
                ulong id = 0;
                m.SerialUInt64(ref id);
                Log("#" + Id + " IMMORTAL_UNION:" + (agree ? "AGREE_JOIN_IN " : "REFUSE ") + id);
                GuildState g = LedGuild(agree ? "AGREE_JOIN_IN" : "REFUSE");
                if (g == null) return;
                Character c = g.Applicants.FirstOrDefault(a => a.FullId == id);
                if (c == null) { Log("#" + Id + " IMMORTAL_UNION: no applicant " + id); return; }
                Session s = SessionOf(c);
                if (agree)
                {
                    if (c.Guild != null) { lock (sLock) g.Applicants.Remove(c); SendActStatus(26, g.Id, id); SendApplicants(); return; }
                    if (g.Members.Count >= GuildMaxMembers) { SendActStatus(29, g.Id, id); return; }
                    lock (sLock)
                    {
                        foreach (GuildState other in Guilds) other.Applicants.Remove(c);
                        g.Members.Add(c);
                    }
                    c.Guild = g;
                    SendActStatus(10, g.Id, id);
                    if (s != null)
                    {
                        s.SendGuildMembers();
                        s.SendStatus(8, g.Id);
                    }
                    ToGuild(g, x => { if (x != this && x != s) x.SendGuildMembers(); });
                    SendGuildMembers();
                }
                else
                {
                    lock (sLock) g.Applicants.Remove(c);
                    SendActStatus(0, g.Id, id);
                    if (s != null) s.SendActStatus(27, g.Id, id);
                    SendApplicants();
                }
            }

            public void OnGuildFire(ref BitMemStream m)
            {
                ulong id = 0;
                m.SerialUInt64(ref id);
                GuildState g = LedGuild("FIRE_OUT");
                if (g == null) return;
                Character c = g.Members.FirstOrDefault(x => x.FullId == id);
                if (c == null || c == Playing) { Log("#" + Id + " IMMORTAL_UNION:FIRE_OUT: no member " + id); return; }
                lock (sLock) g.Members.Remove(c);
                c.Guild = null;
                SendActStatus(12, g.Id, id);
                Session s = SessionOf(c);
                if (s != null) s.SendActStatus(28, g.Id, id);
                ToGuild(g, x => x.SendGuildMembers());
            }

            public void OnGuildHandOver(ref BitMemStream m)
            {
                ulong id = 0;
                m.SerialUInt64(ref id);
                GuildState g = LedGuild("DEMISS");
                if (g == null) return;
                Character c = g.Members.FirstOrDefault(x => x.FullId == id);
                if (c == null || c == Playing) { Log("#" + Id + " IMMORTAL_UNION:DEMISS: no member " + id); return; }
                g.Leader = c;
                SendActStatus(15, g.Id, id);
                ToGuild(g, x => x.SendGuildMembers());
            }

            public void OnGuildDisband()
            {
                GuildState g = LedGuild("DISBAND");
                if (g == null) return;
                List<Character> members;
                lock (sLock)
                {
                    Guilds.Remove(g);
                    members = g.Members.ToList();
                    g.Members.Clear();
                }
                foreach (Character c in members)
                {
                    c.Guild = null;
                    Session s = SessionOf(c);
                    if (s != null) s.SendActStatus(2, g.Id, c.FullId);
                }
            }

            public void OnGuildLeave()
            {
                GuildState g = Playing == null ? null : Playing.Guild;
                if (g == null) { Log("#" + Id + " IMMORTAL_UNION:LEAVE without a guild"); return; }
                if (g.Leader == Playing)
                {
                    // the leader hands the guild over or disbands it
                    SendActStatus(3, g.Id, Playing.FullId);
                    return;
                }
                lock (sLock) g.Members.Remove(Playing);
                Playing.Guild = null;
                SendActStatus(4, g.Id, Playing.FullId);
                ToGuild(g, x => x.SendGuildMembers());
            }

            // ---- PvP ----

            internal void SendPvpState(byte state)
            {
                BitMemStream body = Body("PVP:STATE");
                body.Serial(ref state);
                Send(body);
                Log("#" + Id + " PVP:STATE " + state);
            }

            public void OnPvpAsk()
            {
                Character me = Playing;
                if (me == null) return;
                if (me.Level < PvpMinLevel) { Log("#" + Id + " PVP:ASK_MATCH below level " + PvpMinLevel + " refused"); SendMessageKey("PVP_ONLINE_NOT_OPEN"); return; }
                lock (sLock)
                {
                    if (sPvpWaiting.Contains(me) || sPvpPairs.ContainsKey(me)) return;
                    sPvpWaiting.Add(me);
                }
                SendPvpState(0);
                PairPvpWaiting();
            }

            public void OnPvpCancelMatch()
            {
                if (Playing == null) return;
                lock (sLock) sPvpWaiting.Remove(Playing);
                Log("#" + Id + " PVP:CANCEL_MATCH " + Playing.Name);
            }

            public void OnPvpConfirm(bool ok)
            {
                Character me = Playing, other;
                if (me == null) return;
                bool both;
                lock (sLock)
                {
                    if (!sPvpPairs.TryGetValue(me, out other)) { Log("#" + Id + " PVP confirm without a match"); return; }
                    if (!ok)
                    {
                        sPvpPairs.Remove(me);
                        sPvpPairs.Remove(other);
                        sPvpConfirmed.Remove(me);
                        sPvpConfirmed.Remove(other);
                        // the one who declined goes back to matching (its client says so), the other too: paired again below
                        sPvpWaiting.Add(me);
                        sPvpWaiting.Add(other);
                    }
                    else sPvpConfirmed.Add(me);
                    both = ok && sPvpConfirmed.Contains(other);
                    if (both)
                    {
                        sPvpPairs.Remove(me);
                        sPvpPairs.Remove(other);
                        sPvpConfirmed.Remove(me);
                        sPvpConfirmed.Remove(other);
                    }
                }
                Log("#" + Id + " PVP:" + (ok ? "OK_IN " : "CANCEL_IN ") + me.Name);
                if (!ok) { SessionOf(other)?.SendPvpState(2); PairPvpWaiting(); return; }
                if (both) StartPvpFight(other, me);
            }

            /// <summary>DUNGN:RUN for the PvP fight: running (a PvP dungeon, its row of type SinglePvP) or over.</summary>
            internal BitMemStream PvpRun(bool playing)
            {
                BitMemStream run = Body("DUNGN:RUN");
                DungeonRow row = Dungeons.Values.FirstOrDefault(d => d.Type == Common.TDungeonType.SinglePvP);
                uint sheet = row != null ? row.Id : 0, remain = playing ? (uint)(PvpCountDown + PvpFightSeconds) : 0, getter = (uint)Common.TDungeonType.SinglePvP;
                bool pvp = playing;
                run.Serial(ref sheet);
                run.Serial(ref playing);
                run.Serial(ref remain);
                run.Serial(ref pvp);
                run.Serial(ref getter);
                return run;
            }

            /// <summary>Where the fighter stood before the fight, kept until he leaves the PvP map after its result.</summary>
            internal PvpHome FromBeforePvp;

            internal void EnterPvpMap(float x, float z, PvpFight fight)
            {
                Character c = Playing;
                FromBeforePvp = new PvpHome { Map = c.MapId, X = c.X, Y = c.Y, Z = c.Z, Heading = c.Heading, Fight = fight };
                Send(PvpRun(true));
                // the opponent sees his HP from the start (the target window of a tap on him)
                if (Avatar != null) Avatar.Props[PropertyTypes.PROPERTY_BARS_HP] = Bars(c.Hp, c.MaxHp);
                TeleportTo(PvpMap, x, z);
                BitMemStream count = Body("AIS_EGS_CLIENT");
                uint flag = FbPvpCountDown, n = 1;
                string seconds = PvpCountDown.ToString();
                count.Serial(ref flag);
                count.Serial(ref n);
                count.Serial(ref seconds);
                Send(count);
            }

            /// <summary>DUNGN:LEAVE after a fight's result (the result window's OK): the fighter goes back to the map and
            /// place he came from. False when he is no fighter whose fight is over.</summary>
            internal bool LeavePvp()
            {
                PvpHome home = FromBeforePvp;
                if (home == null || !home.Over || Playing == null) return false;
                FromBeforePvp = null;
                Log("#" + Id + " DUNGN:LEAVE the PvP map -> map " + home.Map);
                bool fell = Playing.Dead;
                if (fell)
                {
                    Playing.Dead = false;
                    Playing.Hp = Playing.MaxHp;
                    if (Avatar != null) UpdateEntity(Avatar, new Dictionary<byte, long> { { PropertyTypes.PROPERTY_BARS_HP, Bars(Playing.Hp, Playing.MaxHp) }, { PropertyTypes.PROPERTY_MODE, (long)MBEHAV.EMode.NORMAL } });
                }
                TeleportTo(home.Map, home.X, home.Y, home.Z, home.Heading);
                // stood up after the teleport: his client sends its place as it stands up
                if (fell) SendBars(Playing, true);
                return true;
            }

            /// <summary>A strike on a player (HitTarget): on his opponent of a running PvP fight, in the skill's reach (out
            /// of it refused as for monsters), it takes his HP on both screens with a flying number; at 0 HP he falls and
            /// the fight ends at once with the striker as victor. False on anyone else.</summary>
            internal bool StrikeFoe(Character c, SkillRow skill, WorldEntity e, int damage)
            {
                PvpFight fight = FromBeforePvp != null ? FromBeforePvp.Fight : null;
                Session foe = e.Owner;
                Character f = foe != null ? foe.Playing : null;
                if (fight == null || fight.Over || f == null || f == c || f.Dead || (f != fight.A && f != fight.B) || e.MapId != c.MapId) return false;
                if (!InReach(c, e, skill)) return false;
                f.Hp = Math.Max(0, f.Hp - damage);
                f.Dead = f.Hp == 0;
                Send(FlyingDelta(e.Id, 0, -damage));
                Dictionary<byte, long> props = new Dictionary<byte, long> { { PropertyTypes.PROPERTY_BARS_HP, Bars(f.Hp, f.MaxHp) } };
                if (f.Dead) props[PropertyTypes.PROPERTY_MODE] = (long)MBEHAV.EMode.DEATH;
                UpdateEntity(e, props);
                foe.SendBars(f, f.Dead, foe.FlyingDelta(0, Avatar != null ? Avatar.Id : 0, -damage));
                Log("#" + Id + " PvP: " + c.Name + " strikes " + f.Name + " for " + damage + ", HP " + f.Hp + "/" + f.MaxHp);
                if (f.Dead) EndPvpFight(fight, c);
                return true;
            }
        }

        /// <summary>A fight on the PvP map: its two fighters, its clock and whether its result is in.</summary>
        internal class PvpFight
        {
            public Character A, B;
            public Timer Clock;
            public bool Over;
        }

        internal class PvpHome
        {
            public ushort Map;
            public int X, Y, Z;
            public float Heading;
            /// <summary>The fight's result is in.</summary>
            public bool Over;
            public PvpFight Fight;
        }

        /// <summary>Pairs the first two waiting characters that are online and asks both to confirm (PVP:STATE 1).</summary>
        static void PairPvpWaiting()
        {
            Character a, b;
            lock (sLock)
            {
                List<Character> online = sPvpWaiting.Where(c => SessionOf(c) != null).Take(2).ToList();
                if (online.Count < 2) return;
                a = online[0];
                b = online[1];
                sPvpWaiting.Remove(a);
                sPvpWaiting.Remove(b);
                sPvpPairs[a] = b;
                sPvpPairs[b] = a;
            }
            Log("PvP match: " + a.Name + " and " + b.Name);
            SessionOf(a)?.SendPvpState(1);
            SessionOf(b)?.SendPvpState(1);
        }

        static void StartPvpFight(Character a, Character b)
        {
            Session sa = SessionOf(a), sb = SessionOf(b);
            if (sa == null || sb == null) { Log("PvP fight: a side left"); return; }
            WorldMap map;
            Maps.TryGetValue(PvpMap, out map);
            float cx = map != null ? map.Reset[0] : 10f, cz = map != null ? map.Reset[2] : 10f;
            PvpFight fight = new PvpFight { A = a, B = b };
            sa.EnterPvpMap(cx - 3f, cz, fight);
            sb.EnterPvpMap(cx + 3f, cz, fight);
            Log("PvP fight: " + a.Name + " against " + b.Name + " on map " + PvpMap);
            fight.Clock = new Timer(_ => EndPvpFight(fight, null));
            fight.Clock.Change(TimeSpan.FromSeconds(PvpCountDown + PvpFightSeconds), Timeout.InfiniteTimeSpan);
        }

        /// <summary>Ends a fight once: the victor when one fell, else the higher battle score wins (equal: a draw); the PvP
        /// score and honour change by the result and both get DUNGN:PVP_SCORE, the winner's statistics first.</summary>
        internal static void EndPvpFight(PvpFight fight, Character victor)
        {
            lock (fight)
            {
                if (fight.Over) return;
                fight.Over = true;
            }
            fight.Clock.Dispose();
            Character a = fight.A, b = fight.B;
            int pa = CombatPower(a), pb = CombatPower(b);
            bool draw = victor == null && pa == pb;
            Character win = victor ?? (pa >= pb ? a : b), lose = win == a ? b : a;
            int winScore = draw ? 0 : PvpWinScore, loseScore = draw ? 0 : -Math.Min(PvpLoseScore, lose.PvpScore);
            int winHonour = draw ? PvpDrawHonour : PvpWinHonour, loseHonour = draw ? PvpDrawHonour : PvpLoseHonour;
            Apply(win, winScore, winHonour);
            Apply(lose, loseScore, loseHonour);
            Log("PvP result: " + (draw ? "draw " : "winner ") + win.Name + " (" + CombatPower(win) + ") against " + lose.Name + " (" + CombatPower(lose) + ")" + (victor != null ? ", who fell" : ""));
            foreach (Character c in new[] { win, lose })
            {
                Session s = SessionOf(c);
                if (s == null) continue;
                if (s.FromBeforePvp != null) s.FromBeforePvp.Over = true;
                // slot 0's EntityUID: the client's own entity learns its data set index, by which the result
                // window finds each side's entity (and its name)
                if (s.Avatar != null) s.SendOwn(new Dictionary<byte, long> { { (byte)NEPropertyType.EntityUID, ((long)s.Avatar.Id << 32) | s.Avatar.SheetId } });
                BitMemStream body = Body("DUNGN:PVP_SCORE");
                Stat(body, win, s, CombatPower(win), !draw, winScore, winHonour);
                Stat(body, lose, s, CombatPower(lose), false, loseScore, loseHonour);
                s.Send(body, s.PvpRun(false));
            }
        }

        static void Apply(Character c, int score, int honour)
        {
            c.PvpScore = Math.Max(0, c.PvpScore + score);
            if (c.Riches == null) c.Riches = new Dictionary<string, long>();
            c.Riches[HonourRiches] = RichesOf(c, HonourRiches) + honour;
            Accounts.Shared.Changed();
            Session s = SessionOf(c);
            if (s != null) s.SendDatabase(new List<KeyValuePair<string, long>> {
                new KeyValuePair<string, long>("USER:PVP_SCORE", c.PvpScore),
                new KeyValuePair<string, long>(HonourRiches, c.Riches[HonourRiches]) });
        }

        static void Stat(BitMemStream body, Character c, Session viewer, int battle, bool victor, int score, int honour)
        {
            Session own = SessionOf(c);
            uint dataset = own != null && own.Avatar != null ? own.Avatar.Id : 0;
            uint h = (uint)honour;
            body.Serial(ref dataset);
            body.Serial(ref battle);
            body.Serial(ref victor);
            body.Serial(ref score);
            body.Serial(ref h);
        }

        // ---- leaderboards ----

        /// <summary>The value of a character on a leaderboard: 0 level, 1 combat power, 2 PvP score, 3 LingQi.</summary>
        public static int RankValue(Character c, byte type)
        {
            switch (type)
            {
                case 0: return (int)c.Level;
                case 1: return CombatPower(c);
                case 2: return c.PvpScore;
                default: return (int)RichesOf(c, LingQiRiches);
            }
        }

        /// <summary>The characters held, best first on a leaderboard.</summary>
        public static List<Character> Ranking(byte type)
        {
            List<Character> all = new List<Character>();
            lock (Accounts.Shared.Sync)
                foreach (Account a in Accounts.Shared.All()) all.AddRange(a.Characters);
            return all.OrderByDescending(c => RankValue(c, type)).ThenBy(c => c.Name, StringComparer.Ordinal).ToList();
        }

        public const int RankTop = 10, RankPeers = 2;

        internal partial class Session
        {
            public void OnRankRequire()
            {
                if (Playing == null) return;
                List<BitMemStream> bodies = new List<BitMemStream>();
                for (byte type = 0; type < 4; type++)
                {
                    List<Character> ranking = Ranking(type);
                    BitMemStream top = Body("RANK:RANKCHANGED");
                    uint remain = 3600;
                    top.Serial(ref type);
                    top.Serial(ref remain);
                    List<Character> first = ranking.Take(RankTop).ToList();
                    Nodes(top, first, type);
                    bodies.Add(top);
                    int mine = ranking.IndexOf(Playing);
                    uint own = (uint)mine + 1, begin = (uint)Math.Max(0, mine - RankPeers);
                    BitMemStream peers = Body("RANK:CHARRANK");
                    peers.Serial(ref type);
                    peers.Serial(ref own);
                    peers.Serial(ref begin);
                    Nodes(peers, ranking.Skip((int)begin).Take(RankPeers * 2 + 1).ToList(), type);
                    bodies.Add(peers);
                }
                Send(bodies, null);
                Log("#" + Id + " RANK:REQUIRE answered (" + Ranking(0).Count + " characters)");
            }

            static void Nodes(BitMemStream body, List<Character> list, byte type)
            {
                int count = list.Count;
                body.Serial(ref count);
                foreach (Character c in list)
                {
                    ulong eid = c.FullId;
                    string name = c.Name;
                    byte role = (byte)JobOf(c), trend = 0;
                    int value = RankValue(c, type);
                    body.Serial(ref eid);
                    body.Serial(ref name);
                    body.Serial(ref role);
                    body.Serial(ref value);
                    body.Serial(ref trend);
                }
            }
        }
    }
}
