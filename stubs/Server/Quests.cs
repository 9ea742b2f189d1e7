// Stand-in for the game server's quest service (part of the stand-in server): the quest rows (data/src/quests.json),
// each character's quests (accepted with their progress, handed in), sent as the player database branches MISSIONS
// (accepted) and UNACCEPTED_MISSIONS (open to accept) that QuestManager's observers read, their texts as dynamic strings
// (STRING_MANAGER:STRING_RESP + PHRASE_SEND, id = the text's id), and the MISSION messages: ACCEPT, ABANDON (branch
// quests only), COMMIT (a finished quest: its exp and items, refused when the bag has no room) and TALK_TO (a talk
// goal at its NPC). A kill goal counts the
// kills that the combat service reports through Session.QuestKill(monster sheet id). MISSION:START_CHOOSE at an NPC (the
// one the client selected: ACTION_TARGET_SLOT) fills CHOOSE_MISSIONS and TARGET:CONTEXT_MENU (welcome, programmes, travel
// destinations TELEPORT_TEXT{i}); a goal reached sends the goal-done banner (QUEST_GOAL_DONE); a quest's story is told on
// accepting it (AIS_EGS_CLIENT TASKDIALOG) and BOTCHAT:STORY_END records it and sends its closing subtitle (STORY_END_<key>); a quest's shout (an NPC's words, AIS_EGS_CLIENT
// BOSS_SAY_ALL_MAP) goes to every player on the map when it is accepted.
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
        /// <summary>The NPC alias talked to last (MISSION:START_CHOOSE) and the quests offered there by CHOOSE_MISSIONS slot.</summary>
        public uint TalkingNpc;
        public uint[] ChooseSlots = new uint[4];
        /// <summary>Stories told and watched to their end (BOTCHAT:STORY_END).</summary>
        public List<string> StoriesSeen = new List<string>();
        public string StoryTold = "";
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
            /// <summary>Per talk, its steps: the NPC's line, the answer, the next line... (one line: a talk of one step).</summary>
            public List<List<uint>> Talks = new List<List<uint>>();
            public string Story = "";
            /// <summary>A shout said on the quest's map when it is accepted: the NPC sheet path and the static string key.</summary>
            public string[] Shout;
        }

        internal class QuestNpc
        {
            public uint Alias, Welcome, Programmes;
            /// <summary>The travel destinations by menu index: the item row paths whose descriptions name them.</summary>
            public List<string> Tp = new List<string>();
        }

        internal static readonly List<QuestRow> QuestRows = new List<QuestRow>();
        internal static readonly List<QuestNpc> QuestNpcs = new List<QuestNpc>();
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
            QuestNpcs.Clear();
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
                        foreach (JsonElement t in e.GetProperty("talks").EnumerateArray())
                        {
                            List<uint> steps = new List<uint>();
                            if (t[0].ValueKind == JsonValueKind.Array) foreach (JsonElement step in t.EnumerateArray()) steps.Add(Text(step));
                            else steps.Add(Text(t));
                            q.Talks.Add(steps);
                        }
                        JsonElement story;
                        if (e.TryGetProperty("story", out story)) q.Story = story.GetString();
                        JsonElement shout;
                        if (e.TryGetProperty("shout", out shout)) q.Shout = new string[] { shout[0].GetString(), shout[1].GetString() };
                        QuestRows.Add(q);
                    }
                    foreach (JsonElement e in doc.RootElement.GetProperty("npcs").EnumerateArray())
                    {
                        QuestNpc npc = new QuestNpc
                        {
                            Alias = e.GetProperty("alias").GetUInt32(),
                            Welcome = Text(e.GetProperty("welcome")),
                            Programmes = e.GetProperty("programmes").GetUInt32(),
                        };
                        JsonElement tp;
                        if (e.TryGetProperty("tp", out tp)) foreach (JsonElement t in tp.EnumerateArray()) npc.Tp.Add(t.GetString());
                        QuestNpcs.Add(npc);
                    }
                }
            }
            Messages.SetDelegate("MISSION:ACCEPT", (ref BitMemStream m) => sCurrent.OnMissionAccept(ref m));
            Messages.SetDelegate("MISSION:ABANDON", (ref BitMemStream m) => sCurrent.OnMissionAbandon(ref m));
            Messages.SetDelegate("MISSION:COMMIT", (ref BitMemStream m) => sCurrent.OnMissionCommit(ref m));
            Messages.SetDelegate("MISSION:TALK_TO", (ref BitMemStream m) => sCurrent.OnMissionTalkTo(ref m));
            Messages.SetDelegate("MISSION:START_CHOOSE", (ref BitMemStream m) => sCurrent.OnStartChoose());
            Messages.SetDelegate("BOTCHAT:STORY_END", (ref BitMemStream m) => sCurrent.OnStoryEnd());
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
                int sx = 0, sy = 0, sz;
                if (q != null) ToServer(q.X, 0f, q.Y, (ushort)q.Map, out sx, out sy, out sz);
                put("PX", sx);
                put("PY", sy);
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
                    List<uint> steps = q != null && i < q.Talks.Count ? q.Talks[i] : new List<uint>();
                    put("TALK" + i + ":HAS_DIALOG", steps.Count > 0 ? 1 : 0);
                    put("TALK" + i + ":TALK_NPC_ALIAS", q == null ? 0 : (i == 0 ? q.Giver : q.Receiver));
                    // Dialog j: the NPC's line (step 2j) and its answer (step 2j + 1), which leads to dialog j + 1.
                    for (int j = 0; j < 3; j++)
                    {
                        uint answer = 2 * j + 1 < steps.Count ? steps[2 * j + 1] : 0;
                        put("TALK" + i + ":DIALOG" + j + ":NPC_TALK_TEXT", 2 * j < steps.Count ? steps[2 * j] : 0);
                        put("TALK" + i + ":DIALOG" + j + ":ANSWERS0:ANSWER_TEXT", answer);
                        put("TALK" + i + ":DIALOG" + j + ":ANSWERS0:NEXT_INDEX", answer != 0 ? j + 1 : 0);
                    }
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
                if (q.Story.Length > 0 && !Playing.StoriesSeen.Contains(q.Story)) TellStory(q.Story);
                if (q.Shout != null) ShoutOnMap(q.Shout[0], q.Shout[1]);
            }

            /// <summary>An NPC's shout to every player on the character's map (AIS_EGS_CLIENT, flag BOSS_SAY_ALL_MAP, two
            /// parameters: the NPC sheet path and the static string key of its words).</summary>
            void ShoutOnMap(string npcSheet, string key)
            {
                ushort map = Playing.MapId;
                List<Session> on = new List<Session>();
                lock (sLock) foreach (Session s in sSessions) if (s.Playing != null && s.Playing.MapId == map) on.Add(s);
                foreach (Session s in on)
                {
                    uint flag = (uint)T3MsgHandle.MsgFlag.BOSS_SAY_ALL_MAP, count = 2;
                    string sheet = npcSheet, words = key;
                    BitMemStream say = Body("AIS_EGS_CLIENT");
                    say.Serial(ref flag);
                    say.Serial(ref count);
                    say.Serial(ref sheet);
                    say.Serial(ref words);
                    s.Send(say);
                }
                Log("#" + Id + " shout " + npcSheet + " " + key + " to " + on.Count + " player(s) on map " + map);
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
                // The reward items go into the bag first (each quest gives one item row): no room refuses the hand-in
                // (ITEM_BAG_FULL).
                foreach (uint[] item in q.Items)
                {
                    if (GiveItem(item[0], (int)item[1])) continue;
                    Log("#" + Id + " MISSION:COMMIT " + q.Id + ": refused (no room for " + item[1] + " x " + item[0] + ")");
                    return;
                }
                Playing.QuestSlots[slot] = 0;
                Playing.QuestProgress.Remove(q.Id);
                Playing.QuestsDone.Add(q.Id);
                Log("#" + Id + " MISSION:COMMIT " + q.Id + ": +" + q.Exp + " exp, " + q.Items.Count + " reward item row(s)");
                // The slot keeps the quest's ID with its other leaves 0 (an empty quest): the client's slot observer
                // reports only a slot with an ID, and its tracker and log drop the quest that ID names.
                SendQuests(new KeyValuePair<string, long>("MISSIONS:" + slot + ":ID", q.Id));
                GainExp(q.Exp);
            }

            /// <summary>The entity the client selected last (ACTION_TARGET_SLOT: 8 bits slot, 2 bits target type).</summary>
            internal WorldEntity Selected;

            partial void OnTargetSlot(uint bits)
            {
                Selected = EntityInSlot((byte)(bits >> 2));
            }

            /// <summary>The NPC the character talks to: the selected one, else the nearest within reach on its map, or null.</summary>
            WorldEntity NpcAtHand()
            {
                if (Selected != null && Selected.Kind == WorldEntityKind.Npc && Selected.MapId == Playing.MapId && Selected.Alias != 0) return Selected;
                WorldEntity best = null;
                float bestDistance = ReachDistance;
                foreach (WorldEntity e in EntitiesOn(Playing.MapId))
                {
                    if (e.Kind != WorldEntityKind.Npc || e.Alias == 0) continue;
                    float d;
                    if (EntityNear(Playing, e.Id, out d) != null && d <= bestDistance) { best = e; bestDistance = d; }
                }
                return best;
            }

            /// <summary>MISSION:START_CHOOSE: the character talks to the NPC it stands at. A talk goal naming this NPC is
            /// reached; CHOOSE_MISSIONS gets the quests of this NPC (to hand in, going on, to accept) and TARGET:CONTEXT_MENU
            /// its welcome and programmes (cleared first, so that the client's observers see a change each time).</summary>
            internal void OnStartChoose()
            {
                if (Playing == null) return;
                WorldEntity npc = NpcAtHand();
                if (npc == null)
                {
                    Log("#" + Id + " MISSION:START_CHOOSE: no NPC at hand");
                    return;
                }
                Character c = Playing;
                c.TalkingNpc = npc.Alias;
                foreach (uint id in c.QuestSlots)
                {
                    QuestRow q = id == 0 ? null : FindQuest(id);
                    if (q != null && !q.Kill && q.GoalNpc == npc.Alias && !QuestFinished(q))
                    {
                        c.QuestProgress[id] = q.Count;
                        GoalDone(q);
                    }
                }
                List<KeyValuePair<uint, int>> offer = new List<KeyValuePair<uint, int>>();
                foreach (uint id in c.QuestSlots)
                {
                    QuestRow q = id == 0 ? null : FindQuest(id);
                    if (q != null && q.Receiver == npc.Alias && QuestFinished(q)) offer.Add(new KeyValuePair<uint, int>(id, (int)QuestState.QuestStatus_Complete));
                }
                foreach (uint id in c.QuestSlots)
                {
                    QuestRow q = id == 0 ? null : FindQuest(id);
                    if (q != null && (q.Giver == npc.Alias || q.Receiver == npc.Alias) && !QuestFinished(q)) offer.Add(new KeyValuePair<uint, int>(id, (int)QuestState.QuestStatus_Incomplete));
                }
                foreach (QuestRow q in QuestsOpen())
                    if (q.Giver == npc.Alias) offer.Add(new KeyValuePair<uint, int>(q.Id, (int)QuestState.QuestStatus_Available));
                QuestNpc row = QuestNpcs.Find(n => n.Alias == npc.Alias);

                List<KeyValuePair<string, long>> clear = new List<KeyValuePair<string, long>>
                {
                    new KeyValuePair<string, long>("TARGET:CONTEXT_MENU:WELCOME_PHRASE", 0),
                    new KeyValuePair<string, long>("TARGET:CONTEXT_MENU:PROGRAMMES", 0),
                };
                List<KeyValuePair<string, long>> fill = new List<KeyValuePair<string, long>>();
                QuestValues(fill);
                for (int slot = 0; slot < c.ChooseSlots.Length; slot++)
                {
                    c.ChooseSlots[slot] = slot < offer.Count ? offer[slot].Key : 0;
                    QuestRow q = slot < offer.Count ? FindQuest(offer[slot].Key) : null;
                    bool finished = q != null && offer[slot].Value == (int)QuestState.QuestStatus_Complete;
                    QuestLeaves(fill, "CHOOSE_MISSIONS", slot, q, q == null ? 0 : offer[slot].Value, finished);
                }
                fill.Add(new KeyValuePair<string, long>("TARGET:CONTEXT_MENU:WELCOME_PHRASE", row == null ? 0 : row.Welcome));
                fill.Add(new KeyValuePair<string, long>("TARGET:CONTEXT_MENU:PROGRAMMES", row == null ? 0 : row.Programmes));
                for (int i = 0; i < 8; i++)
                    fill.Add(new KeyValuePair<string, long>("TARGET:CONTEXT_MENU:TELEPORT_TEXT" + i + ":GOAL_TEXT", row != null && i < row.Tp.Count ? ShopSheetId(row.Tp[i]) : 0));
                Log("#" + Id + " MISSION:START_CHOOSE at " + npc.Name + " (" + npc.Alias + "): " + offer.Count + " quest(s), programmes " + (row == null ? 0 : row.Programmes));
                BitMemStream first = Body("DB_UPD_PLR");
                Database.WriteDelta(first, ServerTick, clear);
                BitMemStream second = Body("DB_UPD_PLR");
                Database.WriteDelta(second, ServerTick, fill);
                Send(first, second);
            }

            /// <summary>MISSION:TALK_TO slot: the talk of the quest in that CHOOSE_MISSIONS slot was read through; a talk
            /// goal at the NPC talked to is reached.</summary>
            internal void OnMissionTalkTo(ref BitMemStream m)
            {
                byte talkSlot = 0;
                m.Serial(ref talkSlot);
                QuestRow q = Playing == null || talkSlot >= Playing.ChooseSlots.Length ? null : FindQuest(Playing.ChooseSlots[talkSlot]);
                if (q == null || q.Kill || Array.IndexOf(Playing.QuestSlots, q.Id) < 0 || q.GoalNpc != Playing.TalkingNpc)
                {
                    Log("#" + Id + " MISSION:TALK_TO " + talkSlot + ": no talk goal there");
                    return;
                }
                Playing.QuestProgress[q.Id] = q.Count;
                Log("#" + Id + " MISSION:TALK_TO " + talkSlot + ": " + q.Id + " done");
                GoalDone(q);
                SendQuests();
            }

            /// <summary>A quest's goal is reached: the goal-done banner (message key QUEST_GOAL_DONE, a QUESTMSG text).</summary>
            void GoalDone(QuestRow q)
            {
                Log("#" + Id + " quest " + q.Id + ": goal done");
                SendMessageKey("QUEST_GOAL_DONE");
            }

            /// <summary>Tells the story of a quest (AIS_EGS_CLIENT, flag TASKDIALOG, one parameter: the story key).</summary>
            void TellStory(string key)
            {
                uint flag = (uint)T3MsgHandle.MsgFlag.TASKDIALOG, count = 1;
                BitMemStream story = Body("AIS_EGS_CLIENT");
                story.Serial(ref flag);
                story.Serial(ref count);
                story.Serial(ref key);
                Playing.StoryTold = key;
                Send(story);
            }

            internal void OnStoryEnd()
            {
                if (Playing == null) return;
                string key = Playing.StoryTold;
                if (key.Length > 0 && !Playing.StoriesSeen.Contains(key)) Playing.StoriesSeen.Add(key);
                Playing.StoryTold = "";
                // The story's closing subtitle (message key STORY_END_<key>, a MIDSTORY text).
                if (key.Length > 0) SendMessageKey("STORY_END_" + key);
                Log("#" + Id + " BOTCHAT:STORY_END" + (key.Length > 0 ? " (story " + key + ")" : " (no story told)"));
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
                    if (QuestFinished(q)) GoalDone(q);
                }
                if (changed) SendQuests();
            }
        }
    }
}
