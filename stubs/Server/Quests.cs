// Stand-in for the game server's quest service (part of the stand-in server): the quest rows (data/src/quests.json),
// each character's quests (accepted with their progress, handed in), sent as the player database branches MISSIONS
// (accepted) and UNACCEPTED_MISSIONS (open to accept) that QuestManager's observers read, their texts as dynamic strings
// (STRING_MANAGER:STRING_RESP + PHRASE_SEND, id = the text's id), and the MISSION messages: ACCEPT, ABANDON (branch
// quests only), COMMIT (a finished quest: its exp reward) and TALK_TO (a talk goal at its NPC). A kill goal counts the
// kills that the combat service reports through Session.QuestKill(monster sheet id).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Common;
using ZenraLix;

namespace GameServer
{
    public partial class Character
    {
        /// <summary>Accepted quests by slot of MISSIONS (0: free).</summary>
        public uint[] QuestSlots = new uint[8];
        /// <summary>Goal progress of the accepted quests (kills or talks done).</summary>
        public Dictionary<uint, int> QuestProgress = new Dictionary<uint, int>();
        /// <summary>Quests handed in.</summary>
        public HashSet<uint> QuestsDone = new HashSet<uint>();
        public bool QuestsStarted;
    }

    public static partial class GameService
    {
        internal class QuestRow
        {
            public uint Id, Category, Level, After, Giver, Receiver, Map, GoalNpc, Monster, Exp;
            public int X, Y, Count;
            public bool Start, Kill;
            public uint Title, Detail, GoalText, Accept;
            public List<uint[]> Items = new List<uint[]>();
            public List<uint> Talks = new List<uint>();
        }

        internal static readonly List<QuestRow> QuestRows = new List<QuestRow>();
        /// <summary>Every quest text by its id (dynamic strings).</summary>
        internal static readonly Dictionary<uint, string> QuestTexts = new Dictionary<uint, string>();

        internal static QuestRow FindQuest(uint id)
        {
            return QuestRows.Find(q => q.Id == id);
        }

        static uint Text(JsonElement pair)
        {
            uint id = pair[0].GetUInt32();
            QuestTexts[id] = pair[1].GetString();
            return id;
        }

        static partial void RegisterQuests(string dataRoot)
        {
            QuestRows.Clear();
            QuestTexts.Clear();
            string path = Path.Combine(dataRoot, "src", "quests.json");
            if (File.Exists(path))
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
                {
                    foreach (JsonElement e in doc.RootElement.GetProperty("quests").EnumerateArray())
                    {
                        JsonElement goal = e.GetProperty("goal");
                        QuestRow q = new QuestRow
                        {
                            Id = e.GetProperty("id").GetUInt32(),
                            Category = e.GetProperty("category").GetUInt32(),
                            Level = e.GetProperty("level").GetUInt32(),
                            Start = e.GetProperty("start").GetBoolean(),
                            After = e.GetProperty("after").GetUInt32(),
                            Giver = e.GetProperty("giver").GetUInt32(),
                            Receiver = e.GetProperty("receiver").GetUInt32(),
                            Map = e.GetProperty("map").GetUInt32(),
                            X = e.GetProperty("x").GetInt32(),
                            Y = e.GetProperty("y").GetInt32(),
                            Title = Text(e.GetProperty("title")),
                            Detail = Text(e.GetProperty("detail")),
                            Accept = Text(e.GetProperty("accept")),
                            Kill = goal.GetProperty("kind").GetString() == "kill",
                            Count = goal.GetProperty("count").GetInt32(),
                            GoalText = Text(goal.GetProperty("text")),
                            Exp = e.GetProperty("reward").GetProperty("exp").GetUInt32(),
                        };
                        if (q.Kill) q.Monster = goal.GetProperty("monster").GetUInt32();
                        else q.GoalNpc = goal.GetProperty("npc").GetUInt32();
                        foreach (JsonElement it in e.GetProperty("reward").GetProperty("items").EnumerateArray())
                            q.Items.Add(new uint[] { it[0].GetUInt32(), it[1].GetUInt32() });
                        foreach (JsonElement t in e.GetProperty("talks").EnumerateArray()) q.Talks.Add(Text(t));
                        QuestRows.Add(q);
                    }
                }
            }
            Messages.SetDelegate("MISSION:ACCEPT", (ref BitMemStream m) => sCurrent.OnMissionAccept(ref m));
            Messages.SetDelegate("MISSION:ABANDON", (ref BitMemStream m) => sCurrent.OnMissionAbandon(ref m));
            Messages.SetDelegate("MISSION:COMMIT", (ref BitMemStream m) => sCurrent.OnMissionCommit(ref m));
            Messages.SetDelegate("MISSION:TALK_TO", (ref BitMemStream m) => sCurrent.OnMissionTalkTo(ref m));
        }

        internal partial class Session
        {
            /// <summary>The quest rows open to the character: level reached, the quest before handed in, neither accepted
            /// nor done.</summary>
            internal List<QuestRow> QuestsOpen()
            {
                Character c = Playing;
                List<QuestRow> open = new List<QuestRow>();
                foreach (QuestRow q in QuestRows)
                {
                    if (c.QuestsDone.Contains(q.Id) || Array.IndexOf(c.QuestSlots, q.Id) >= 0) continue;
                    if (q.Level > c.Level || (q.After != 0 && !c.QuestsDone.Contains(q.After))) continue;
                    open.Add(q);
                }
                return open;
            }

            internal bool QuestFinished(QuestRow q)
            {
                int done;
                Playing.QuestProgress.TryGetValue(q.Id, out done);
                return done >= q.Count;
            }

            /// <summary>The leaves of one quest slot of a list (all zero for an empty slot).</summary>
            static void QuestLeaves(List<KeyValuePair<string, long>> values, string list, int slot, QuestRow q, int state, bool finished)
            {
                string p = list + ":" + slot + ":";
                Action<string, long> put = (leaf, v) => values.Add(new KeyValuePair<string, long>(p + leaf, v));
                put("ID", q == null ? 0 : q.Id);
                put("TYPE", q == null ? 0 : (q.Kill ? 1 : 0));
                put("MissionCategory", q == null ? 0 : q.Category);
                put("MissionActionType", q == null ? 0 : (long)(q.Kill ? EMissionActionType.Attack : EMissionActionType.Talk));
                put("RECEIVER", q == null ? 0 : q.Receiver);
                put("MAPID", q == null ? 0 : q.Map);
                put("PX", q == null ? 0 : q.X);
                put("PY", q == null ? 0 : q.Y);
                put("TITLE", q == null ? 0 : q.Title);
                put("DETAIL_TEXT", q == null ? 0 : q.Detail);
                put("PREREQ_STATE", q == null ? 0 : state);
                put("FINISHED", finished ? 1 : 0);
                // Accepted: the goal with its link; open: the way to the giver.
                put("GOALS:0:TEXT", q == null ? 0 : (state == (int)EMissionState.avaliable ? q.Accept : q.GoalText));
                put("GOALS:0:NPC_ALIAS", q == null ? 0 : (q.Kill ? 0 : q.GoalNpc));
                for (int i = 0; i < 6; i++)
                {
                    uint[] item = q != null && i < q.Items.Count ? q.Items[i] : null;
                    put("REWARDITEM" + i + ":SHEET", item == null ? 0 : item[0]);
                    put("REWARDITEM" + i + ":QUANTITY", item == null ? 0 : item[1]);
                }
                for (int i = 0; i < 3; i++)
                {
                    uint text = q != null && i < q.Talks.Count ? q.Talks[i] : 0;
                    put("TALK" + i + ":HAS_DIALOG", text != 0 ? 1 : 0);
                    put("TALK" + i + ":TALK_NPC_ALIAS", q == null ? 0 : (i == 0 ? q.Giver : q.Receiver));
                    put("TALK" + i + ":DIALOG0:NPC_TALK_TEXT", text);
                }
            }

            /// <summary>The quest lists as they stand: MISSIONS (accepted) and UNACCEPTED_MISSIONS (open).</summary>
            internal void QuestValues(List<KeyValuePair<string, long>> values)
            {
                Character c = Playing;
                for (int slot = 0; slot < c.QuestSlots.Length; slot++)
                {
                    QuestRow q = c.QuestSlots[slot] == 0 ? null : FindQuest(c.QuestSlots[slot]);
                    bool finished = q != null && QuestFinished(q);
                    QuestLeaves(values, "MISSIONS", slot, q, (int)(finished ? EMissionState.completable : EMissionState.accepted), finished);
                }
                List<QuestRow> open = QuestsOpen();
                for (int slot = 0; slot < 8; slot++)
                    QuestLeaves(values, "UNACCEPTED_MISSIONS", slot, slot < open.Count ? open[slot] : null, (int)EMissionState.avaliable, false);
            }

            partial void EnterQuests(List<KeyValuePair<string, long>> values)
            {
                Character c = Playing;
                if (!c.QuestsStarted)
                {
                    c.QuestsStarted = true;
                    int slot = 0;
                    foreach (QuestRow q in QuestRows) if (q.Start && slot < c.QuestSlots.Length) c.QuestSlots[slot++] = q.Id;
                }
                QuestValues(values);
                values.Add(new KeyValuePair<string, long>("USER:EXP_VALUE", c.Exp));
            }

            partial void EnteredQuests()
            {
                // Every quest text, so that the titles, goals and talks read.
                List<BitMemStream> bodies = new List<BitMemStream>();
                foreach (KeyValuePair<uint, string> t in QuestTexts)
                {
                    uint id = t.Key;
                    string text = t.Value;
                    BitMemStream resp = Body("STRING_MANAGER:STRING_RESP");
                    resp.Serial(ref id);
                    resp.Serial(ref text);
                    BitMemStream phrase = Body("STRING_MANAGER:PHRASE_SEND");
                    phrase.Serial(ref id);
                    phrase.Serial(ref id);
                    bodies.Add(resp);
                    bodies.Add(phrase);
                }
                if (bodies.Count > 0) Send(bodies.ToArray());
            }

            /// <summary>Sends the quest lists again (DB_UPD_PLR) after a change, with the extra leaves given.</summary>
            internal void SendQuests(params KeyValuePair<string, long>[] extra)
            {
                List<KeyValuePair<string, long>> values = new List<KeyValuePair<string, long>>();
                QuestValues(values);
                values.AddRange(extra);
                BitMemStream db = Body("DB_UPD_PLR");
                Database.WriteDelta(db, ServerTick, values);
                Send(db);
            }

            QuestRow ReadQuest(ref BitMemStream m, string what)
            {
                uint id = 0;
                m.Serial(ref id);
                QuestRow q = Playing == null ? null : FindQuest(id);
                if (q == null) Log("#" + Id + " " + what + " " + id + ": no such quest");
                return q;
            }

            internal void OnMissionAccept(ref BitMemStream m)
            {
                QuestRow q = ReadQuest(ref m, "MISSION:ACCEPT");
                if (q == null) return;
                int free = Array.IndexOf(Playing.QuestSlots, 0u);
                if (!QuestsOpen().Contains(q) || free < 0)
                {
                    Log("#" + Id + " MISSION:ACCEPT " + q.Id + ": refused (" + (free < 0 ? "no free slot" : "not open") + ")");
                    return;
                }
                Playing.QuestSlots[free] = q.Id;
                Playing.QuestProgress[q.Id] = 0;
                Log("#" + Id + " MISSION:ACCEPT " + q.Id + " -> slot " + free);
                SendQuests();
            }

            internal void OnMissionAbandon(ref BitMemStream m)
            {
                QuestRow q = ReadQuest(ref m, "MISSION:ABANDON");
                if (q == null) return;
                int slot = Array.IndexOf(Playing.QuestSlots, q.Id);
                if (slot < 0 || q.Category != (uint)EMissionCategory.MISSION_TYPE_ZHIXIAN)
                {
                    Log("#" + Id + " MISSION:ABANDON " + q.Id + ": refused (" + (slot < 0 ? "not accepted" : "not a branch quest") + ")");
                    return;
                }
                Playing.QuestSlots[slot] = 0;
                Playing.QuestProgress.Remove(q.Id);
                Log("#" + Id + " MISSION:ABANDON " + q.Id);
                SendQuests();
            }

            internal void OnMissionCommit(ref BitMemStream m)
            {
                QuestRow q = ReadQuest(ref m, "MISSION:COMMIT");
                if (q == null) return;
                int slot = Array.IndexOf(Playing.QuestSlots, q.Id);
                if (slot < 0 || !QuestFinished(q))
                {
                    Log("#" + Id + " MISSION:COMMIT " + q.Id + ": refused (" + (slot < 0 ? "not accepted" : "not finished") + ")");
                    return;
                }
                Playing.QuestSlots[slot] = 0;
                Playing.QuestProgress.Remove(q.Id);
                Playing.QuestsDone.Add(q.Id);
                Playing.Exp += (uint)q.Exp;
                Log("#" + Id + " MISSION:COMMIT " + q.Id + ": +" + q.Exp + " exp");
                SendQuests(new KeyValuePair<string, long>("USER:EXP_VALUE", Playing.Exp));
            }

            internal void OnMissionTalkTo(ref BitMemStream m)
            {
                byte talkSlot = 0;
                m.Serial(ref talkSlot);
                Log("#" + Id + " MISSION:TALK_TO " + talkSlot + " (no NPC talk open)");
            }

            /// <summary>Counts a kill for the accepted quests whose kill goal names this monster sheet (the combat service
            /// calls it when a monster the player fought dies).</summary>
            internal void QuestKill(uint monsterSheet)
            {
                if (Playing == null) return;
                bool changed = false;
                foreach (uint id in Playing.QuestSlots)
                {
                    QuestRow q = id == 0 ? null : FindQuest(id);
                    if (q == null || !q.Kill || q.Monster != monsterSheet || QuestFinished(q)) continue;
                    Playing.QuestProgress[id] = Playing.QuestProgress.TryGetValue(id, out int n) ? n + 1 : 1;
                    changed = true;
                }
                if (changed) SendQuests();
            }
        }
    }
}
