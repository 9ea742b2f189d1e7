// Stand-in for the game server's combat and skill services (part of the stand-in server): the player's phrase book
// (PHRASES branch) and skill bar (SHORTCUT branch), HP/MP (the entity's bars properties), ZhenQi; learning a skill's next
// level (PHRASE:LEARN: level, ZhenQi and money from the brick sheet), shortcut changes (SHORTCUT:OPT), running a phrase
// (PHRASE:EXECUTE: cooldown from the brick sheet, damage from the skill's level and the caster's level, COMBAT:FLYING_HP_DELTA),
// the medicine bar (shortcut slots 6-8 with the bag's count of their medicine; BOTCHAT:BUYUSE),
// death (mode DEATH, DEATH:T3_RESPAWN_INFO) and respawn (DEATH:T3_RESPAWN 0 point, 1 pay, 2 give up).
// The skill rules are read from the same sheet sources as the client's sheets (data/src/sheets: class "sbrick" and
// "sphrase").
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using FenteDex;
using ZenraLix;

namespace GameServer
{
    public partial class Character
    {
        /// <summary>Phrase book: slot -> phrase sheet id (0: none).</summary>
        public uint[] Phrases { get; set; }
        /// <summary>Skill bar: shortcut slot -> sheet id (0: empty) and its parameter (phrase slot, or item).</summary>
        public uint[] ShortcutSheets { get; set; }
        public int[] ShortcutParams { get; set; }
        public int Hp { get; set; } = -1;
        public int Mp { get; set; } = -1;
        public uint ZhenQi { get; set; } = GameService.StartZhenQi;
        public uint Exp { get; set; }
        [System.Text.Json.Serialization.JsonIgnore] public bool Dead;
        [System.Text.Json.Serialization.JsonIgnore] public bool InCombat;
        /// <summary>Paid respawns since the last death-free respawn.</summary>
        public int PaidRespawns { get; set; }

        public int MaxHp { get { return 200 + 40 * ((int)Level - 1); } }
        public int MaxMp { get { return 100 + 20 * ((int)Level - 1); } }
    }

    public static partial class GameService
    {
        public const int PhraseSlots = 16, ShortcutSlots = 16;
        public const uint StartZhenQi = 100;
        /// <summary>The phrase book of a new character: skill ids at level 1, slot by slot (slot 0: the XP skill of the bar's swipe
        /// up, the XP list's first; 3005 the XP skill of its swipe down and tap, the list's second).</summary>
        static readonly int[] StartSkills = { 3004, 3001, 3002, 3003, 3005 };
        /// <summary>The skill bar of a new character: shortcut slot -> phrase slot (slot 0 is the XP button, 1 the basic attack).</summary>
        static readonly int[] StartBar = { 0, 1, 2 };
        /// <summary>The medicine bar (PMC_Medicinal, shown while a dungeon runs): shortcut slots 6 (HP), 7 (MP) and 8 (HP and
        /// MP) hold these medicine rows, their SLOT_PARAM is their slot and their NUMBER the medicine's count in the bag.</summary>
        static readonly string[] MedicineBar = { "small_heal_potion", "small_mana_potion", "spring_water" };
        public const int MedicineSlot = 6;
        /// <summary>Respawn rules (DEATH:T3_RESPAWN_INFO): seconds of the death penalty, paid respawns allowed, money a paid respawn costs.</summary>
        public const int RespawnTotalTime = 3, RespawnPaidLimit = 3, RespawnMoneyCost = 10;
        /// <summary>How long a dead monster's body stays on the map.</summary>
        public const int CorpseMs = 3000;

        /// <summary>A phrase row joined with its root brick.</summary>
        public class SkillRow
        {
            public uint PhraseId;
            public string Brick;
            public int SkillId, Level, LevelLimit, Money, ZhenQi, CdMs, GroupMs, Range, TargetType;
            public string Type;
        }

        public static readonly Dictionary<uint, SkillRow> Skills = new Dictionary<uint, SkillRow>();

        static partial void RegisterCombat(string dataRoot)
        {
            LoadSkills(Path.Combine(dataRoot, "src", "sheets"));
            // A new world numbers its entities from 1 again: no monster keeps the values of an earlier world's entity.
            lock (sMonsters) sMonsters.Clear();
            Messages.SetDelegate("PHRASE:LEARN", (ref BitMemStream m) => Current.OnLearnSkill(ref m));
            Messages.SetDelegate("SHORTCUT:OPT", (ref BitMemStream m) => Current.OnShortcutOpt(ref m));
            Messages.SetDelegate("PHRASE:EXECUTE", (ref BitMemStream m) => Current.OnExecutePhrase(ref m));
            Messages.SetDelegate("DEATH:T3_RESPAWN", (ref BitMemStream m) => Current.OnRespawn(ref m));
            Messages.SetDelegate("BOTCHAT:BUYUSE", (ref BitMemStream m) => Current.OnBuyUse(ref m));
        }

        static void LoadSkills(string dir)
        {
            Skills.Clear();
            Dictionary<string, JsonElement> bricks = new Dictionary<string, JsonElement>();
            List<KeyValuePair<uint, string>> phrases = new List<KeyValuePair<uint, string>>();
            if (!Directory.Exists(dir)) return;
            foreach (string f in Directory.GetFiles(dir, "*.json"))
            {
                JsonElement root = JsonDocument.Parse(File.ReadAllText(f)).RootElement;
                string cls = root.GetProperty("class").GetString();
                if (cls != "sbrick" && cls != "sphrase") continue;
                foreach (JsonElement r in root.GetProperty("records").EnumerateArray())
                {
                    string path = r.GetProperty("path").GetString();
                    JsonElement fields = r.GetProperty("fields");
                    if (cls == "sbrick") bricks[path] = fields;
                    else phrases.Add(new KeyValuePair<uint, string>(r.GetProperty("id").GetUInt32(), Field(fields[0]).GetString()));
                }
            }
            foreach (KeyValuePair<uint, string> p in phrases)
            {
                JsonElement b;
                if (!bricks.TryGetValue(p.Value, out b)) continue;
                JsonElement config = Field(b[0]), basics = Field(b[1]), client = Field(b[2]);
                Skills[p.Key] = new SkillRow
                {
                    PhraseId = p.Key,
                    Brick = p.Value,
                    LevelLimit = Field(config[0]).GetInt32(),
                    Money = Field(config[2]).GetInt32(),
                    ZhenQi = Field(config[3]).GetInt32(),
                    SkillId = Field(basics[0]).GetInt32(),
                    Level = Field(basics[1]).GetInt32(),
                    TargetType = int.Parse(Field(basics[3]).GetString()),
                    CdMs = Field(basics[10]).GetInt32(),
                    GroupMs = Field(basics[11]).GetInt32(),
                    Range = Field(basics[12]).GetInt32(),
                    Type = Field(client[3]).GetString(),
                };
            }
        }

        /// <summary>The value of a one-key field object ({"type:Name": value}).</summary>
        static JsonElement Field(JsonElement f)
        {
            foreach (JsonProperty p in f.EnumerateObject()) return p.Value;
            throw new InvalidDataException("empty field");
        }

        /// <summary>A monster's fighting values: its level (1 unless the spawner set it with SetMonsterLevel), its HP bars
        /// as spawned (else 100 a level), the damage it strikes back with and the experience it gives.</summary>
        public class MonsterState
        {
            public int Hp, MaxHp, Level = 1;
            public int Damage { get { return 6 + 6 * Level; } }
            public int Exp { get { return 10 * Level; } }
        }

        static readonly Dictionary<uint, MonsterState> sMonsters = new Dictionary<uint, MonsterState>();

        public static MonsterState MonsterOf(WorldEntity e)
        {
            lock (sMonsters)
            {
                MonsterState m;
                if (sMonsters.TryGetValue(e.Id, out m)) return m;
                m = new MonsterState();
                sMonsters[e.Id] = m;
                SetMonsterLevel(e, 1);
                return m;
            }
        }

        /// <summary>Sets a monster's level and fills its HP (its BARS_HP property when spawned with one).</summary>
        public static void SetMonsterLevel(WorldEntity e, int level)
        {
            lock (sMonsters)
            {
                MonsterState m;
                if (!sMonsters.TryGetValue(e.Id, out m)) sMonsters[e.Id] = m = new MonsterState();
                m.Level = Math.Max(1, level);
                long v;
                UnionBars b = new UnionBars();
                if (e.Props.TryGetValue(PropertyTypes.PROPERTY_BARS_HP, out v)) b.BarsValue = v;
                m.MaxHp = b.ValueMax > 0 ? b.ValueMax : 100 * m.Level;
                m.Hp = b.ValueMax > 0 ? b.ValueCurrent : m.MaxHp;
            }
        }

        public static SkillRow SkillOf(int skillId, int level)
        {
            foreach (SkillRow r in Skills.Values) if (r.SkillId == skillId && r.Level == level) return r;
            return null;
        }

        internal partial class Session
        {
            /// <summary>Phrase slot -> the server time (ms) until which it cools down; the group time of all phrases.</summary>
            readonly Dictionary<int, long> mCooldownUntil = new Dictionary<int, long>();
            long mGroupUntil;

            static long NowMs { get { return sClock.ElapsedMilliseconds; } }

            void InitCombat(Character c)
            {
                if (c.Phrases == null || c.Phrases.Length != PhraseSlots)
                {
                    c.Phrases = new uint[PhraseSlots];
                    for (int i = 0; i < StartSkills.Length; i++)
                    {
                        SkillRow r = SkillOf(StartSkills[i], 1);
                        if (r != null) c.Phrases[i] = r.PhraseId;
                    }
                }
                if (c.ShortcutSheets == null || c.ShortcutSheets.Length != ShortcutSlots || c.ShortcutParams == null)
                {
                    c.ShortcutSheets = new uint[ShortcutSlots];
                    c.ShortcutParams = new int[ShortcutSlots];
                    for (int i = 0; i < StartBar.Length; i++)
                    {
                        c.ShortcutSheets[i] = c.Phrases[StartBar[i]];
                        c.ShortcutParams[i] = StartBar[i];
                    }
                    for (int i = 0; i < MedicineBar.Length; i++)
                    {
                        ItemRow row = ItemRowByName(MedicineBar[i]);
                        c.ShortcutSheets[MedicineSlot + i] = row != null ? row.Id : 0;
                        c.ShortcutParams[MedicineSlot + i] = MedicineSlot + i;
                    }
                }
                if (c.Hp < 0) c.Hp = c.MaxHp;
                if (c.Mp < 0) c.Mp = c.MaxMp;
            }

            partial void EnterCombat(List<KeyValuePair<string, long>> values)
            {
                Character c = Playing;
                InitCombat(c);
                values.Add(new KeyValuePair<string, long>("USER:ZHENQI", c.ZhenQi));
                values.Add(new KeyValuePair<string, long>("USER:EXP_VALUE", c.Exp));
                // The HP+MP cell's quick-buy price: its medicine bought and used at once (BOTCHAT:BUYUSE).
                ItemRow both = ItemRowByName(MedicineBar[2]);
                values.Add(new KeyValuePair<string, long>("USER:RECOVER_MEDICINE_PRICE", both != null ? both.PurchasePrice : 0));
                for (int i = 0; i < PhraseSlots; i++) values.Add(new KeyValuePair<string, long>("PHRASES:" + i + ":SHEET", c.Phrases[i]));
                for (int i = 0; i < ShortcutSlots; i++) AddShortcut(values, c, i);
                mMedicineSent.Clear();
            }

            static void AddShortcut(List<KeyValuePair<string, long>> values, Character c, int i)
            {
                values.Add(new KeyValuePair<string, long>("SHORTCUT:" + i + ":SHEET", c.ShortcutSheets[i]));
                values.Add(new KeyValuePair<string, long>("SHORTCUT:" + i + ":SLOT_PARAM", c.ShortcutParams[i]));
            }

            partial void EnteredCombat()
            {
                SendBars(Playing, false);
                SyncMedicine();
            }

            /// <summary>Shortcut slot -> the medicine count last written to its NUMBER leaf.</summary>
            readonly Dictionary<int, int> mMedicineSent = new Dictionary<int, int>();

            /// <summary>Writes the bag's count of each item shortcut's medicine where it changed (the items part calls it
            /// whenever the bag changed).</summary>
            internal void SyncMedicine()
            {
                Character c = Playing;
                if (c == null || c.ShortcutSheets == null) return;
                List<KeyValuePair<string, long>> values = new List<KeyValuePair<string, long>>();
                for (int i = 0; i < ShortcutSlots; i++)
                {
                    if (!ItemRows.ContainsKey(c.ShortcutSheets[i])) continue;
                    int count = GameService.CountItem(c, c.ShortcutSheets[i]), sent;
                    if (mMedicineSent.TryGetValue(i, out sent) && sent == count) continue;
                    mMedicineSent[i] = count;
                    values.Add(new KeyValuePair<string, long>("SHORTCUT:" + i + ":NUMBER", count));
                }
                if (values.Count > 0) SendDatabase(values);
            }

            /// <summary>A DB_UPD_PLR with values.</summary>
            internal void SendDatabase(List<KeyValuePair<string, long>> values)
            {
                BitMemStream db = Body("DB_UPD_PLR");
                Database.WriteDelta(db, ServerTick, values);
                Send(db);
            }

            /// <summary>The player entity's HP/MP bars and mode (slot 0), with messages before them.</summary>
            internal void SendBars(Character c, bool withMode, params BitMemStream[] bodies)
            {
                uint association = mAssociation == 1 ? 2u : 1u;
                Dictionary<byte, long> props = new Dictionary<byte, long>
                {
                    { PropertyTypes.PROPERTY_BARS_HP, Bars(c.Hp, c.MaxHp) },
                    { PropertyTypes.PROPERTY_BARS_MP, Bars(c.Mp, c.MaxMp) },
                };
                if (withMode) props[PropertyTypes.PROPERTY_MODE] = (long)(c.Dead ? MBEHAV.EMode.DEATH : MBEHAV.EMode.NORMAL);
                Send(bodies, outmsg => EntityProperties.Write(outmsg, 0, association, null, props));
            }

            internal static long Bars(int current, int max)
            {
                UnionBars b = new UnionBars();
                b.ValueCurrent = current;
                b.ValueMax = max;
                return b.BarsValue;
            }

            // ---- S1: learn or upgrade a skill ----

            public void OnLearnSkill(ref BitMemStream m)
            {
                ushort skillId = 0;
                m.Serial(ref skillId);
                Character c = Playing;
                if (c == null) return;
                InitCombat(c);
                int slot = -1;
                SkillRow current = null;
                for (int i = 0; i < PhraseSlots; i++)
                {
                    SkillRow r;
                    if (c.Phrases[i] != 0 && Skills.TryGetValue(c.Phrases[i], out r) && r.SkillId == skillId) { slot = i; current = r; break; }
                }
                SkillRow next = SkillOf(skillId, current == null ? 1 : current.Level + 1);
                string refused = null;
                if (next == null) refused = "no next level";
                else if (c.Level < next.LevelLimit) refused = "level " + c.Level + " < " + next.LevelLimit;
                else if (c.ZhenQi < next.ZhenQi) refused = "ZhenQi " + c.ZhenQi + " < " + next.ZhenQi;
                else if (next.Money > 0 && !PayForSkill(c, next.Money)) refused = "money < " + next.Money;
                if (refused == null && slot < 0)
                {
                    slot = Array.IndexOf(c.Phrases, 0u);
                    if (slot < 0) refused = "the phrase book is full";
                }
                if (refused != null)
                {
                    Log("#" + Id + " PHRASE:LEARN " + skillId + ": refused (" + refused + ")");
                    return;
                }
                c.ZhenQi -= (uint)next.ZhenQi;
                c.Phrases[slot] = next.PhraseId;
                List<KeyValuePair<string, long>> values = new List<KeyValuePair<string, long>>
                {
                    new KeyValuePair<string, long>("USER:ZHENQI", c.ZhenQi),
                    new KeyValuePair<string, long>("PHRASES:" + slot + ":SHEET", next.PhraseId),
                };
                // The bar shows the phrase sheet: a shortcut on this phrase follows its new level.
                for (int i = 0; i < ShortcutSlots; i++)
                {
                    if (c.ShortcutSheets[i] != 0 && c.ShortcutParams[i] == slot && Skills.ContainsKey(c.ShortcutSheets[i]))
                    {
                        c.ShortcutSheets[i] = next.PhraseId;
                        AddShortcut(values, c, i);
                    }
                }
                Accounts.Shared.Changed();
                Log("#" + Id + " PHRASE:LEARN " + skillId + " -> level " + next.Level + " in slot " + slot + " (ZhenQi left " + c.ZhenQi + ")");
                SendDatabase(values);
            }

            /// <summary>Takes in-game money (unbound silver, the items part's purse).</summary>
            bool PayForSkill(Character c, int money)
            {
                return TakeMoney(T3MoneyType.UNBOUND_MONEY, money);
            }

            // ---- K4: a potion ----

            partial void UsedMedicine(ItemRow row);

            /// <summary>BOTCHAT:BUYUSE sheet: a medicine the bag lacks, bought at its row's price in silver and used at once.</summary>
            public void OnBuyUse(ref BitMemStream m)
            {
                uint sheetId = 0;
                m.Serial(ref sheetId);
                ItemRow row;
                if (Playing == null || !ItemRows.TryGetValue(sheetId, out row) || row.Type != 22)
                {
                    Log("#" + Id + " BOTCHAT:BUYUSE " + sheetId + ": no medicine row");
                    return;
                }
                if (Playing.Dead || !TakeMoney(T3MoneyType.UNBOUND_MONEY, row.PurchasePrice))
                {
                    Log("#" + Id + " BOTCHAT:BUYUSE " + row.Name + ": refused (" + (Playing.Dead ? "dead" : "not enough money") + ")");
                    SendMessageKey("MONEY_NOT_ENOUGH");
                    return;
                }
                Log("#" + Id + " BOTCHAT:BUYUSE " + row.Name + " for " + row.PurchasePrice);
                UsedMedicine(row);
            }

            /// <summary>A medicine was used up (ITEM:USE_ITEM, the items part): it restores ten times its price in HP
            /// and in MP.</summary>
            partial void UsedMedicine(ItemRow row)
            {
                Character c = Playing;
                if (c == null || c.Dead) return;
                InitCombat(c);
                int amount = Math.Max(10, row.PurchasePrice * 10);
                c.Hp = Math.Min(c.MaxHp, c.Hp + amount);
                c.Mp = Math.Min(c.MaxMp, c.Mp + amount);
                Log("#" + Id + " " + row.Name + " restores " + amount + ": HP " + c.Hp + "/" + c.MaxHp);
                SendBars(c, false, FlyingDelta(0, 0, amount));
            }

            /// <summary>COMBAT:FLYING_HP_DELTA: the flying number of an HP change on an entity (0: the player's own) by a caster.</summary>
            BitMemStream FlyingDelta(uint to, uint caster, int change)
            {
                BitMemStream delta = Body("COMBAT:FLYING_HP_DELTA");
                short hp = (short)change;
                delta.Serial(ref to);
                delta.Serial(ref caster);
                delta.Serial(ref hp);
                return delta;
            }

            /// <summary>Whether an entity stands in the skill's range (metres, with a metre of slack for the client's step);
            /// out of it the strike is logged and refused.</summary>
            bool InReach(Character c, WorldEntity e, SkillRow skill)
            {
                double dx = (e.X - c.X) / 1000.0, dz = (e.Y - c.Y) / 1000.0;
                if (Math.Sqrt(dx * dx + dz * dz) <= skill.Range + 1.0) return true;
                Log("#" + Id + " " + e.Name + " " + e.Id + " is out of range of skill " + skill.SkillId);
                return false;
            }

            // ---- S2: arrange the skill bar ----

            public void OnShortcutOpt(ref BitMemStream m)
            {
                byte opt = 0, slot1 = 0, slot2 = 0;
                uint sheetId = 0;
                ushort param = 0;
                m.Serial(ref opt);
                m.Serial(ref slot1);
                m.Serial(ref slot2);
                m.Serial(ref sheetId);
                m.Serial(ref param);
                Character c = Playing;
                if (c == null) return;
                InitCombat(c);
                if (slot1 >= ShortcutSlots) { Log("#" + Id + " SHORTCUT:OPT slot " + slot1 + ": no such slot"); return; }
                List<KeyValuePair<string, long>> values = new List<KeyValuePair<string, long>>();
                if (opt == 1)
                {
                    if (param >= PhraseSlots || c.Phrases[param] != sheetId || sheetId == 0)
                    {
                        Log("#" + Id + " SHORTCUT:OPT put " + sheetId + " (phrase slot " + param + "): not in the phrase book");
                        return;
                    }
                    // A phrase sits in one slot of the bar only.
                    for (int i = 0; i < ShortcutSlots; i++)
                    {
                        if (i != slot1 && c.ShortcutSheets[i] == sheetId)
                        {
                            c.ShortcutSheets[i] = 0;
                            c.ShortcutParams[i] = 0;
                            AddShortcut(values, c, i);
                        }
                    }
                    c.ShortcutSheets[slot1] = sheetId;
                    c.ShortcutParams[slot1] = param;
                }
                else if (opt == 2)
                {
                    c.ShortcutSheets[slot1] = 0;
                    c.ShortcutParams[slot1] = 0;
                }
                else
                {
                    Log("#" + Id + " SHORTCUT:OPT " + opt + " (not answered)");
                    return;
                }
                AddShortcut(values, c, slot1);
                Accounts.Shared.Changed();
                Log("#" + Id + " SHORTCUT:OPT " + opt + " slot " + slot1 + " -> " + c.ShortcutSheets[slot1]);
                SendDatabase(values);
            }

            // ---- K2/K3: run a phrase ----

            public void OnExecutePhrase(ref BitMemStream m)
            {
                int memoryLine = 0, phraseIndex = 0, counter = 0;
                uint count = 0;
                bool cyclic = false;
                m.Serial(ref memoryLine);
                m.Serial(ref phraseIndex);
                m.Serial(ref counter);
                m.Serial(ref count);
                List<uint> targets = new List<uint>();
                for (uint i = 0; i < count && i < 64; i++)
                {
                    uint t = 0;
                    m.Serial(ref t);
                    targets.Add(t);
                }
                m.Serial(ref cyclic);
                Character c = Playing;
                if (c == null) return;
                InitCombat(c);
                SkillRow skill;
                if (c.Dead || phraseIndex < 0 || phraseIndex >= PhraseSlots || !Skills.TryGetValue(c.Phrases[phraseIndex], out skill))
                {
                    Log("#" + Id + " PHRASE:EXECUTE " + phraseIndex + ": refused (" + (c.Dead ? "dead" : "no such phrase") + ")");
                    return;
                }
                long now = NowMs, until;
                if ((mCooldownUntil.TryGetValue(phraseIndex, out until) && until > now) || mGroupUntil > now)
                {
                    Log("#" + Id + " PHRASE:EXECUTE " + phraseIndex + ": refused (cooling down)");
                    return;
                }
                mCooldownUntil[phraseIndex] = now + skill.CdMs;
                mGroupUntil = now + skill.GroupMs;
                int damage = Damage(c, skill);
                int hit = 0;
                foreach (uint target in targets) if (HitTarget(c, skill, target, damage)) hit++;
                Log("#" + Id + " PHRASE:EXECUTE " + phraseIndex + " (skill " + skill.SkillId + " level " + skill.Level + ") on " + targets.Count + " target(s), " + hit + " hit for " + damage);
            }

            /// <summary>Damage of a skill: its level and the caster's level.</summary>
            internal static int Damage(Character c, SkillRow skill)
            {
                int baseDamage = skill.Type == "XP" ? 60 : 12;
                return baseDamage + 6 * (skill.Level - 1) + 3 * ((int)c.Level - 1) + skill.Range;
            }

            /// <summary>Hits the monster of a dataset id (the world part's entities) in the skill's reach (InReach), not another
            /// run's monsters nor those of a run that is over: its HP bars and a flying number; at 0 HP it dies, the player
            /// gets its experience and its drop; else it strikes back. A player is struck as the PvP opponent (Guild.cs).</summary>
            bool HitTarget(Character c, SkillRow skill, uint datasetId, int damage)
            {
                WorldEntity e = FindEntity(datasetId);
                if (e != null && e.Kind == WorldEntityKind.Player) return StrikeFoe(c, skill, e, damage);
                if (e == null || e.Kind != WorldEntityKind.Monster || e.MapId != c.MapId || (e.Run != null && (e.Run != Dungeon || e.Run.Over))) return false;
                MonsterState m = MonsterOf(e);
                if (m.Hp <= 0 || !InReach(c, e, skill)) return false;
                c.InCombat = true;
                m.Hp = Math.Max(0, m.Hp - damage);
                Send(FlyingDelta(e.Id, 0, -damage));
                Dictionary<byte, long> props = new Dictionary<byte, long> { { PropertyTypes.PROPERTY_BARS_HP, Bars(m.Hp, m.MaxHp) } };
                if (m.Hp == 0) props[PropertyTypes.PROPERTY_MODE] = (long)MBEHAV.EMode.DEATH;
                UpdateEntity(e, props);
                if (m.Hp > 0)
                {
                    HurtPlayer(e.Id, m.Damage);
                    return true;
                }
                MonsterDies(c, e, m);
                return true;
            }

            /// <summary>A monster this character fought died (the dungeons part counts its dungeon's monsters).</summary>
            partial void MonsterKilled(WorldEntity e);

            void MonsterDies(Character c, WorldEntity e, MonsterState m)
            {
                c.InCombat = false;
                Log("#" + Id + " " + e.Name + " " + e.Id + " dies: " + m.Exp + " experience, drop " + e.ItemSheet + " x" + e.ItemCount);
                GainExp((uint)m.Exp);
                if (e.ItemSheet != 0) GiveItem(e.ItemSheet, (int)e.ItemCount);
                QuestKill(e.SheetId);
                MonsterKilled(e);
                Accounts.Shared.Changed();
                // The body lies there a while, dead to strikes, before it leaves the map with its values (the client plays
                // its death and keeps the slot meanwhile); a world monster then comes back.
                System.Threading.Tasks.Task.Delay(CorpseMs).ContinueWith(_ => { Despawn(e); lock (sMonsters) sMonsters.Remove(e.Id); ComeBack(e); });
            }

            // ---- K6: death and respawn ----

            /// <summary>The player takes damage from a monster (dataset id caster): HP bars, flying number, death.</summary>
            internal void HurtPlayer(uint caster, int damage)
            {
                Character c = Playing;
                if (c == null || c.Dead) return;
                InitCombat(c);
                c.Hp = Math.Max(0, c.Hp - damage);
                BitMemStream delta = FlyingDelta(0, caster, -damage);
                if (c.Hp > 0)
                {
                    SendBars(c, false, delta);
                    return;
                }
                c.Dead = true;
                Log("#" + Id + " " + c.Name + " dies");
                SendBars(c, true, delta, RespawnInfo(c));
            }

            BitMemStream RespawnInfo(Character c)
            {
                BitMemStream info = Body("DEATH:T3_RESPAWN_INFO");
                uint costSheet = 0, moneyType = (uint)T3MoneyType.UNBOUND_MONEY;
                int costCount = 1, payed = c.PaidRespawns, total = RespawnPaidLimit, point = 1, moneyCount = RespawnMoneyCost;
                info.Serial(ref costSheet);
                info.Serial(ref costCount);
                info.Serial(ref payed);
                info.Serial(ref total);
                info.Serial(ref point);
                info.Serial(ref moneyType);
                info.Serial(ref moneyCount);
                return info;
            }

            public void OnRespawn(ref BitMemStream m)
            {
                ushort kind = 0;
                m.Serial(ref kind);
                Character c = Playing;
                if (c == null) return;
                if (kind == (ushort)Common.TRespawnType.GMRespawn)
                {
                    // Freeing a stuck character belongs to the world part.
                    ResetPosition();
                    return;
                }
                if (!c.Dead)
                {
                    Log("#" + Id + " DEATH:T3_RESPAWN " + kind + ": refused (not dead)");
                    return;
                }
                switch (kind)
                {
                    case 0: // at the map's reset place, full HP
                    case 2: // give up: leaves the dungeon run as its Leave does
                        c.PaidRespawns = 0;
                        break;
                    case 1: // on the spot, paid
                        if (c.PaidRespawns >= RespawnPaidLimit)
                        {
                            Log("#" + Id + " DEATH:T3_RESPAWN 1: refused (paid respawns used up)");
                            return;
                        }
                        if (!PayForSkill(c, RespawnMoneyCost))
                        {
                            Log("#" + Id + " DEATH:T3_RESPAWN 1: refused (cannot pay)");
                            SendMessageKey("MONEY_NOT_ENOUGH");
                            return;
                        }
                        c.PaidRespawns++;
                        break;
                    default:
                        Log("#" + Id + " DEATH:T3_RESPAWN " + kind + " (not answered)");
                        return;
                }
                c.Dead = false;
                c.Hp = c.MaxHp;
                c.Mp = c.MaxMp;
                Accounts.Shared.Changed();
                Log("#" + Id + " DEATH:T3_RESPAWN " + kind + ": " + c.Name + " lives again");
                SendBars(c, true);
                if (kind == 0) ResetPosition();
                else if (kind == 2) OnLeaveDungeon();
            }
        }
    }
}
