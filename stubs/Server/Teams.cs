// Stand-in for the game server's team service (part of the stand-in server, teams domain).
// Teams of up to four characters, kept in memory: TEAM:BUILD, JOIN_PROPOSAL (the invitee, by the data set index of its
// world entity, gets TEAM:INVITATION with the inviter's name id), JOIN / JOIN_PROPOSAL_DECLINE (the invitee's answer),
// APPLY / APPLY_ACCEPT / APPLY_DECLINE (an applicant to the team of the player named, the leader's answer), LEAVE,
// DISMISS, KICK and SET_LEADER (the leader's). Each member's GROUP database branch is written again after every change
// (members, applicants for the leader, leader index, own index, the mates' HP/MP and positions) with USER:TEAM_MEMBER
// and USER:TEAM_LEADER; positions and HP/MP are sent again every two seconds while they change.
// Chat on the team channel (2) reaches the sender's team (Social.cs's ReachesMember).
// Team PvE (the activity hub's team PvE page): the MultiPvE branch lists the activities of the activity sheet
// (data/src/sheets/other_activity.teams.json: open level, energy, times a day) with the times joined today;
// MISSION:JOIN_ACTIVITY puts the player's team (or the player alone) in the activity's queue and answers
// PVE:ASK_MATCH_SUCCESS to each of them; once the queue holds the players a match takes (data/src/teams.json), they
// enter the activity's dungeon (the dungeon part's DUNGN:ENTER) and their times go up. PVE:CANCLE_MATCH leaves the queue.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading;
using FenteDex;
using ZenraLix;

namespace GameServer
{
    public class Team
    {
        public const int MaxMembers = 4;
        public readonly List<Character> Members = new List<Character>();
        public readonly List<Character> Applicants = new List<Character>();
        public Character Leader;
    }

    public partial class Character
    {
        [System.Text.Json.Serialization.JsonIgnore] public Team Team;
        /// <summary>The team whose invitation this character has not answered yet.</summary>
        [System.Text.Json.Serialization.JsonIgnore] public Team InvitedTo;
        /// <summary>Team PvE activities joined on PveDay (activity sheet id -> times).</summary>
        public Dictionary<uint, int> PveTimes { get; set; } = new Dictionary<uint, int>();
        public DateTime PveDay { get; set; }
    }

    /// <summary>A team PvE activity: its sheet's rules and the server's (its dungeon, the players a match takes).</summary>
    public class PveActivity
    {
        public uint Sheet, Dungeon;
        public string Name = "";
        public int OpenLevel, Energy, Times, Players;
        /// <summary>The waiting teams (or single players), first come first.</summary>
        public readonly List<List<Character>> Queue = new List<List<Character>>();
    }

    public static partial class GameService
    {
        const byte TeamChannel = 2;
        static readonly object sTeamLock = new object();
        static Timer sTeamTimer;

        static partial void RegisterTeams(string dataRoot)
        {
            Messages.SetDelegate("TEAM:BUILD", (ref BitMemStream m) => Current.OnTeamBuild());
            Messages.SetDelegate("TEAM:JOIN_PROPOSAL", (ref BitMemStream m) => Current.OnTeamInvite(ReadIndex(ref m)));
            Messages.SetDelegate("TEAM:JOIN", (ref BitMemStream m) => Current.OnTeamJoin());
            Messages.SetDelegate("TEAM:JOIN_PROPOSAL_DECLINE", (ref BitMemStream m) => Current.OnTeamDecline());
            Messages.SetDelegate("TEAM:APPLY", (ref BitMemStream m) => Current.OnTeamApply(ReadIndex(ref m)));
            Messages.SetDelegate("TEAM:APPLY_ACCEPT", (ref BitMemStream m) => Current.OnTeamApplyAnswer(ReadIndex(ref m), true));
            Messages.SetDelegate("TEAM:APPLY_DECLINE", (ref BitMemStream m) => Current.OnTeamApplyAnswer(ReadIndex(ref m), false));
            Messages.SetDelegate("TEAM:LEAVE", (ref BitMemStream m) => Current.OnTeamLeave());
            Messages.SetDelegate("TEAM:DISMISS", (ref BitMemStream m) => Current.OnTeamDismiss());
            Messages.SetDelegate("TEAM:KICK", (ref BitMemStream m) => Current.OnTeamKick(ReadIndex(ref m)));
            Messages.SetDelegate("TEAM:SET_LEADER", (ref BitMemStream m) => Current.OnTeamSetLeader(ReadIndex(ref m)));
            if (sTeamTimer == null) sTeamTimer = new Timer(_ => RefreshTeamMates(), null, 2000, 2000);
            Messages.SetDelegate("MISSION:JOIN_ACTIVITY", (ref BitMemStream m) => Current.OnJoinActivity(ReadIndex(ref m)));
            Messages.SetDelegate("PVE:CANCLE_MATCH", (ref BitMemStream m) => Current.OnCancelPveMatch(ReadIndex(ref m)));
            LoadTeamPvE(dataRoot);
        }

        public static readonly List<PveActivity> PveActivities = new List<PveActivity>();

        static void LoadTeamPvE(string dataRoot)
        {
            PveActivities.Clear();
            string src = Path.Combine(dataRoot, "src");
            string sheet = Path.Combine(src, "sheets", "other_activity.teams.json"), rules = Path.Combine(src, "teams.json");
            if (!File.Exists(sheet) || !File.Exists(rules)) return;
            Dictionary<uint, JsonElement> fields = new Dictionary<uint, JsonElement>();
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(sheet)))
                foreach (JsonElement r in doc.RootElement.GetProperty("records").EnumerateArray())
                    fields[r.GetProperty("id").GetUInt32()] = r.GetProperty("fields").Clone();
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(rules)))
                foreach (JsonElement r in doc.RootElement.GetProperty("team_pve").EnumerateArray())
                {
                    PveActivity a = new PveActivity { Sheet = r.GetProperty("activity").GetUInt32(), Dungeon = r.GetProperty("dungeon").GetUInt32(), Players = r.GetProperty("players").GetInt32() };
                    JsonElement f;
                    if (!fields.TryGetValue(a.Sheet, out f)) continue;
                    a.Name = FieldOf(f[0]).GetString();
                    a.OpenLevel = FieldOf(f[4]).GetInt32();
                    a.Energy = FieldOf(f[5]).GetInt32();
                    a.Times = FieldOf(FieldOf(f[8])[0]).GetInt32();
                    PveActivities.Add(a);
                }
        }

        /// <summary>The value of a sheet source's one-key field object.</summary>
        static JsonElement FieldOf(JsonElement field)
        {
            foreach (JsonProperty p in field.EnumerateObject()) return p.Value;
            return field;
        }

        static int PveTimesToday(Character c, uint sheet)
        {
            int times;
            return c.PveDay == DateTime.UtcNow.Date && c.PveTimes.TryGetValue(sheet, out times) ? times : 0;
        }

        /// <summary>The queued team (or player) that holds c, null: none.</summary>
        static List<Character> PveUnitOf(Character c, out PveActivity activity)
        {
            foreach (PveActivity a in PveActivities)
                foreach (List<Character> unit in a.Queue)
                    if (unit.Contains(c)) { activity = a; return unit; }
            activity = null;
            return null;
        }

        /// <summary>The characters waiting for an activity (for tests).</summary>
        public static List<Character> PveWaiting(uint sheet)
        {
            List<Character> all = new List<Character>();
            lock (sTeamLock)
                foreach (PveActivity a in PveActivities)
                    if (a.Sheet == sheet) foreach (List<Character> unit in a.Queue) all.AddRange(unit);
            return all;
        }

        /// <summary>Takes waiting teams from the front of the queue whose members make up exactly the players a match
        /// takes (null: not enough yet).</summary>
        static List<Character> TakePveMatch(PveActivity a)
        {
            List<List<Character>> taken = new List<List<Character>>();
            int count = 0;
            foreach (List<Character> unit in a.Queue)
            {
                if (count + unit.Count > a.Players) continue;
                taken.Add(unit);
                count += unit.Count;
                if (count == a.Players) break;
            }
            if (count < a.Players) return null;
            List<Character> match = new List<Character>();
            foreach (List<Character> unit in taken) { a.Queue.Remove(unit); match.AddRange(unit); }
            return match;
        }

        /// <summary>A match: each player's times go up and the player enters the activity's dungeon.</summary>
        static void StartTeamPvE(PveActivity a, List<Character> match)
        {
            Log("team PvE " + a.Name + ": matched " + string.Join(", ", match.ConvertAll(c => c.Name)) + " -> dungeon " + a.Dungeon);
            foreach (Character c in match)
            {
                Session s = SessionOf(c);
                if (s == null) continue;
                if (c.PveDay != DateTime.UtcNow.Date) { c.PveDay = DateTime.UtcNow.Date; c.PveTimes.Clear(); }
                c.PveTimes[a.Sheet] = PveTimesToday(c, a.Sheet) + 1;
                Accounts.Shared.Changed();
                s.SendPlayerUpdate(s.PveValues());
                // the dungeon part's DUNGN:ENTER as the client sends it: sheet, difficulty, no lent pet
                BitMemStream enter = new BitMemStream(false);
                uint dungeon = a.Dungeon;
                byte difficulty = 0;
                ulong pet = 0;
                enter.Serial(ref dungeon);
                enter.Serial(ref difficulty);
                enter.SerialUInt64(ref pet);
                enter.Invert();
                s.OnEnterDungeon(ref enter);
            }
        }

        static uint ReadIndex(ref BitMemStream m)
        {
            uint index = 0;
            m.Serial(ref index);
            return index;
        }

        /// <summary>The character of the player entity with this data set index (null: none).</summary>
        static Character PlayerByIndex(uint index)
        {
            WorldEntity e = FindEntity(index);
            if (e == null || e.Kind != WorldEntityKind.Player || e.Owner == null) return null;
            return e.Owner.Playing;
        }

        /// <summary>The team of a character (null: none), for tests and other domains.</summary>
        public static Team TeamOf(Character c)
        {
            lock (sTeamLock) return c.Team;
        }

        /// <summary>TEAM:JOIN_PROPOSAL as the leader's team menu sends it for the player selected in the world.</summary>
        public static void TeamInvite(Character leader, Character other)
        {
            Session s = SessionOf(leader), o = SessionOf(other);
            if (s != null && o != null && o.Avatar != null) s.OnTeamInvite(o.Avatar.Id);
        }

        static void SendTeamTo(IEnumerable<Character> characters)
        {
            foreach (Character c in new List<Character>(characters))
            {
                Session s = SessionOf(c);
                if (s != null) s.SendTeam();
            }
        }

        // Positions and HP/MP of the mates, sent again while they change. The sessions' lock comes first, as in a
        // handler (sLock, then sTeamLock).
        static void RefreshTeamMates()
        {
            lock (sLock)
            {
                List<Team> teams = new List<Team>();
                lock (sTeamLock)
                {
                    foreach (Session s in InWorld())
                        if (s.Playing.Team != null && !teams.Contains(s.Playing.Team)) teams.Add(s.Playing.Team);
                }
                foreach (Team t in teams)
                {
                    foreach (Character c in new List<Character>(t.Members))
                    {
                        Session s = SessionOf(c);
                        if (s != null) s.SendTeam(true);
                    }
                }
            }
        }

        internal partial class Session
        {
            string mLastTeamDyn = "";

            partial void ReachesMember(byte channel, Character other, ref bool reached)
            {
                if (channel != TeamChannel || Playing == null) return;
                lock (sTeamLock)
                {
                    if (Playing.Team != null && Playing.Team.Members.Contains(other)) reached = true;
                }
            }

            partial void EnterTeams(List<KeyValuePair<string, long>> values)
            {
                lock (sTeamLock) values.AddRange(TeamValues(false));
                values.AddRange(PveValues());
            }

            /// <summary>The MultiPvE branch: each team PvE activity's sheet and the times joined today.</summary>
            internal List<KeyValuePair<string, long>> PveValues()
            {
                List<KeyValuePair<string, long>> v = new List<KeyValuePair<string, long>>();
                for (int i = 0; i < PveActivities.Count; i++)
                {
                    v.Add(new KeyValuePair<string, long>("MultiPvE:" + i + ":SHEET", PveActivities[i].Sheet));
                    v.Add(new KeyValuePair<string, long>("MultiPvE:" + i + ":CURTIMES", PveTimesToday(Playing, PveActivities[i].Sheet)));
                }
                return v;
            }

            /// <summary>MISSION:JOIN_ACTIVITY for a team PvE activity: the player's team (or the player) waits for a
            /// match.</summary>
            public void OnJoinActivity(uint sheet)
            {
                Character c = Playing;
                if (c == null) return;
                PveActivity a = PveActivities.Find(x => x.Sheet == sheet);
                if (a == null) { Log("#" + Id + " MISSION:JOIN_ACTIVITY " + sheet + ": not answered (no team PvE activity)"); return; }
                string refused = null, key = null;
                if (c.Level < a.OpenLevel) { refused = "level " + c.Level + " < " + a.OpenLevel; key = "FUNCTION_ISOPEN"; }
                else if (PveTimesToday(c, sheet) >= a.Times) { refused = "joined " + a.Times + " times today"; key = "PVE_TIMES_USED"; }
                else if (c.Energy < a.Energy) { refused = "energy " + c.Energy + " < " + a.Energy; key = "PVE_NO_ENERGY"; }
                List<Character> unit = null, match = null;
                if (refused == null)
                {
                    lock (sTeamLock)
                    {
                        PveActivity waiting;
                        if (PveUnitOf(c, out waiting) != null) refused = "already matching for " + waiting.Name;
                        else
                        {
                            unit = c.Team != null ? new List<Character>(c.Team.Members) : new List<Character> { c };
                            unit.RemoveAll(x => PveUnitOf(x, out waiting) != null);
                            if (unit.Count > a.Players) refused = "a team of " + unit.Count + " for " + a.Players + " players";
                            else
                            {
                                a.Queue.Add(unit);
                                match = TakePveMatch(a);
                            }
                        }
                    }
                }
                if (refused != null)
                {
                    Refuse("team PvE " + a.Name + ": " + refused);
                    if (key != null) SendMessageKey(key);
                    return;
                }
                Log("#" + Id + " " + c.Name + " joins the matching of " + a.Name + " (" + string.Join(", ", unit.ConvertAll(x => x.Name)) + ")");
                foreach (Character m in unit)
                {
                    Session s = SessionOf(m);
                    if (s == null) continue;
                    BitMemStream ok = Body("PVE:ASK_MATCH_SUCCESS");
                    ok.Serial(ref sheet);
                    s.Send(ok);
                }
                if (match != null) StartTeamPvE(a, match);
            }

            /// <summary>PVE:CANCLE_MATCH: the player's team (or the player) leaves the activity's queue.</summary>
            public void OnCancelPveMatch(uint sheet)
            {
                if (Playing == null) return;
                PveActivity a;
                lock (sTeamLock)
                {
                    List<Character> unit = PveUnitOf(Playing, out a);
                    if (unit == null || a.Sheet != sheet) { Refuse("team PvE " + sheet + ": not matching"); return; }
                    a.Queue.Remove(unit);
                }
                Log("#" + Id + " " + Playing.Name + " cancels the matching of " + a.Name);
            }

            partial void LeftTeams()
            {
                Character c = Playing;
                if (c == null) return;
                List<Character> told = new List<Character>();
                lock (sTeamLock)
                {
                    foreach (Session s in InWorld())
                        if (s.Playing.Team != null) s.Playing.Team.Applicants.Remove(c);
                    c.InvitedTo = null;
                    PveActivity waiting;
                    List<Character> queued = PveUnitOf(c, out waiting);
                    if (queued != null) waiting.Queue.Remove(queued);
                    if (c.Team != null)
                    {
                        Team t = c.Team;
                        RemoveMember(c);
                        told.AddRange(t.Members);
                    }
                }
                SendTeamTo(told);
            }

            /// <summary>The GROUP branch and team flags of this session's character (dynOnly: the mates' HP/MP and
            /// positions alone).</summary>
            List<KeyValuePair<string, long>> TeamValues(bool dynOnly)
            {
                List<KeyValuePair<string, long>> v = new List<KeyValuePair<string, long>>();
                Team t = Playing.Team;
                for (int i = 0; i < GameServer.Team.MaxMembers; i++)
                {
                    Character m = t != null && i < t.Members.Count ? t.Members[i] : null;
                    string dyn = "GROUP:GROUP_MEM_DYN" + i + ":";
                    v.Add(new KeyValuePair<string, long>(dyn + "HPMP:CHP", m == null ? 0 : (m.Hp < 0 ? m.MaxHp : m.Hp)));
                    v.Add(new KeyValuePair<string, long>(dyn + "HPMP:CMP", m == null ? 0 : (m.Mp < 0 ? m.MaxMp : m.Mp)));
                    v.Add(new KeyValuePair<string, long>(dyn + "HPMP:MHP", m == null ? 0 : m.MaxHp));
                    v.Add(new KeyValuePair<string, long>(dyn + "HPMP:MMP", m == null ? 0 : m.MaxMp));
                    v.Add(new KeyValuePair<string, long>(dyn + "POS:X", m == null ? 0 : m.X));
                    v.Add(new KeyValuePair<string, long>(dyn + "POS:Y", m == null ? 0 : m.Y));
                    v.Add(new KeyValuePair<string, long>(dyn + "POS:MAPID", m == null ? 0 : m.MapId));
                }
                if (dynOnly) return v;
                for (int i = 0; i < GameServer.Team.MaxMembers; i++)
                {
                    Character m = t != null && i < t.Members.Count ? t.Members[i] : null;
                    AddPerson(v, "GROUP:GROUP_MEMBER" + i + ":", m);
                    Character a = t != null && t.Leader == Playing && i < t.Applicants.Count ? t.Applicants[i] : null;
                    AddPerson(v, "GROUP:GROUP_APPLYER" + i + ":", a);
                }
                v.Add(new KeyValuePair<string, long>("GROUP:LEADER_INDEX", t == null ? 0 : t.Members.IndexOf(t.Leader)));
                v.Add(new KeyValuePair<string, long>("GROUP:MY_INDEX", t == null ? 0 : t.Members.IndexOf(Playing)));
                v.Add(new KeyValuePair<string, long>("USER:TEAM_LEADER", t != null && t.Leader == Playing ? 1 : 0));
                v.Add(new KeyValuePair<string, long>("USER:TEAM_MEMBER", t != null ? 1 : 0));
                return v;
            }

            static void AddPerson(List<KeyValuePair<string, long>> v, string p, Character c)
            {
                Session s = c == null ? null : SessionOf(c);
                v.Add(new KeyValuePair<string, long>(p + "NAMEID", c == null ? 0 : StringId(c.Name)));
                v.Add(new KeyValuePair<string, long>(p + "LEVEL", c == null ? 0 : c.Level));
                v.Add(new KeyValuePair<string, long>(p + "ROLE", c == null ? 0 : c.SheetId & 0xFF));
                v.Add(new KeyValuePair<string, long>(p + "DATASETINDEX", s == null || s.Avatar == null ? 0 : s.Avatar.Id));
            }

            internal void SendTeam(bool dynOnly = false)
            {
                if (Playing == null) return;
                List<KeyValuePair<string, long>> values;
                lock (sTeamLock)
                {
                    if (dynOnly && Playing.Team == null) return;
                    values = TeamValues(dynOnly);
                }
                if (dynOnly)
                {
                    string key = string.Join(",", values.ConvertAll(p => p.Value.ToString()));
                    if (key == mLastTeamDyn) return;
                    mLastTeamDyn = key;
                }
                SendPlayerUpdate(values);
            }

            void Refuse(string why)
            {
                Log("#" + Id + " team: " + why + " (refused)");
            }

            static void RemoveMember(Character c)
            {
                Team t = c.Team;
                t.Members.Remove(c);
                c.Team = null;
                if (t.Leader == c) t.Leader = t.Members.Count > 0 ? t.Members[0] : null;
                if (t.Members.Count == 0) t.Applicants.Clear();
            }

            public void OnTeamBuild()
            {
                if (Playing == null) return;
                lock (sTeamLock)
                {
                    if (Playing.Team != null) { Refuse("already in a team"); return; }
                    Team t = new GameServer.Team { Leader = Playing };
                    t.Members.Add(Playing);
                    Playing.Team = t;
                }
                Log("#" + Id + " team built by " + Playing.Name);
                SendTeam();
            }

            public void OnTeamInvite(uint index)
            {
                if (Playing == null) return;
                Character other = PlayerByIndex(index);
                lock (sTeamLock)
                {
                    Team t = Playing.Team;
                    if (t == null || t.Leader != Playing) { Refuse("only a team's leader invites"); return; }
                    if (other == null || other == Playing) { Refuse("no player " + index); return; }
                    if (other.Team != null) { Refuse(other.Name + " is in a team"); return; }
                    if (t.Members.Count >= GameServer.Team.MaxMembers) { Refuse("the team is full"); return; }
                    other.InvitedTo = t;
                }
                Session s = SessionOf(other);
                BitMemStream body = Body("TEAM:INVITATION");
                uint nameId = StringId(Playing.Name);
                body.Serial(ref nameId);
                s.Send(body);
                Log("#" + Id + " " + Playing.Name + " invites " + other.Name);
            }

            public void OnTeamJoin()
            {
                if (Playing == null) return;
                Team t;
                lock (sTeamLock)
                {
                    t = Playing.InvitedTo;
                    Playing.InvitedTo = null;
                    if (t == null || t.Members.Count == 0) { Refuse("no invitation"); return; }
                    if (Playing.Team != null) { Refuse("already in a team"); return; }
                    if (t.Members.Count >= GameServer.Team.MaxMembers) { Refuse("the team is full"); return; }
                    t.Applicants.Remove(Playing);
                    t.Members.Add(Playing);
                    Playing.Team = t;
                }
                Log("#" + Id + " " + Playing.Name + " joins the team of " + t.Leader.Name);
                SendTeamTo(t.Members);
            }

            public void OnTeamDecline()
            {
                if (Playing == null) return;
                Team t;
                lock (sTeamLock)
                {
                    t = Playing.InvitedTo;
                    Playing.InvitedTo = null;
                }
                Log("#" + Id + " " + Playing.Name + " declines the invitation" + (t != null && t.Leader != null ? " of " + t.Leader.Name : ""));
            }

            public void OnTeamApply(uint index)
            {
                if (Playing == null) return;
                Character other = PlayerByIndex(index);
                Character leader;
                lock (sTeamLock)
                {
                    Team t = other == null ? null : other.Team;
                    if (t == null) { Refuse("no team to apply to"); return; }
                    if (Playing.Team != null) { Refuse("already in a team"); return; }
                    if (t.Applicants.Contains(Playing)) { Refuse("already applied"); return; }
                    if (t.Applicants.Count >= GameServer.Team.MaxMembers) { Refuse("too many applicants"); return; }
                    t.Applicants.Add(Playing);
                    leader = t.Leader;
                }
                Log("#" + Id + " " + Playing.Name + " applies to the team of " + leader.Name);
                SendTeamTo(new[] { leader });
            }

            public void OnTeamApplyAnswer(uint index, bool accept)
            {
                if (Playing == null) return;
                Character other = PlayerByIndex(index);
                Team t;
                lock (sTeamLock)
                {
                    t = Playing.Team;
                    if (t == null || t.Leader != Playing) { Refuse("only a team's leader answers applicants"); return; }
                    if (other == null || !t.Applicants.Remove(other)) { Refuse("no applicant " + index); return; }
                    if (accept)
                    {
                        if (other.Team != null) { Refuse(other.Name + " is in a team"); accept = false; }
                        else if (t.Members.Count >= GameServer.Team.MaxMembers) { Refuse("the team is full"); accept = false; }
                        else { t.Members.Add(other); other.Team = t; }
                    }
                }
                Log("#" + Id + " " + Playing.Name + (accept ? " accepts " : " refuses ") + other.Name);
                SendTeamTo(accept ? t.Members : new List<Character> { Playing });
            }

            public void OnTeamLeave()
            {
                if (Playing == null) return;
                List<Character> told = new List<Character> { Playing };
                lock (sTeamLock)
                {
                    Team t = Playing.Team;
                    if (t == null) { Refuse("not in a team"); return; }
                    RemoveMember(Playing);
                    told.AddRange(t.Members);
                }
                Log("#" + Id + " " + Playing.Name + " leaves the team");
                SendTeamTo(told);
            }

            public void OnTeamDismiss()
            {
                if (Playing == null) return;
                List<Character> told;
                lock (sTeamLock)
                {
                    Team t = Playing.Team;
                    if (t == null || t.Leader != Playing) { Refuse("only a team's leader dismisses it"); return; }
                    told = new List<Character>(t.Members);
                    foreach (Character m in told) m.Team = null;
                    t.Members.Clear();
                    t.Applicants.Clear();
                    t.Leader = null;
                }
                Log("#" + Id + " " + Playing.Name + " dismisses the team");
                SendTeamTo(told);
            }

            public void OnTeamKick(uint index)
            {
                if (Playing == null) return;
                Character other = PlayerByIndex(index);
                List<Character> told;
                lock (sTeamLock)
                {
                    Team t = Playing.Team;
                    if (t == null || t.Leader != Playing) { Refuse("only a team's leader kicks"); return; }
                    if (other == null || other == Playing || !t.Members.Contains(other)) { Refuse("no other member " + index); return; }
                    RemoveMember(other);
                    told = new List<Character>(t.Members) { other };
                }
                Log("#" + Id + " " + Playing.Name + " kicks " + other.Name);
                SendTeamTo(told);
            }

            public void OnTeamSetLeader(uint index)
            {
                if (Playing == null) return;
                Character other = PlayerByIndex(index);
                Team t;
                lock (sTeamLock)
                {
                    t = Playing.Team;
                    if (t == null || t.Leader != Playing) { Refuse("only a team's leader hands over"); return; }
                    if (other == null || !t.Members.Contains(other)) { Refuse("no member " + index); return; }
                    t.Leader = other;
                }
                Log("#" + Id + " " + Playing.Name + " makes " + other.Name + " leader");
                SendTeamTo(t.Members);
            }
        }
    }
}
