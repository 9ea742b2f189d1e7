// Stand-in for the game server's companion services (part of the stand-in server): the character's pets on the
// MAGIC_WEAPON branch (ACTIVE_ID, CUR_LIMIT, one branch a pet), choosing the fighting pet (MAGIC_WEAPON:ACTIVE, DEACTIVE,
// REMOVE), recasting its skills (RECAST: LingQi and money from its magic_weapon row), feeding it other pets
// (TRY_SWALLOW -> SWALLOW_PRE_VIEW, SWALLOW), advancing it (TRY_ADVANCE -> ADVANCE_PRE_VIEW, ADVANCE: the row's
// consumed pets, items, money and LingQi), the pet house (ENTER_PET_HOUSE onto its map, run as a dungeon of its kind:
// DUNGN:RUN, DUNGN:LEAVE back; INFOS, ADD_PET, REMOVE_PET for a pet fed there, eggs hatching after their row's HatchTime
// with HATCHFINISH, KILL_HATCH_CD), the mounts on the MOUNT branch (ANIMALS:MOUNT_ACTIVE)
// and the orders to the active mount (ANIMALS:BEAST). The rules come from data/src/companions.json and the sheets the
// client reads (data/src/sheets/other_magic_weapon*.json, sitem_sitem.companions.json). The borrowed pets of a
// dungeon (REQUIRE_FAKEMWLIST, REQUIRINFO) are the dungeons' (Dungeons.cs), which read Character.Pets and PetProperties.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using FenteDex;
using ZenraLix;

namespace GameServer
{
    /// <summary>One pet of a character (a MAGIC_WEAPON:n branch).</summary>
    public class Pet
    {
        public ulong Id { get; set; }
        public uint Sheet { get; set; }
        public byte Level { get; set; } = 1;
        public long Exp { get; set; }
        public long TotalExp { get; set; }
        public uint MainSkill { get; set; }
        public uint ViceSkill { get; set; }
        /// <summary>Common.PetState: 1 hatching, 2 born and fighting, 3 born.</summary>
        public byte State { get; set; } = 3;
        /// <summary>Seconds of the server clock (GameService.Now) when hatching started.</summary>
        public double HatchStart { get; set; }
    }

    public partial class Character
    {
        /// <summary>The character's pets (null until it first enters the world).</summary>
        public List<Pet> Pets { get; set; }
        public ulong ActivePetId { get; set; }
        /// <summary>The mounts by their list slot (item sheet ids) and the active slot (-1: none).</summary>
        public List<uint> Mounts { get; set; }
        public int ActiveMount { get; set; } = -1;
        public byte MountOrder { get; set; }
    }

    public static partial class GameService
    {
        /// <summary>A magic_weapon sheet row (the fields the server's rules read).</summary>
        public class PetRow
        {
            public uint Id;
            public string Path = "";
            public string Name = "";
            public string Quality = "";
            public uint MaxLevel;
            public string AdvanceSheet = "";
            public List<KeyValuePair<string, uint>> ConsumeItems = new List<KeyValuePair<string, uint>>();
            public List<uint[]> ConsumeCards = new List<uint[]>(); // sheet id, number, level
            public int WashMoney, WashLingQi, ConsumeMoney, ConsumeLingQi;
            public uint Potential;
            public uint HatchTime;
        }

        public static readonly Dictionary<uint, PetRow> PetRows = new Dictionary<uint, PetRow>();

        internal static class CompanionRules
        {
            public static JsonObject Rules = new JsonObject();
            public static List<uint> MainSkills = new List<uint>(), ViceSkills = new List<uint>();
            public static int Capacity, ExpPerLevel, FoodExpPerLevel, SwallowMoneyPerFood, MountMax;
            public static ushort HouseMap;
            public static float HouseX, HouseZ;
        }

        const string LingQiLeaf = "USER:POINTS1:POINTVALUE";
        const int PetBranches = 30, MaxFoods = 6;
        static readonly Random sPetRoll = new Random();
        static long sNextPetId = 0x7E000000;

        public static PetRow PetRowByPath(string path)
        {
            if (!path.EndsWith(".magic_weapon")) path += ".magic_weapon";
            foreach (PetRow r in PetRows.Values) if (r.Path == path) return r;
            return null;
        }

        /// <summary>A pet's five properties (strength, spirit, stamina, power, intellect): its row's potential times its
        /// level, weighted by the property.</summary>
        public static int[] PetProperties(uint sheet, int level)
        {
            int[] p = new int[5];
            PetRow row;
            uint potential = PetRows.TryGetValue(sheet, out row) ? row.Potential : 1;
            for (int i = 0; i < 5; i++) p[i] = 5 + (int)potential * level * (i + 1);
            return p;
        }

        public static uint PetScore(Pet p)
        {
            int score = 0;
            foreach (int v in PetProperties(p.Sheet, p.Level)) score += v;
            return (uint)score;
        }

        static partial void RegisterCompanions(string dataRoot)
        {
            LoadCompanionRules(dataRoot);
            Messages.SetDelegate("MAGIC_WEAPON:ACTIVE", (ref BitMemStream m) => sCurrent.OnPetActive(ref m));
            Messages.SetDelegate("MAGIC_WEAPON:DEACTIVE", (ref BitMemStream m) => sCurrent.OnPetDeactive());
            Messages.SetDelegate("MAGIC_WEAPON:REMOVE", (ref BitMemStream m) => sCurrent.OnPetRemove(ref m));
            Messages.SetDelegate("MAGIC_WEAPON:RECAST", (ref BitMemStream m) => sCurrent.OnPetRecast(ref m));
            Messages.SetDelegate("MAGIC_WEAPON:TRY_SWALLOW", (ref BitMemStream m) => sCurrent.OnPetSwallow(ref m, false));
            Messages.SetDelegate("MAGIC_WEAPON:SWALLOW", (ref BitMemStream m) => sCurrent.OnPetSwallow(ref m, true));
            Messages.SetDelegate("MAGIC_WEAPON:TRY_ADVANCE", (ref BitMemStream m) => sCurrent.OnPetAdvance(ref m, false));
            Messages.SetDelegate("MAGIC_WEAPON:ADVANCE", (ref BitMemStream m) => sCurrent.OnPetAdvance(ref m, true));
            Messages.SetDelegate("MAGIC_WEAPON:ENTER_PET_HOUSE", (ref BitMemStream m) => sCurrent.OnEnterPetHouse(ref m));
            Messages.SetDelegate("MAGIC_WEAPON:KILL_HATCH_CD", (ref BitMemStream m) => sCurrent.OnKillHatchCd(ref m));
            Messages.SetDelegate("ANIMALS:MOUNT_ACTIVE", (ref BitMemStream m) => sCurrent.OnMountActive(ref m));
            Messages.SetDelegate("ANIMALS:BEAST", (ref BitMemStream m) => sCurrent.OnBeastOrder(ref m));
        }

        static void LoadCompanionRules(string dataRoot)
        {
            string src = Path.Combine(dataRoot, "src");
            PetRows.Clear();
            foreach (string file in Directory.GetFiles(Path.Combine(src, "sheets"), "other_magic_weapon*.json"))
            {
                foreach (JsonNode r in JsonNode.Parse(File.ReadAllText(file))["records"].AsArray())
                {
                    JsonArray f = r["fields"].AsArray();
                    PetRow row = new PetRow { Id = (uint)r["id"], Path = (string)r["path"] };
                    row.Name = (string)f[0]["ustr:Name"];
                    row.Quality = (string)f[1]["ustr:Quality"];
                    row.MaxLevel = (uint)f[2]["u32:MaxLevel"];
                    row.AdvanceSheet = (string)f[3]["ustr:AdvanceSheet"];
                    foreach (JsonNode i in f[4]["list:ConsumItemList"].AsArray())
                        row.ConsumeItems.Add(new KeyValuePair<string, uint>((string)i["row"][0]["ustr:Sheet"], (uint)i["row"][1]["u32:Number"]));
                    foreach (JsonNode c in f[5]["list:ConsumCardList"].AsArray())
                        row.ConsumeCards.Add(new uint[] { 0, (uint)c["row"][1]["u32:Number"], (uint)c["row"][2]["u32:Level"] });
                    row.WashMoney = (int)f[11]["i32:WashSkillMoney"];
                    row.WashLingQi = (int)f[12]["i32:WashSkillLingQi"];
                    row.ConsumeMoney = (int)f[13]["i32:ConsumeMoney"];
                    row.ConsumeLingQi = (int)f[14]["i32:ConsumeLingQi"];
                    row.Potential = (uint)f[15]["u32:Potential"];
                    row.HatchTime = (uint)f[18]["u32:HatchTime"];
                    int k = 0;
                    foreach (JsonNode c in f[5]["list:ConsumCardList"].AsArray()) row.ConsumeCards[k++][0] = SheetIdOfPath(src, (string)c["row"][0]["ustr:Sheet"]);
                    PetRows[row.Id] = row;
                }
            }
            JsonNode rules = JsonNode.Parse(File.ReadAllText(Path.Combine(src, "companions.json")));
            CompanionRules.Rules = rules.AsObject();
            CompanionRules.Capacity = (int)rules["capacity"];
            CompanionRules.MainSkills.Clear();
            foreach (JsonNode s in rules["main_skills"].AsArray()) CompanionRules.MainSkills.Add((uint)s);
            CompanionRules.ViceSkills.Clear();
            foreach (JsonNode s in rules["vice_skills"].AsArray()) CompanionRules.ViceSkills.Add((uint)s);
            CompanionRules.ExpPerLevel = (int)rules["exp_per_level"];
            CompanionRules.FoodExpPerLevel = (int)rules["food_exp_per_level"];
            CompanionRules.SwallowMoneyPerFood = (int)rules["swallow_money_per_food"];
            CompanionRules.MountMax = (int)rules["mount_max"];
            CompanionRules.HouseMap = (ushort)(int)rules["pet_house"]["map"];
            CompanionRules.HouseX = (float)rules["pet_house"]["x"];
            CompanionRules.HouseZ = (float)rules["pet_house"]["z"];
            if (!Maps.ContainsKey(CompanionRules.HouseMap))
            {
                WorldMap house = new WorldMap { Id = CompanionRules.HouseMap, Name = (string)rules["pet_house"]["name"] };
                house.Reset = new float[] { CompanionRules.HouseX, 0f, CompanionRules.HouseZ };
                Maps[house.Id] = house;
            }
        }

        // The id of a magic_weapon path among all its sheet sources (rows are read in one pass, so a card may name a
        // row of a later file).
        static uint SheetIdOfPath(string src, string path)
        {
            foreach (string file in Directory.GetFiles(Path.Combine(src, "sheets"), "other_magic_weapon*.json"))
                foreach (JsonNode r in JsonNode.Parse(File.ReadAllText(file))["records"].AsArray())
                    if ((string)r["path"] == path) return (uint)r["id"];
            return 0;
        }

        static long MaxExpOf(int level) { return (long)CompanionRules.ExpPerLevel * level; }

        static Pet NewPet(uint sheet, byte level)
        {
            Pet p = new Pet { Id = (ulong)System.Threading.Interlocked.Increment(ref sNextPetId), Sheet = sheet, Level = level };
            RollSkills(p);
            return p;
        }

        static void RollSkills(Pet p)
        {
            lock (sPetRoll)
            {
                p.MainSkill = CompanionRules.MainSkills[sPetRoll.Next(CompanionRules.MainSkills.Count)];
                p.ViceSkill = CompanionRules.ViceSkills[sPetRoll.Next(CompanionRules.ViceSkills.Count)];
            }
        }

        internal static void EnsurePets(Character c)
        {
            if (c.Pets != null) return;
            c.Pets = new List<Pet>();
            foreach (JsonNode n in CompanionRules.Rules["pets"].AsArray())
            {
                PetRow row = PetRowByPath((string)n["sheet"]);
                if (row == null) continue;
                Pet p = NewPet(row.Id, (byte)(int)n["level"]);
                if (n["egg"] != null && (bool)n["egg"])
                {
                    p.State = 1;
                    p.HatchStart = Now;
                }
                else if (n["active"] != null && (bool)n["active"])
                {
                    p.State = 2;
                    c.ActivePetId = p.Id;
                }
                c.Pets.Add(p);
            }
            c.Mounts = new List<uint>();
            foreach (JsonNode n in CompanionRules.Rules["mounts"].AsArray())
            {
                ItemRow r = ItemRowByName((string)n["sheet"]);
                if (r != null) c.Mounts.Add(r.Id);
            }
        }

        internal partial class Session
        {
            System.Threading.Timer mHatchTimer;
            /// <summary>The fighting pet the client was last told of (MAGIC_WEAPON:ACTIVE_ID).</summary>
            ulong mSentActivePet;

            partial void EnterCompanions(List<KeyValuePair<string, long>> values)
            {
                Character c = Playing;
                EnsurePets(c);
                values.Add(new KeyValuePair<string, long>("MAGIC_WEAPON:CUR_LIMIT", CompanionRules.Capacity));
                values.Add(new KeyValuePair<string, long>("MAGIC_WEAPON:ACTIVE_ID", (long)c.ActivePetId));
                mSentActivePet = c.ActivePetId;
                for (int i = 0; i < PetBranches; i++) values.AddRange(PetLeaves(c, i));
                values.Add(new KeyValuePair<string, long>("MOUNT:MAX_COUNT", CompanionRules.MountMax));
                for (int i = 0; i < c.Mounts.Count; i++) values.AddRange(MountLeaves(c, i));
            }

            partial void EnteredCompanions()
            {
                ScheduleHatch();
            }

            static List<KeyValuePair<string, long>> PetLeaves(Character c, int i)
            {
                string b = "MAGIC_WEAPON:" + i + ":";
                Pet p = i < c.Pets.Count ? c.Pets[i] : null;
                List<KeyValuePair<string, long>> v = new List<KeyValuePair<string, long>>
                {
                    new KeyValuePair<string, long>(b + "MAGICWEAPONID", p == null ? 0 : (long)p.Id),
                    new KeyValuePair<string, long>(b + "SHEET", p == null ? 0 : p.Sheet),
                    new KeyValuePair<string, long>(b + "LEVEL", p == null ? 0 : p.Level),
                    new KeyValuePair<string, long>(b + "EXP", p == null ? 0 : p.Exp),
                    new KeyValuePair<string, long>(b + "MAXEXP", p == null ? 0 : MaxExpOf(p.Level)),
                    new KeyValuePair<string, long>(b + "TOTALEXP", p == null ? 0 : p.TotalExp),
                    new KeyValuePair<string, long>(b + "STATEFLAG", p == null ? 0 : p.State),
                    new KeyValuePair<string, long>(b + "STARTHATCHTIME", p == null ? 0 : (long)p.HatchStart),
                    new KeyValuePair<string, long>(b + "MAINSKILL", p == null ? 0 : p.MainSkill),
                    new KeyValuePair<string, long>(b + "VICESKILL", p == null ? 0 : p.ViceSkill),
                    new KeyValuePair<string, long>(b + "SCORE", p == null ? 0 : PetScore(p)),
                };
                int[] props = p == null ? new int[5] : PetProperties(p.Sheet, p.Level);
                for (int k = 0; k < 5; k++) v.Add(new KeyValuePair<string, long>(b + "PROPERY" + k + ":VALUE", props[k]));
                return v;
            }

            static List<KeyValuePair<string, long>> MountLeaves(Character c, int i)
            {
                return new List<KeyValuePair<string, long>>
                {
                    new KeyValuePair<string, long>("MOUNT:MOUNTLIST" + i + ":SHEET", c.Mounts[i]),
                    new KeyValuePair<string, long>("MOUNT:MOUNTLIST" + i + ":MOUNTACTIVE", c.ActiveMount == i ? 1 : 0),
                };
            }

            /// <summary>Sends the pet branches again (all of them: a removed pet moves the others up), and the fighting pet
            /// when it changed.</summary>
            void SyncPets()
            {
                Character c = Playing;
                List<KeyValuePair<string, long>> v = new List<KeyValuePair<string, long>>();
                if (c.ActivePetId != mSentActivePet) v.Add(new KeyValuePair<string, long>("MAGIC_WEAPON:ACTIVE_ID", (long)c.ActivePetId));
                mSentActivePet = c.ActivePetId;
                for (int i = 0; i < PetBranches; i++) v.AddRange(PetLeaves(c, i));
                SendDatabase(v);
            }

            Pet PetOf(ulong id)
            {
                if (Playing == null || Playing.Pets == null || id == 0) return null;
                return Playing.Pets.Find(p => p.Id == id);
            }

            long LingQi()
            {
                long v = 0;
                if (Playing.Riches != null) Playing.Riches.TryGetValue(LingQiLeaf, out v);
                return v;
            }

            void TakeLingQi(long amount)
            {
                if (amount <= 0) return;
                Playing.Riches[LingQiLeaf] = LingQi() - amount;
                SendDatabase(new List<KeyValuePair<string, long>> { new KeyValuePair<string, long>(LingQiLeaf, Playing.Riches[LingQiLeaf]) });
            }

            public void OnPetActive(ref BitMemStream m)
            {
                ulong id = 0;
                m.SerialUInt64(ref id);
                Pet p = PetOf(id);
                if (p == null || p.State == 1) { Log("#" + Id + " MAGIC_WEAPON:ACTIVE " + id + ": no such born pet"); return; }
                Pet old = PetOf(Playing.ActivePetId);
                if (old != null) old.State = 3;
                p.State = 2;
                Playing.ActivePetId = id;
                Accounts.Shared.Changed();
                SyncPets();
            }

            public void OnPetDeactive()
            {
                Pet old = PetOf(Playing.ActivePetId);
                if (old != null) old.State = 3;
                Playing.ActivePetId = 0;
                Accounts.Shared.Changed();
                SyncPets();
            }

            public void OnPetRemove(ref BitMemStream m)
            {
                ulong id = 0;
                m.SerialUInt64(ref id);
                Pet p = PetOf(id);
                if (p == null) return;
                if (id == Playing.ActivePetId) Playing.ActivePetId = 0;
                Playing.Pets.Remove(p);
                Accounts.Shared.Changed();
                SyncPets();
            }

            /// <summary>RECAST: rolls the pet's two skills again for its row's LingQi and unbound money; a white pet has
            /// none to wash.</summary>
            public void OnPetRecast(ref BitMemStream m)
            {
                ulong id = 0;
                m.SerialUInt64(ref id);
                Pet p = PetOf(id);
                PetRow row;
                if (p == null || !PetRows.TryGetValue(p.Sheet, out row)) return;
                if (row.Quality == "White") { Log("#" + Id + " MAGIC_WEAPON:RECAST refused: white pet"); return; }
                if (LingQi() < row.WashLingQi || Money(T3MoneyType.UNBOUND_MONEY) < row.WashMoney)
                {
                    SendMessageKey(LingQi() < row.WashLingQi ? "LINGQI_NOT_ENOUGH" : "MONEY_NOT_ENOUGH");
                    return;
                }
                TakeMoney(T3MoneyType.UNBOUND_MONEY, row.WashMoney);
                TakeLingQi(row.WashLingQi);
                RollSkills(p);
                Accounts.Shared.Changed();
                SyncPets();
            }

            /// <summary>TRY_SWALLOW / SWALLOW: the main pet and up to six food pets (0: none). The food gives the
            /// experience of its level and row's potential plus its own total; the preview gives the level, experience,
            /// money and properties it would come to, the swallow takes the money and the food.</summary>
            public void OnPetSwallow(ref BitMemStream m, bool real)
            {
                ulong id = 0;
                m.SerialUInt64(ref id);
                List<Pet> foods = new List<Pet>();
                for (int i = 0; i < MaxFoods && m.GetPos() < m.Length(); i++)
                {
                    ulong f = 0;
                    m.SerialUInt64(ref f);
                    Pet food = PetOf(f);
                    if (food != null && food.Id != id && food.Id != Playing.ActivePetId && food.State != 1 && !foods.Contains(food)) foods.Add(food);
                }
                Pet p = PetOf(id);
                PetRow row;
                if (p == null || !PetRows.TryGetValue(p.Sheet, out row)) return;
                long gain = 0, money = 0;
                foreach (Pet f in foods)
                {
                    PetRow fr;
                    uint potential = PetRows.TryGetValue(f.Sheet, out fr) ? fr.Potential : 1;
                    gain += (long)CompanionRules.FoodExpPerLevel * f.Level * potential + f.TotalExp;
                    money += (long)CompanionRules.SwallowMoneyPerFood * f.Level;
                }
                int level = p.Level;
                long exp = p.Exp + gain;
                while (level < row.MaxLevel && exp >= MaxExpOf(level)) { exp -= MaxExpOf(level); level++; }
                if (level >= row.MaxLevel) exp = Math.Min(exp, MaxExpOf(level));
                if (!real)
                {
                    BitMemStream pre = Body("MAGIC_WEAPON:SWALLOW_PRE_VIEW");
                    byte lv = (byte)level;
                    long maxExp = MaxExpOf(level);
                    int need = (int)money;
                    pre.Serial(ref lv);
                    pre.Serial(ref exp);
                    pre.Serial(ref maxExp);
                    pre.Serial(ref need);
                    int[] props = PetProperties(p.Sheet, level);
                    for (int k = 0; k < 5; k++) pre.Serial(ref props[k]);
                    Send(pre);
                    return;
                }
                if (foods.Count == 0) { Log("#" + Id + " MAGIC_WEAPON:SWALLOW refused: no food"); return; }
                if (!TakeMoney(T3MoneyType.UNBOUND_MONEY, money)) { SendMessageKey("MONEY_NOT_ENOUGH"); return; }
                foreach (Pet f in foods) Playing.Pets.Remove(f);
                if (Playing.MapId == CompanionRules.HouseMap)
                {
                    BitMemStream gone = Body("MAGIC_WEAPON:REMOVE_PET");
                    byte n = (byte)foods.Count;
                    gone.Serial(ref n);
                    foreach (Pet f in foods) { ulong fid = f.Id; gone.SerialUInt64(ref fid); }
                    Send(gone);
                }
                p.Level = (byte)level;
                p.Exp = exp;
                p.TotalExp += gain;
                Accounts.Shared.Changed();
                SyncPets();
            }

            /// <summary>TRY_ADVANCE / ADVANCE: a pet at its row's top level becomes the row's advance sheet at level 1,
            /// for the row's pets (of the card's sheet and level, not fighting, the lowest levels first), items, money and LingQi.</summary>
            public void OnPetAdvance(ref BitMemStream m, bool real)
            {
                ulong id = 0;
                m.SerialUInt64(ref id);
                Pet p = PetOf(id);
                PetRow row;
                if (p == null || !PetRows.TryGetValue(p.Sheet, out row)) return;
                PetRow next = string.IsNullOrEmpty(row.AdvanceSheet) ? null : PetRowByPath(row.AdvanceSheet);
                if (next == null || p.Level < row.MaxLevel) { Log("#" + Id + " MAGIC_WEAPON:" + (real ? "" : "TRY_") + "ADVANCE refused: not at its top level"); return; }
                if (!real)
                {
                    BitMemStream pre = Body("MAGIC_WEAPON:ADVANCE_PRE_VIEW");
                    int[] props = PetProperties(next.Id, 1);
                    for (int k = 0; k < 5; k++) pre.Serial(ref props[k]);
                    Send(pre);
                    return;
                }
                List<Pet> cards = new List<Pet>();
                foreach (uint[] card in row.ConsumeCards)
                {
                    int found = 0;
                    List<Pet> byLevel = new List<Pet>(Playing.Pets);
                    byLevel.Sort((a, b) => a.Level.CompareTo(b.Level));
                    foreach (Pet o in byLevel)
                    {
                        if (found >= card[1]) break;
                        if (o != p && o.Id != Playing.ActivePetId && o.Sheet == card[0] && o.Level >= card[2] && o.State != 1 && !cards.Contains(o)) { cards.Add(o); found++; }
                    }
                    if (found < card[1]) { SendMessageKey("Pet_Need_Advance"); return; }
                }
                foreach (KeyValuePair<string, uint> item in row.ConsumeItems)
                {
                    ItemRow ir = ItemRowByName(item.Key);
                    if (ir == null || CountItem(ir.Id) < item.Value) { SendMessageKey("Pet_Need_Advance"); return; }
                }
                if (LingQi() < row.ConsumeLingQi || Money(T3MoneyType.UNBOUND_MONEY) < row.ConsumeMoney) { SendMessageKey("MONEY_NOT_ENOUGH"); return; }
                foreach (KeyValuePair<string, uint> item in row.ConsumeItems) TakeItem(ItemRowByName(item.Key).Id, (int)item.Value);
                TakeMoney(T3MoneyType.UNBOUND_MONEY, row.ConsumeMoney);
                TakeLingQi(row.ConsumeLingQi);
                foreach (Pet o in cards) Playing.Pets.Remove(o);
                p.Sheet = next.Id;
                p.Level = 1;
                p.Exp = 0;
                Accounts.Shared.Changed();
                SyncPets();
            }

            // ---- the pet house ----

            static uint HatchLeft(Pet p)
            {
                PetRow row;
                if (p.State != 1 || !PetRows.TryGetValue(p.Sheet, out row)) return 0;
                return (uint)Math.Max(0, Math.Ceiling(p.HatchStart + row.HatchTime - Now));
            }

            void WritePetInfo(BitMemStream s, Pet p)
            {
                ulong id = p.Id;
                uint sheet = p.Sheet, left = HatchLeft(p), score = PetScore(p);
                byte state = p.State, level = p.Level;
                bool canPlay = p.State != 1;
                s.SerialUInt64(ref id);
                s.Serial(ref sheet);
                s.Serial(ref left);
                s.Serial(ref state);
                s.Serial(ref score);
                s.Serial(ref canPlay);
                s.Serial(ref level);
            }

            /// <summary>ENTER_PET_HOUSE (0: one's own): onto the pet house map, then its pets (INFOS).</summary>
            public void OnEnterPetHouse(ref BitMemStream m)
            {
                ulong owner = 0;
                m.SerialUInt64(ref owner);
                Character c = Playing;
                if (c == null) return;
                if (Dungeon != null && Dungeon.Row.Map != CompanionRules.HouseMap) { Log("#" + Id + " MAGIC_WEAPON:ENTER_PET_HOUSE refused: in a dungeon"); return; }
                if (c.MapId != CompanionRules.HouseMap)
                {
                    // The house runs as a dungeon of its kind (DUNGN:RUN, no time limit); DUNGN:LEAVE takes the character back.
                    Dungeon = new DungeonRun { Row = new DungeonRow { Name = Maps[CompanionRules.HouseMap].Name, Map = CompanionRules.HouseMap }, Started = Now, FromMap = c.MapId, FromX = c.X, FromY = c.Y, FromZ = c.Z };
                    BitMemStream run = Body("DUNGN:RUN");
                    uint sheet = 0, remaining = 0, type = (uint)Common.TDungeonType.PetHouse;
                    bool playing = true, pvp = false;
                    run.Serial(ref sheet);
                    run.Serial(ref playing);
                    run.Serial(ref remaining);
                    run.Serial(ref pvp);
                    run.Serial(ref type);
                    Send(run);
                    TeleportTo(CompanionRules.HouseMap, CompanionRules.HouseX, CompanionRules.HouseZ);
                }
                BitMemStream infos = Body("MAGIC_WEAPON:INFOS");
                byte count = (byte)c.Pets.Count;
                infos.Serial(ref count);
                foreach (Pet p in c.Pets) WritePetInfo(infos, p);
                Send(infos);
                ScheduleHatch();
            }

            /// <summary>KILL_HATCH_CD: the egg hatches now.</summary>
            public void OnKillHatchCd(ref BitMemStream m)
            {
                ulong id = 0;
                m.SerialUInt64(ref id);
                Pet p = PetOf(id);
                if (p == null || p.State != 1) return;
                p.HatchStart = Now - 1e6;
                FinishHatches();
            }

            /// <summary>Gives the character a pet (an egg when its row hatches): its branch and, in the pet house, ADD_PET.</summary>
            public Pet AddPet(uint sheet, byte level)
            {
                Character c = Playing;
                PetRow row;
                if (c == null || !PetRows.TryGetValue(sheet, out row) || c.Pets.Count >= CompanionRules.Capacity) return null;
                Pet p = NewPet(sheet, level);
                if (row.HatchTime > 0) { p.State = 1; p.HatchStart = Now; }
                c.Pets.Add(p);
                Accounts.Shared.Changed();
                SyncPets();
                if (c.MapId == CompanionRules.HouseMap)
                {
                    BitMemStream add = Body("MAGIC_WEAPON:ADD_PET");
                    WritePetInfo(add, p);
                    Send(add);
                }
                ScheduleHatch();
                return p;
            }

            void ScheduleHatch()
            {
                Character c = Playing;
                if (c == null || c.Pets == null) return;
                double next = double.MaxValue;
                foreach (Pet p in c.Pets) if (p.State == 1) next = Math.Min(next, HatchLeft(p));
                if (next == double.MaxValue) return;
                if (mHatchTimer != null) mHatchTimer.Dispose();
                mHatchTimer = new System.Threading.Timer(_ => { lock (sLock) if (!mClosed) FinishHatches(); }, null, (int)(next * 1000) + 100, System.Threading.Timeout.Infinite);
            }

            /// <summary>Eggs whose time is up are born (HATCHFINISH each).</summary>
            void FinishHatches()
            {
                Character c = Playing;
                if (c == null || c.Pets == null) return;
                bool any = false;
                lock (c.Pets)
                {
                    foreach (Pet p in c.Pets)
                    {
                        if (p.State != 1 || HatchLeft(p) > 0) continue;
                        p.State = 3;
                        any = true;
                        BitMemStream done = Body("MAGIC_WEAPON:HATCHFINISH");
                        WritePetInfo(done, p);
                        Send(done);
                        Log("#" + Id + " MAGIC_WEAPON:HATCHFINISH " + p.Id);
                    }
                }
                if (any) { Accounts.Shared.Changed(); SyncPets(); }
                ScheduleHatch();
            }

            // ---- mounts ----

            /// <summary>ANIMALS:MOUNT_ACTIVE (list slot): that mount becomes the active one.</summary>
            public void OnMountActive(ref BitMemStream m)
            {
                int slot = 0;
                m.Serial(ref slot);
                Character c = Playing;
                if (c == null || c.Mounts == null || slot < 0 || slot >= c.Mounts.Count) { Log("#" + Id + " ANIMALS:MOUNT_ACTIVE " + slot + ": no such mount"); return; }
                int old = c.ActiveMount;
                c.ActiveMount = slot;
                Accounts.Shared.Changed();
                List<KeyValuePair<string, long>> v = new List<KeyValuePair<string, long>>();
                if (old >= 0 && old < c.Mounts.Count) v.AddRange(MountLeaves(c, old));
                v.AddRange(MountLeaves(c, slot));
                SendDatabase(v);
            }

            /// <summary>ANIMALS:BEAST (beast index, order): an order to the active mount; kept as its last order.</summary>
            public void OnBeastOrder(ref BitMemStream m)
            {
                byte index = 0, order = 0;
                m.Serial(ref index);
                m.Serial(ref order);
                Character c = Playing;
                if (c == null || c.ActiveMount < 0) { Log("#" + Id + " ANIMALS:BEAST " + order + ": no active mount"); return; }
                c.MountOrder = order;
                Log("#" + Id + " ANIMALS:BEAST mount " + c.ActiveMount + " order " + order);
            }
        }
    }
}
