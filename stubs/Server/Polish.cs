// Stand-in for the game server's polishing workshop (part of the stand-in server): the vitalize work bag. Writes the
// INVENTORY:VITALIZE branch the client's PolishInventoryManager reads (children 0..99: the equipment the character may
// vitalize, worn first then the bag, by bag slot in :INDEX_IN_BAG; child 100: the item in the work slot; the leaves
// PRICE, PRICE_TYPE, ZQ_COST, SUCCESS_RATIO, SELECTED_SOUL and the SOUL0..20 branches of the item in work) and each
// item's vitalize level as INVENTORY:BAG:n:QUALITY (its "+n") and total increase as :ENCHANT. Answers ITEM:SWAP within
// the work bag (Items.cs hands it on: a list index to 102 puts that item into the work slot, 100 to 102 takes it out),
// ITEM:VITALIZE_SELECT (int soul index) and ITEM:VITALIZE (int soul index): the next level's row of
// data/src/polish.json gives the money, ZhenQi and ratio; too little money answers MONEY_NOT_ENOUGH.
// The disintegrate work bag INVENTORY:DISINTEGRATE: children 0..99 the equipment in the bag (not worn; a placed item
// leaves its list entry empty), 100..103 the four places, PRICE (bound money for the placed items) and ZQ_PRODUCE0..3;
// ITEM:DISINTEGRATE destroys the placed items for the rows' price, gives their ZhenQi and materials and tells the
// client the count and ZhenQi in ITEM:ENCHANT_INFO (20, count, ZhenQi).
// The legacy work bag INVENTORY:LEGACY: children 0..99 the equipment (worn and in the bag), 100 the old item, 101 the
// new one (a list entry to 102 fills the old place first), PRICE (bound money: legacyPricePerLevel times the old level);
// ITEM:LEGACY moves the old item's vitalize level to the new item.
// The enchant work bag INVENTORY:ENCHANT: children 0..99 the equipment (worn and in the bag), 100 the item in work, 101
// the stone (the bag's stack of the row's material), PRICE, PRICE_TYPE, ZQ_COST, STONE_COUNT of the item class's row,
// and the rolled properties kept pending in NEXT:ADDITIONAL_PROPERTYi:BIN_VALUE with READY_REPLACE and NEXT_SCORE;
// ITEM:ENCHANT rolls them for the row's money, ZhenQi and stones (too little money answers MONEY_NOT_ENOUGH),
// ITEM:ENCHANT_REPLACE makes them the item's own (INVENTORY:BAG:n:ADDITIONAL_PROPERTYi:BIN_VALUE); taking the item out
// drops what is pending. The evaluate work bag INVENTORY:EVALUATE is the same for the static properties (NEXT:STATIC_PROPERTYi,
// INVENTORY:BAG:n:STATIC_PROPERTYi: a characteristic and its added value): ITEM:EVALUATE and ITEM:EVALUATE_REPLACE.
// Compose: INVENTORY:COMBINE:DESIGNER_LISTi:SLOT lists the bag slots of the designers (items of a combine recipe of
// data/src/polish.json); INVENTORY:COMBINE:EQUIP_COMBINE holds the selected designer's DESIGNER_INDEX, its recipe's
// TARGET_SHEET, PRICE, PRICE_TYPE and MATERIALi:SHEET/COUNT (no base item: children 0..101 stay empty, LEGACY_SHEET 0).
// ITEM:SELECT_DESIGNER (int list index) selects one; ITEM:COMPOSE takes the money, the materials and the designer and
// puts the target item in the bag (too little money answers MONEY_NOT_ENOUGH; too few materials are refused).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using FenteDex;
using ZenraLix;

namespace GameServer
{
    public partial class Character
    {
        /// <summary>Vitalize level of the item in each bag slot (Items index).</summary>
        public Dictionary<int, int> VitalizeLevels { get; set; } = new Dictionary<int, int>();
        /// <summary>Additional properties (the client's binary form) of the item in each bag slot.</summary>
        public Dictionary<int, List<long>> AddProps { get; set; } = new Dictionary<int, List<long>>();
        /// <summary>Static properties (the client's binary form) of the item in each bag slot, once evaluated.</summary>
        public Dictionary<int, List<long>> StaticProps { get; set; } = new Dictionary<int, List<long>>();
    }

    public static partial class GameService
    {
        /// <summary>One vitalize level row of data/src/polish.json.</summary>
        internal class VitalizeRow
        {
            public int Level, Price, MoneyType, ZhenQi, Ratio, Increase;
        }

        internal static readonly Dictionary<int, VitalizeRow> VitalizeRows = new Dictionary<int, VitalizeRow>();

        /// <summary>One disintegrate row of data/src/polish.json (by item class).</summary>
        internal class DisintegrateRow
        {
            public int Class, Price, ZhenQi, Count;
            public string Material;
        }

        internal static readonly SortedDictionary<int, DisintegrateRow> DisintegrateRows = new SortedDictionary<int, DisintegrateRow>();

        /// <summary>The row of an item class: its own, else the nearest class below it.</summary>
        internal static DisintegrateRow DisintegrateRowOf(int itemClass)
        {
            DisintegrateRow found = null;
            foreach (KeyValuePair<int, DisintegrateRow> kv in DisintegrateRows) if (kv.Key <= itemClass) found = kv.Value;
            return found;
        }

        /// <summary>One enchant row of data/src/polish.json (by item class).</summary>
        internal class EnchantRow
        {
            public int Class, Price, MoneyType, ZhenQi, StoneCount, Props, MaxValue;
            public string Stone;
        }

        internal static readonly SortedDictionary<int, EnchantRow> EnchantRows = new SortedDictionary<int, EnchantRow>();
        internal static readonly List<int> AddPropIds = new List<int>();
        internal const int InvEnchant = 7, AddPropCount = 10, InvEvaluate = 8, StaticPropCount = 4, CharacteristicCount = 5;
        internal static readonly SortedDictionary<int, EnchantRow> EvaluateRows = new SortedDictionary<int, EnchantRow>();

        /// <summary>A static property in the client's binary form: a characteristic (type 0), its index, an added value.</summary>
        internal static long StaticPropBin(int index, int value)
        {
            return ((long)index << 4) | ((long)value << 10) | (1L << 26);
        }

        internal static EnchantRow EvaluateRowOf(int itemClass)
        {
            EnchantRow found = null;
            foreach (KeyValuePair<int, EnchantRow> kv in EvaluateRows) if (kv.Key <= itemClass) found = kv.Value;
            return found;
        }

        internal static EnchantRow EnchantRowOf(int itemClass)
        {
            EnchantRow found = null;
            foreach (KeyValuePair<int, EnchantRow> kv in EnchantRows) if (kv.Key <= itemClass) found = kv.Value;
            return found;
        }

        /// <summary>An additional property in the client's binary form: id, value, added (bit 32), quality.</summary>
        internal static long AddPropBin(int id, int value, int quality)
        {
            return (long)id | ((long)value << 16) | (1L << 32) | ((long)quality << 33);
        }

        // Common.TInventory.Vitalize_Bag; the work slot and the operate slot of a work bag.
        internal static int LegacyPricePerLevel;
        internal const int InvLegacy = 10;
        internal const int InvVitalize = 6, InvDisintegrate = 9, Places = 4, WorkIndex = 100, OperateIndex = 102, WorkListCount = 100;

        /// <summary>One combine recipe of data/src/polish.json: a designer row name, its price, materials and target.</summary>
        internal class CombineRow
        {
            public string Designer, Target;
            public int Price, MoneyType;
            public List<KeyValuePair<string, int>> Materials = new List<KeyValuePair<string, int>>();
        }

        internal static readonly List<CombineRow> CombineRows = new List<CombineRow>();
        internal const int MaterialCount = 6;

        /// <summary>The recipe of a designer item row, null when it has none.</summary>
        internal static CombineRow CombineRowOf(uint sheet)
        {
            foreach (CombineRow r in CombineRows)
            {
                ItemRow d = ItemRowByName(r.Designer);
                if (d != null && d.Id == sheet) return r;
            }
            return null;
        }

        static partial void RegisterPolish(string dataRoot)
        {
            VitalizeRows.Clear();
            string file = Path.Combine(dataRoot, "src", "polish.json");
            if (File.Exists(file))
            {
                JsonArray rows = JsonNode.Parse(File.ReadAllText(file))["vitalize"] as JsonArray;
                if (rows != null)
                    foreach (JsonNode r in rows)
                        VitalizeRows[(int)r["level"]] = new VitalizeRow
                        {
                            Level = (int)r["level"], Price = (int)r["price"], MoneyType = (int)r["moneyType"],
                            ZhenQi = (int)r["zhenQi"], Ratio = (int)r["ratio"], Increase = (int)r["increase"],
                        };
            }
            DisintegrateRows.Clear();
            if (File.Exists(file))
            {
                JsonArray rows = JsonNode.Parse(File.ReadAllText(file))["disintegrate"] as JsonArray;
                if (rows != null)
                    foreach (JsonNode r in rows)
                        DisintegrateRows[(int)r["class"]] = new DisintegrateRow
                        {
                            Class = (int)r["class"], Price = (int)r["price"], ZhenQi = (int)r["zhenQi"],
                            Material = (string)r["material"], Count = (int)r["count"],
                        };
            }
            EnchantRows.Clear();
            EvaluateRows.Clear();
            AddPropIds.Clear();
            if (File.Exists(file))
            {
                JsonNode root = JsonNode.Parse(File.ReadAllText(file));
                if (root["enchant"] is JsonArray rows)
                    foreach (JsonNode r in rows)
                        EnchantRows[(int)r["class"]] = new EnchantRow
                        {
                            Class = (int)r["class"], Price = (int)r["price"], MoneyType = (int)r["moneyType"], ZhenQi = (int)r["zhenQi"],
                            Stone = (string)r["stone"], StoneCount = (int)r["stoneCount"], Props = (int)r["props"], MaxValue = (int)r["maxValue"],
                        };
                if (root["evaluate"] is JsonArray evaluate)
                    foreach (JsonNode r in evaluate)
                        EvaluateRows[(int)r["class"]] = new EnchantRow
                        {
                            Class = (int)r["class"], Price = (int)r["price"], MoneyType = (int)r["moneyType"], ZhenQi = (int)r["zhenQi"],
                            Stone = (string)r["stone"], StoneCount = (int)r["stoneCount"], Props = (int)r["props"], MaxValue = (int)r["maxValue"],
                        };
                if (root["addProps"] is JsonArray ids)
                    foreach (JsonNode id in ids) AddPropIds.Add((int)id);
            }
            CombineRows.Clear();
            if (File.Exists(file) && JsonNode.Parse(File.ReadAllText(file))["combine"] is JsonArray combine)
                foreach (JsonNode r in combine)
                {
                    CombineRow row = new CombineRow
                    {
                        Designer = (string)r["designer"], Target = (string)r["target"], Price = (int)r["price"], MoneyType = (int)r["moneyType"],
                    };
                    foreach (JsonNode mat in (JsonArray)r["materials"])
                        row.Materials.Add(new KeyValuePair<string, int>((string)mat["item"], (int)mat["count"]));
                    CombineRows.Add(row);
                }
            Messages.SetDelegate("ITEM:SELECT_DESIGNER", (ref BitMemStream m) => Current.OnSelectDesigner(ref m));
            Messages.SetDelegate("ITEM:COMPOSE", (ref BitMemStream m) => Current.OnCompose(ref m));
            Messages.SetDelegate("ITEM:ENCHANT", (ref BitMemStream m) => Current.OnEnchant(ref m));
            Messages.SetDelegate("ITEM:ENCHANT_REPLACE", (ref BitMemStream m) => Current.OnEnchantReplace(ref m));
            Messages.SetDelegate("ITEM:EVALUATE", (ref BitMemStream m) => Current.OnEvaluate(ref m));
            Messages.SetDelegate("ITEM:EVALUATE_REPLACE", (ref BitMemStream m) => Current.OnEvaluateReplace(ref m));
            LegacyPricePerLevel = File.Exists(file) ? (int)(JsonNode.Parse(File.ReadAllText(file))["legacyPricePerLevel"] ?? 0) : 0;
            Messages.SetDelegate("ITEM:LEGACY", (ref BitMemStream m) => Current.OnLegacy(ref m));
            Messages.SetDelegate("ITEM:DISINTEGRATE", (ref BitMemStream m) => Current.OnDisintegrate(ref m));
            Messages.SetDelegate("ITEM:VITALIZE_SELECT", (ref BitMemStream m) => Current.OnVitalizeSelect(ref m));
            Messages.SetDelegate("ITEM:VITALIZE", (ref BitMemStream m) => Current.OnVitalize(ref m));
        }

        internal partial class Session
        {
            // The polish leaves last written to this client.
            readonly Dictionary<string, long> mPolishLeaves = new Dictionary<string, long>();
            // Bag slot of the item in the vitalize work slot (Character.BagSlots: none) and the selected soul.
            int mVitalizeSlot = Character.BagSlots;
            int mSelectedSoul;
            // Bag slots of the items in the four disintegrate places.
            // Bag slots of the old and the new item of a transfer.
            readonly int[] mLegacySlots = { Character.BagSlots, Character.BagSlots };
            readonly int[] mDisintegrateSlots = { Character.BagSlots, Character.BagSlots, Character.BagSlots, Character.BagSlots };
            // Bag slot of the item in the enchant work slot, the rolled properties waiting for a replace (null: none).
            int mEnchantSlot = Character.BagSlots;
            List<long> mNextAddProps;
            readonly Random mRoll = new Random();
            // The same for evaluate.
            int mEvaluateSlot = Character.BagSlots;
            List<long> mNextStaticProps;
            // The selected designer's index in the designer list.
            int mDesignerIndex;

            partial void EnterPolish(List<KeyValuePair<string, long>> values)
            {
                mVitalizeSlot = Character.BagSlots;
                mSelectedSoul = 0;
                for (int i = 0; i < Places; i++) mDisintegrateSlots[i] = Character.BagSlots;
                mLegacySlots[0] = mLegacySlots[1] = Character.BagSlots;
                mEnchantSlot = Character.BagSlots;
                mNextAddProps = null;
                mEvaluateSlot = Character.BagSlots;
                mNextStaticProps = null;
                mDesignerIndex = 0;
                mPolishLeaves.Clear();
                foreach (KeyValuePair<string, long> kv in PolishLeaves())
                {
                    values.Add(kv);
                    mPolishLeaves[kv.Key] = kv.Value;
                }
            }

            /// <summary>The equipment that may be vitalized: worn, then in the bag (bag slots).</summary>
            List<int> VitalizeList()
            {
                Character c = Playing;
                List<int> list = new List<int>();
                foreach (List<int> place in new[] { c.Hand, c.Equip, c.BagIndex })
                    foreach (int slot in place)
                        if (slot < Character.BagSlots && c.Items[slot] != null && RowOf(c.Items[slot]) != null
                            && RowOf(c.Items[slot]).IsEquipment && slot != mVitalizeSlot && list.Count < WorkListCount)
                            list.Add(slot);
                return list;
            }

            /// <summary>The equipment in the bag that may be disintegrated (bag slots), in bag order; a placed item's entry
            /// is empty (Character.BagSlots), so that the indexes stay while several are placed.</summary>
            List<int> DisintegrateList()
            {
                Character c = Playing;
                List<int> list = new List<int>();
                foreach (int slot in c.BagIndex)
                    if (slot < Character.BagSlots && c.Items[slot] != null && RowOf(c.Items[slot]) != null
                        && RowOf(c.Items[slot]).IsEquipment && list.Count < WorkListCount)
                        list.Add(Array.IndexOf(mDisintegrateSlots, slot) >= 0 ? Character.BagSlots : slot);
                return list;
            }

            /// <summary>The equipment that may be enchanted or evaluated: worn, then in the bag, but the one in work.</summary>
            List<int> RollList(int inWork)
            {
                Character c = Playing;
                List<int> list = new List<int>();
                foreach (List<int> place in new[] { c.Hand, c.Equip, c.BagIndex })
                    foreach (int slot in place)
                        if (slot < Character.BagSlots && c.Items[slot] != null && RowOf(c.Items[slot]) != null
                            && RowOf(c.Items[slot]).IsEquipment && slot != inWork && list.Count < WorkListCount)
                            list.Add(slot);
                return list;
            }

            /// <summary>The enchant row of the item in work, null when there is none.</summary>
            EnchantRow EnchantWork()
            {
                Character c = Playing;
                return mEnchantSlot < Character.BagSlots && c.Items[mEnchantSlot] != null ? EnchantRowOf(RowOf(c.Items[mEnchantSlot]).Class) : null;
            }

            /// <summary>The evaluate row of the item in work, null when there is none.</summary>
            EnchantRow EvaluateWork()
            {
                Character c = Playing;
                return mEvaluateSlot < Character.BagSlots && c.Items[mEvaluateSlot] != null ? EvaluateRowOf(RowOf(c.Items[mEvaluateSlot]).Class) : null;
            }

            /// <summary>The first bag slot holding the stone of a row (Character.BagSlots: none).</summary>
            int StoneSlot(EnchantRow row)
            {
                Character c = Playing;
                ItemRow stone = row != null ? ItemRowByName(row.Stone) : null;
                if (stone != null)
                    foreach (int slot in c.BagIndex)
                        if (slot < Character.BagSlots && c.Items[slot] != null && c.Items[slot].Sheet == stone.Id) return slot;
                return Character.BagSlots;
            }

            /// <summary>The bag slots of the designers (items with a combine recipe), in bag order.</summary>
            List<int> DesignerList()
            {
                Character c = Playing;
                List<int> list = new List<int>();
                foreach (int slot in c.BagIndex)
                    if (slot < Character.BagSlots && c.Items[slot] != null && CombineRowOf(c.Items[slot].Sheet) != null && list.Count < WorkListCount)
                        list.Add(slot);
                return list;
            }

            /// <summary>The recipe of the selected designer, null when there is none.</summary>
            CombineRow CombineWork()
            {
                List<int> list = DesignerList();
                return mDesignerIndex < list.Count ? CombineRowOf(Playing.Items[list[mDesignerIndex]].Sheet) : null;
            }

            int VitalizeLevel(int slot)
            {
                int level;
                return Playing.VitalizeLevels.TryGetValue(slot, out level) ? level : 0;
            }

            List<KeyValuePair<string, long>> PolishLeaves()
            {
                Character c = Playing;
                EnsureItems(c);
                List<KeyValuePair<string, long>> v = new List<KeyValuePair<string, long>>();
                List<int> list = VitalizeList();
                for (int i = 0; i < WorkListCount; i++)
                    v.Add(new KeyValuePair<string, long>("INVENTORY:VITALIZE:" + i + ":INDEX_IN_BAG", i < list.Count ? list[i] : Character.BagSlots));
                bool working = mVitalizeSlot < Character.BagSlots && c.Items[mVitalizeSlot] != null;
                v.Add(new KeyValuePair<string, long>("INVENTORY:VITALIZE:" + WorkIndex + ":INDEX_IN_BAG", working ? mVitalizeSlot : Character.BagSlots));
                // The stone slot stays empty: the stand-in's vitalize takes no stones.
                v.Add(new KeyValuePair<string, long>("INVENTORY:VITALIZE:" + (WorkIndex + 1) + ":INDEX_IN_BAG", Character.BagSlots));
                int level = working ? VitalizeLevel(mVitalizeSlot) : 0;
                VitalizeRow next;
                if (!working || !VitalizeRows.TryGetValue(level + 1, out next)) next = null;
                v.Add(new KeyValuePair<string, long>("INVENTORY:VITALIZE:PRICE", next != null ? next.Price : 0));
                v.Add(new KeyValuePair<string, long>("INVENTORY:VITALIZE:PRICE_TYPE", next != null ? next.MoneyType : 0));
                v.Add(new KeyValuePair<string, long>("INVENTORY:VITALIZE:ZQ_COST", next != null ? next.ZhenQi : 0));
                v.Add(new KeyValuePair<string, long>("INVENTORY:VITALIZE:SUCCESS_RATIO", next != null ? next.Ratio : 0));
                v.Add(new KeyValuePair<string, long>("INVENTORY:VITALIZE:SELECTED_SOUL", mSelectedSoul));
                for (int i = 0; i < 21; i++)
                {
                    VitalizeRow row;
                    bool active = working && i < level && VitalizeRows.TryGetValue(i + 1, out row);
                    v.Add(new KeyValuePair<string, long>("INVENTORY:VITALIZE:SOUL" + i + ":STATE", working ? (i < level ? 2 : 1) : 0));
                    v.Add(new KeyValuePair<string, long>("INVENTORY:VITALIZE:SOUL" + i + ":VALUE", active ? VitalizeRows[i + 1].Increase : 0));
                }
                List<int> dis = DisintegrateList();
                for (int i = 0; i < WorkListCount; i++)
                    v.Add(new KeyValuePair<string, long>("INVENTORY:DISINTEGRATE:" + i + ":INDEX_IN_BAG", i < dis.Count ? dis[i] : Character.BagSlots));
                long price = 0;
                for (int i = 0; i < Places; i++)
                {
                    int slot = mDisintegrateSlots[i];
                    DisintegrateRow row = slot < Character.BagSlots && c.Items[slot] != null ? DisintegrateRowOf(RowOf(c.Items[slot]).Class) : null;
                    v.Add(new KeyValuePair<string, long>("INVENTORY:DISINTEGRATE:" + (WorkIndex + i) + ":INDEX_IN_BAG", row != null ? slot : Character.BagSlots));
                    v.Add(new KeyValuePair<string, long>("INVENTORY:DISINTEGRATE:ZQ_PRODUCE" + i, row != null ? row.ZhenQi : 0));
                    if (row != null) price += row.Price;
                }
                v.Add(new KeyValuePair<string, long>("INVENTORY:DISINTEGRATE:PRICE", price));
                v.Add(new KeyValuePair<string, long>("INVENTORY:DISINTEGRATE:PRICE_TYPE", 0));
                int oldSlot = mLegacySlots[0];
                for (int i = 0; i < WorkListCount; i++)
                    v.Add(new KeyValuePair<string, long>("INVENTORY:LEGACY:" + i + ":INDEX_IN_BAG", i < list.Count ? list[i] : Character.BagSlots));
                for (int i = 0; i < 2; i++)
                    v.Add(new KeyValuePair<string, long>("INVENTORY:LEGACY:" + (WorkIndex + i) + ":INDEX_IN_BAG",
                        mLegacySlots[i] < Character.BagSlots && c.Items[mLegacySlots[i]] != null ? mLegacySlots[i] : Character.BagSlots));
                v.Add(new KeyValuePair<string, long>("INVENTORY:LEGACY:PRICE", oldSlot < Character.BagSlots ? VitalizeLevel(oldSlot) * LegacyPricePerLevel : 0));
                v.Add(new KeyValuePair<string, long>("INVENTORY:LEGACY:PRICE_TYPE", 0));
                RollLeaves(v, "ENCHANT", mEnchantSlot, EnchantWork(), mNextAddProps, "ADDITIONAL_PROPERTY", AddPropCount, 16, c.AddProps);
                RollLeaves(v, "EVALUATE", mEvaluateSlot, EvaluateWork(), mNextStaticProps, "STATIC_PROPERTY", StaticPropCount, 10, c.StaticProps);
                List<int> designers = DesignerList();
                for (int i = 0; i < WorkListCount; i++)
                    v.Add(new KeyValuePair<string, long>("INVENTORY:COMBINE:DESIGNER_LIST" + i + ":SLOT", i < designers.Count ? designers[i] : Character.BagSlots));
                for (int i = 0; i < OperateIndex; i++)
                    v.Add(new KeyValuePair<string, long>("INVENTORY:COMBINE:EQUIP_COMBINE:" + i + ":INDEX_IN_BAG", Character.BagSlots));
                CombineRow recipe = CombineWork();
                ItemRow target = recipe != null ? ItemRowByName(recipe.Target) : null;
                v.Add(new KeyValuePair<string, long>("INVENTORY:COMBINE:EQUIP_COMBINE:DESIGNER_INDEX", mDesignerIndex));
                v.Add(new KeyValuePair<string, long>("INVENTORY:COMBINE:EQUIP_COMBINE:LEGACY_SHEET", 0));
                v.Add(new KeyValuePair<string, long>("INVENTORY:COMBINE:EQUIP_COMBINE:TARGET_SHEET", target != null ? target.Id : 0));
                v.Add(new KeyValuePair<string, long>("INVENTORY:COMBINE:EQUIP_COMBINE:PRICE", recipe != null ? recipe.Price : 0));
                v.Add(new KeyValuePair<string, long>("INVENTORY:COMBINE:EQUIP_COMBINE:PRICE_TYPE", recipe != null ? recipe.MoneyType : 0));
                for (int i = 0; i < MaterialCount; i++)
                {
                    ItemRow mat = recipe != null && i < recipe.Materials.Count ? ItemRowByName(recipe.Materials[i].Key) : null;
                    v.Add(new KeyValuePair<string, long>("INVENTORY:COMBINE:EQUIP_COMBINE:MATERIAL" + i + ":SHEET", mat != null ? mat.Id : 0));
                    v.Add(new KeyValuePair<string, long>("INVENTORY:COMBINE:EQUIP_COMBINE:MATERIAL" + i + ":COUNT", mat != null ? recipe.Materials[i].Value : 0));
                }
                // Each vitalized item's level and total increase on its bag slot.
                foreach (KeyValuePair<int, int> kv in c.VitalizeLevels)
                {
                    if (kv.Key >= Character.BagSlots || c.Items[kv.Key] == null) continue;
                    VitalizeRow row;
                    v.Add(new KeyValuePair<string, long>("INVENTORY:BAG:" + kv.Key + ":QUALITY", kv.Value));
                    v.Add(new KeyValuePair<string, long>("INVENTORY:BAG:" + kv.Key + ":ENCHANT", VitalizeRows.TryGetValue(kv.Value, out row) ? row.Increase : 0));
                }
                return v;
            }

            /// <summary>Writes the polish leaves that changed since the last write.</summary>
            /// <summary>The enchant or evaluate work bag's leaves: its list, the item in work and its stone, the row's costs, the
            /// rolled properties waiting for keep/replace with their score (each property's score at bit shift), and every
            /// bag item's properties of that kind.</summary>
            void RollLeaves(List<KeyValuePair<string, long>> v, string branch, int inWork, EnchantRow row, List<long> next,
                string prop, int count, int shift, Dictionary<int, List<long>> props)
            {
                Character c = Playing;
                string b = "INVENTORY:" + branch + ":";
                List<int> list = RollList(inWork);
                for (int i = 0; i < WorkListCount; i++)
                    v.Add(new KeyValuePair<string, long>(b + i + ":INDEX_IN_BAG", i < list.Count ? list[i] : Character.BagSlots));
                v.Add(new KeyValuePair<string, long>(b + WorkIndex + ":INDEX_IN_BAG", row != null ? inWork : Character.BagSlots));
                v.Add(new KeyValuePair<string, long>(b + (WorkIndex + 1) + ":INDEX_IN_BAG", StoneSlot(row)));
                v.Add(new KeyValuePair<string, long>(b + "PRICE", row != null ? row.Price : 0));
                v.Add(new KeyValuePair<string, long>(b + "PRICE_TYPE", row != null ? row.MoneyType : 0));
                v.Add(new KeyValuePair<string, long>(b + "ZQ_COST", row != null ? row.ZhenQi : 0));
                v.Add(new KeyValuePair<string, long>(b + "STONE_COUNT", row != null ? row.StoneCount : 0));
                bool pending = row != null && next != null;
                long score = 0;
                for (int i = 0; i < count; i++)
                {
                    long bin = pending && i < next.Count ? next[i] : 0;
                    score += (bin >> shift) & 0xFFFF;
                    v.Add(new KeyValuePair<string, long>(b + "NEXT:" + prop + i + ":BIN_VALUE", bin));
                }
                v.Add(new KeyValuePair<string, long>(b + "READY_REPLACE", pending ? 1 : 0));
                v.Add(new KeyValuePair<string, long>(b + "NEXT_SCORE", pending ? RowOf(c.Items[inWork]).Weight + score : 0));
                foreach (KeyValuePair<int, List<long>> kv in props)
                {
                    if (kv.Key >= Character.BagSlots || c.Items[kv.Key] == null) continue;
                    for (int i = 0; i < count && i < kv.Value.Count; i++)
                        v.Add(new KeyValuePair<string, long>("INVENTORY:BAG:" + kv.Key + ":" + prop + i + ":BIN_VALUE", kv.Value[i]));
                }
            }

            void SyncPolish()
            {
                // A level that is gone (moved, or its item destroyed) goes back to 0.
                List<KeyValuePair<string, long>> changed = Changed(mPolishLeaves, PolishLeaves());
                if (changed.Count == 0) return;
                BitMemStream db = Body("DB_UPD_PLR");
                Database.WriteDelta(db, ServerTick, changed);
                Send(db);
            }

            /// <summary>ITEM:SWAP within a work bag (Items.cs hands on what is not a bag or equipment place): an item of
            /// the list to the operate slot goes into the work slot, the work slot to the operate slot empties it. True
            /// when it was a work bag move.</summary>
            internal bool OnPolishSwap(int srcInv, int srcIdx, int dstInv, int dstIdx)
            {
                if (srcInv != dstInv || Playing == null) return false;
                if (srcInv == InvDisintegrate) return OnDisintegrateSwap(srcIdx, dstIdx);
                if (srcInv == InvLegacy) return OnLegacySwap(srcIdx, dstIdx);
                if (srcInv == InvEnchant) return OnEnchantSwap(srcIdx, dstIdx);
                if (srcInv == InvEvaluate) return OnEvaluateSwap(srcIdx, dstIdx);
                if (srcInv != InvVitalize) return false;
                EnsureItems(Playing);
                if (srcIdx == WorkIndex && dstIdx == OperateIndex)
                {
                    if (mVitalizeSlot < Character.BagSlots) Log("#" + Id + " vitalize: work slot emptied");
                    mVitalizeSlot = Character.BagSlots;
                }
                else if (srcIdx < WorkListCount && (dstIdx == OperateIndex || dstIdx == WorkIndex))
                {
                    List<int> list = VitalizeList();
                    if (srcIdx >= list.Count)
                    {
                        Log("#" + Id + " vitalize: list index " + srcIdx + " is empty");
                        return true;
                    }
                    mVitalizeSlot = list[srcIdx];
                    mSelectedSoul = Math.Min(20, VitalizeLevel(mVitalizeSlot));
                    Log("#" + Id + " vitalize: " + RowOf(Playing.Items[mVitalizeSlot]).Name + " into the work slot");
                }
                else Log("#" + Id + " vitalize: swap " + srcIdx + " -> " + dstIdx + " (not answered)");
                SyncPolish();
                return true;
            }

            /// <summary>A move in the disintegrate bag: a list entry to the operate slot goes into the first free place, a
            /// place to the operate slot is emptied.</summary>
            bool OnDisintegrateSwap(int srcIdx, int dstIdx)
            {
                EnsureItems(Playing);
                if (srcIdx >= WorkIndex && srcIdx < WorkIndex + Places && dstIdx == OperateIndex)
                    mDisintegrateSlots[srcIdx - WorkIndex] = Character.BagSlots;
                else if (srcIdx < WorkListCount && dstIdx == OperateIndex)
                {
                    List<int> list = DisintegrateList();
                    int place = Array.IndexOf(mDisintegrateSlots, Character.BagSlots);
                    if (srcIdx >= list.Count || list[srcIdx] >= Character.BagSlots || place < 0)
                    {
                        Log("#" + Id + " disintegrate: list index " + srcIdx + " is empty or the places are full");
                        return true;
                    }
                    mDisintegrateSlots[place] = list[srcIdx];
                    Log("#" + Id + " disintegrate: " + RowOf(Playing.Items[list[srcIdx]]).Name + " (list " + srcIdx + ", bag slot " + list[srcIdx] + ") into place " + place);
                }
                else Log("#" + Id + " disintegrate: swap " + srcIdx + " -> " + dstIdx + " (not answered)");
                SyncPolish();
                return true;
            }

            /// <summary>A move in the legacy bag: a list entry to the operate slot fills the old place, else the new one;
            /// a place to the operate slot is emptied.</summary>
            bool OnLegacySwap(int srcIdx, int dstIdx)
            {
                EnsureItems(Playing);
                if ((srcIdx == WorkIndex || srcIdx == WorkIndex + 1) && dstIdx == OperateIndex)
                    mLegacySlots[srcIdx - WorkIndex] = Character.BagSlots;
                else if (srcIdx < WorkListCount && dstIdx == OperateIndex)
                {
                    List<int> list = VitalizeList();
                    int place = mLegacySlots[0] >= Character.BagSlots ? 0 : 1;
                    if (srcIdx >= list.Count || Array.IndexOf(mLegacySlots, list[srcIdx]) >= 0)
                    {
                        Log("#" + Id + " legacy: list index " + srcIdx + " is empty or already placed");
                        return true;
                    }
                    mLegacySlots[place] = list[srcIdx];
                    Log("#" + Id + " legacy: " + RowOf(Playing.Items[list[srcIdx]]).Name + (place == 0 ? " as the old item" : " as the new item"));
                }
                else Log("#" + Id + " legacy: swap " + srcIdx + " -> " + dstIdx + " (not answered)");
                SyncPolish();
                return true;
            }

            /// <summary>A move in the enchant or evaluate bag: a list entry to the operate slot puts that item in work, the
            /// work slot to the operate slot takes it out; false when nothing moved.</summary>
            bool RollSwap(string what, int srcIdx, int dstIdx, List<int> list, ref int slot)
            {
                if (srcIdx == WorkIndex && dstIdx == OperateIndex) slot = Character.BagSlots;
                else if (srcIdx < WorkListCount && dstIdx == OperateIndex)
                {
                    if (srcIdx >= list.Count)
                    {
                        Log("#" + Id + " " + what + ": list index " + srcIdx + " is empty");
                        return false;
                    }
                    slot = list[srcIdx];
                    Log("#" + Id + " " + what + ": " + RowOf(Playing.Items[slot]).Name + " into the work slot");
                }
                else if (srcIdx == WorkIndex + 1 && dstIdx == OperateIndex) return false; // the stone comes from the bag
                else Log("#" + Id + " " + what + ": swap " + srcIdx + " -> " + dstIdx + " (not answered)");
                return true;
            }

            /// <summary>A move in the enchant bag; a move drops the pending roll.</summary>
            bool OnEnchantSwap(int srcIdx, int dstIdx)
            {
                EnsureItems(Playing);
                if (!RollSwap("enchant", srcIdx, dstIdx, RollList(mEnchantSlot), ref mEnchantSlot)) return true;
                mNextAddProps = null;
                SyncPolish();
                return true;
            }

            /// <summary>Checks and takes a roll's money, ZhenQi and stones (enchant and evaluate rows); false, logged, when
            /// they are short or there is no work item.</summary>
            bool PayRoll(string what, EnchantRow row)
            {
                Character c = Playing;
                ItemRow stone = row != null ? ItemRowByName(row.Stone) : null;
                string refused = null;
                if (row == null)
                {
                    refused = "no item in the work slot";
                    SendMessageKey("POLISH_NO_ITEM");
                }
                else if (Money((T3MoneyType)row.MoneyType) < row.Price)
                {
                    refused = "money " + Money((T3MoneyType)row.MoneyType) + " < " + row.Price;
                    SendMessageKey("MONEY_NOT_ENOUGH");
                }
                else if (c.ZhenQi < row.ZhenQi) refused = "ZhenQi " + c.ZhenQi + " < " + row.ZhenQi;
                else if (stone == null || CountItem(stone.Id) < row.StoneCount) refused = "stones " + (stone != null ? CountItem(stone.Id) : 0) + " < " + row.StoneCount;
                if (refused != null)
                {
                    Log("#" + Id + " " + what + ": refused (" + refused + ")");
                    return false;
                }
                TakeMoney((T3MoneyType)row.MoneyType, row.Price);
                c.ZhenQi -= (uint)row.ZhenQi;
                TakeItem(stone.Id, row.StoneCount);
                return true;
            }

            /// <summary>ITEM:ENCHANT: rolls the work item's additional properties for its row's money, ZhenQi and stones;
            /// they wait in NEXT until a replace.</summary>
            public void OnEnchant(ref BitMemStream m)
            {
                Character c = Playing;
                if (c == null) return;
                EnsureItems(c);
                EnchantRow row = EnchantWork();
                if (!PayRoll("ITEM:ENCHANT", row)) return;
                int itemClass = RowOf(c.Items[mEnchantSlot]).Class;
                List<int> ids = new List<int>(AddPropIds);
                mNextAddProps = new List<long>();
                for (int i = 0; i < row.Props && ids.Count > 0; i++)
                {
                    int id = ids[mRoll.Next(ids.Count)];
                    ids.Remove(id);
                    int top = row.MaxValue + 5 * itemClass, value = 1 + mRoll.Next(top);
                    mNextAddProps.Add(AddPropBin(id, value, value * 100 / (top + 1)));
                }
                Accounts.Shared.Changed();
                Log("#" + Id + " ITEM:ENCHANT: " + RowOf(c.Items[mEnchantSlot]).Name + " rolled " + mNextAddProps.Count + " properties for " + row.Price + " and " + row.ZhenQi + " ZhenQi");
                SendDatabase(new List<KeyValuePair<string, long>> { new KeyValuePair<string, long>("USER:ZHENQI", c.ZhenQi) });
                SyncPolish();
            }

            /// <summary>ITEM:ENCHANT_REPLACE: the pending roll becomes the work item's additional properties.</summary>
            public void OnEnchantReplace(ref BitMemStream m)
            {
                Character c = Playing;
                if (c == null) return;
                if (EnchantWork() == null || mNextAddProps == null)
                {
                    Log("#" + Id + " ITEM:ENCHANT_REPLACE: refused (nothing rolled)");
                    return;
                }
                c.AddProps[mEnchantSlot] = mNextAddProps;
                mNextAddProps = null;
                Accounts.Shared.Changed();
                Log("#" + Id + " ITEM:ENCHANT_REPLACE: " + RowOf(c.Items[mEnchantSlot]).Name + " keeps " + c.AddProps[mEnchantSlot].Count + " properties");
                SyncPolish();
            }

            /// <summary>A move in the evaluate bag; a move drops the pending roll.</summary>
            bool OnEvaluateSwap(int srcIdx, int dstIdx)
            {
                EnsureItems(Playing);
                if (!RollSwap("evaluate", srcIdx, dstIdx, RollList(mEvaluateSlot), ref mEvaluateSlot)) return true;
                mNextStaticProps = null;
                SyncPolish();
                return true;
            }

            /// <summary>ITEM:EVALUATE: rolls the work item's static properties for its row's money, ZhenQi and stones;
            /// they wait in NEXT until a replace.</summary>
            public void OnEvaluate(ref BitMemStream m)
            {
                Character c = Playing;
                if (c == null) return;
                EnsureItems(c);
                EnchantRow row = EvaluateWork();
                if (!PayRoll("ITEM:EVALUATE", row)) return;
                int itemClass = RowOf(c.Items[mEvaluateSlot]).Class;
                List<int> ids = new List<int>();
                for (int i = 0; i < CharacteristicCount; i++) ids.Add(i);
                mNextStaticProps = new List<long>();
                for (int i = 0; i < row.Props && i < StaticPropCount && ids.Count > 0; i++)
                {
                    int index = ids[mRoll.Next(ids.Count)];
                    ids.Remove(index);
                    mNextStaticProps.Add(StaticPropBin(index, 1 + mRoll.Next(row.MaxValue + 5 * itemClass)));
                }
                Accounts.Shared.Changed();
                Log("#" + Id + " ITEM:EVALUATE: " + RowOf(c.Items[mEvaluateSlot]).Name + " rolled " + mNextStaticProps.Count + " properties for " + row.Price + " and " + row.ZhenQi + " ZhenQi");
                SendDatabase(new List<KeyValuePair<string, long>> { new KeyValuePair<string, long>("USER:ZHENQI", c.ZhenQi) });
                SyncPolish();
            }

            /// <summary>ITEM:EVALUATE_REPLACE: the pending roll becomes the work item's static properties.</summary>
            public void OnEvaluateReplace(ref BitMemStream m)
            {
                Character c = Playing;
                if (c == null) return;
                if (EvaluateWork() == null || mNextStaticProps == null)
                {
                    Log("#" + Id + " ITEM:EVALUATE_REPLACE: refused (nothing rolled)");
                    return;
                }
                c.StaticProps[mEvaluateSlot] = mNextStaticProps;
                mNextStaticProps = null;
                Accounts.Shared.Changed();
                Log("#" + Id + " ITEM:EVALUATE_REPLACE: " + RowOf(c.Items[mEvaluateSlot]).Name + " keeps " + c.StaticProps[mEvaluateSlot].Count + " properties");
                SyncPolish();
            }

            /// <summary>ITEM:LEGACY: the old item's vitalize level goes to the new item (which keeps the higher of the
            /// two) for the price; the old item is back at level 0.</summary>
            public void OnLegacy(ref BitMemStream m)
            {
                Character c = Playing;
                if (c == null) return;
                EnsureItems(c);
                int oldSlot = mLegacySlots[0], newSlot = mLegacySlots[1];
                if (oldSlot >= Character.BagSlots || newSlot >= Character.BagSlots || c.Items[oldSlot] == null || c.Items[newSlot] == null)
                {
                    Log("#" + Id + " ITEM:LEGACY: refused (two items are needed)");
                    return;
                }
                int level = VitalizeLevel(oldSlot);
                long price = (long)level * LegacyPricePerLevel;
                if (level == 0)
                {
                    Log("#" + Id + " ITEM:LEGACY: refused (the old item has no vitalize level)");
                    SendMessageKey("LEGACY_NO_LEVEL");
                    return;
                }
                if (Money(T3MoneyType.BOUND_MONEY) < price)
                {
                    Log("#" + Id + " ITEM:LEGACY: refused (money " + Money(T3MoneyType.BOUND_MONEY) + " < " + price + ")");
                    SendMessageKey("MONEY_NOT_ENOUGH");
                    return;
                }
                c.VitalizeLevels.Remove(oldSlot);
                c.VitalizeLevels[newSlot] = Math.Max(level, VitalizeLevel(newSlot));
                Accounts.Shared.Changed();
                Log("#" + Id + " ITEM:LEGACY: level " + level + " from " + RowOf(c.Items[oldSlot]).Name + " to " + RowOf(c.Items[newSlot]).Name + " for " + price);
                if (price > 0) TakeMoney(T3MoneyType.BOUND_MONEY, price);
                SyncPolish();
            }

            /// <summary>ITEM:DISINTEGRATE: the placed items go for their rows' money; their ZhenQi and materials come in.</summary>
            public void OnDisintegrate(ref BitMemStream m)
            {
                Character c = Playing;
                if (c == null) return;
                EnsureItems(c);
                long price = 0;
                int zhenQi = 0, count = 0;
                List<DisintegrateRow> rows = new List<DisintegrateRow>();
                for (int i = 0; i < Places; i++)
                {
                    int slot = mDisintegrateSlots[i];
                    DisintegrateRow row = slot < Character.BagSlots && c.Items[slot] != null ? DisintegrateRowOf(RowOf(c.Items[slot]).Class) : null;
                    if (row == null) continue;
                    rows.Add(row);
                    price += row.Price;
                    zhenQi += row.ZhenQi;
                    count++;
                }
                if (count == 0)
                {
                    Log("#" + Id + " ITEM:DISINTEGRATE: refused (nothing placed)");
                    return;
                }
                if (Money(T3MoneyType.BOUND_MONEY) < price)
                {
                    Log("#" + Id + " ITEM:DISINTEGRATE: refused (money " + Money(T3MoneyType.BOUND_MONEY) + " < " + price + ")");
                    SendMessageKey("MONEY_NOT_ENOUGH");
                    return;
                }
                for (int i = 0; i < Places; i++)
                {
                    int slot = mDisintegrateSlots[i];
                    mDisintegrateSlots[i] = Character.BagSlots;
                    int index = c.BagIndex.IndexOf(slot);
                    if (slot >= Character.BagSlots || index < 0) continue;
                    RemoveFromBag(c, index);
                    c.VitalizeLevels.Remove(slot);
                    c.AddProps.Remove(slot);
                    c.StaticProps.Remove(slot);
                }
                c.ZhenQi += (uint)zhenQi;
                TakeMoney(T3MoneyType.BOUND_MONEY, price);
                foreach (DisintegrateRow row in rows)
                {
                    ItemRow material = ItemRowByName(row.Material);
                    if (material != null) GiveItem(material.Id, row.Count);
                }
                Accounts.Shared.Changed();
                Log("#" + Id + " ITEM:DISINTEGRATE: " + count + " items for " + price + " silver, ZhenQi +" + zhenQi);
                SendDatabase(new List<KeyValuePair<string, long>> { new KeyValuePair<string, long>("USER:ZHENQI", c.ZhenQi) });
                SyncItems();
                SyncPolish();
                BitMemStream info = Body("ITEM:ENCHANT_INFO");
                int type = 20;
                info.Serial(ref type);
                info.Serial(ref count);
                info.Serial(ref zhenQi);
                Send(info);
            }

            /// <summary>ITEM:SELECT_DESIGNER (int designer list index): the designer to compose from.</summary>
            public void OnSelectDesigner(ref BitMemStream m)
            {
                int index = 0;
                m.Serial(ref index);
                if (Playing == null) return;
                EnsureItems(Playing);
                if (index < 0 || index >= DesignerList().Count)
                {
                    Log("#" + Id + " ITEM:SELECT_DESIGNER " + index + ": refused (no such designer)");
                    return;
                }
                mDesignerIndex = index;
                Log("#" + Id + " ITEM:SELECT_DESIGNER " + index + ": " + CombineWork().Designer);
                SyncPolish();
            }

            /// <summary>ITEM:COMPOSE: the selected designer, its recipe's money and materials go; its target comes into the bag.</summary>
            public void OnCompose(ref BitMemStream m)
            {
                Character c = Playing;
                if (c == null) return;
                EnsureItems(c);
                CombineRow row = CombineWork();
                ItemRow target = row != null ? ItemRowByName(row.Target) : null;
                string refused = null;
                if (row == null || target == null) refused = "no designer selected";
                else if (Money((T3MoneyType)row.MoneyType) < row.Price)
                {
                    refused = "money " + Money((T3MoneyType)row.MoneyType) + " < " + row.Price;
                    SendMessageKey("MONEY_NOT_ENOUGH");
                }
                else
                    foreach (KeyValuePair<string, int> mat in row.Materials)
                    {
                        ItemRow r = ItemRowByName(mat.Key);
                        if (r == null || CountItem(r.Id) < mat.Value) refused = mat.Key + " " + (r != null ? CountItem(r.Id) : 0) + " < " + mat.Value;
                    }
                if (refused != null)
                {
                    Log("#" + Id + " ITEM:COMPOSE: refused (" + refused + ")");
                    return;
                }
                ItemRow designer = ItemRowByName(row.Designer);
                if (!GiveItem(target.Id, 1))
                {
                    Log("#" + Id + " ITEM:COMPOSE: refused (no room in the bag)");
                    return;
                }
                TakeMoney((T3MoneyType)row.MoneyType, row.Price);
                foreach (KeyValuePair<string, int> mat in row.Materials) TakeItem(ItemRowByName(mat.Key).Id, mat.Value);
                TakeItem(designer.Id, 1);
                mDesignerIndex = 0;
                Accounts.Shared.Changed();
                Log("#" + Id + " ITEM:COMPOSE: " + row.Designer + " -> " + row.Target + " for " + row.Price);
                SyncItems();
                SyncPolish();
            }

            /// <summary>ITEM:VITALIZE_SELECT (int soul index): the soul to vitalize.</summary>
            public void OnVitalizeSelect(ref BitMemStream m)
            {
                int soul = 0;
                m.Serial(ref soul);
                if (Playing == null || soul < 0 || soul > 20) return;
                mSelectedSoul = soul;
                SyncPolish();
            }

            /// <summary>ITEM:VITALIZE (int soul index): raises the work item's level by one when the soul is the next
            /// one, the money and ZhenQi of the next level's row are there; takes them.</summary>
            public void OnVitalize(ref BitMemStream m)
            {
                int soul = 0;
                m.Serial(ref soul);
                Character c = Playing;
                if (c == null) return;
                EnsureItems(c);
                string refused = null;
                VitalizeRow next = null;
                int level = mVitalizeSlot < Character.BagSlots ? VitalizeLevel(mVitalizeSlot) : 0;
                if (mVitalizeSlot >= Character.BagSlots || c.Items[mVitalizeSlot] == null) refused = "no item in the work slot";
                else if (!VitalizeRows.TryGetValue(level + 1, out next)) refused = "level " + level + " is the last";
                else if (soul != level) refused = "soul " + soul + " is not the next one (" + level + ")";
                else if (Money((T3MoneyType)next.MoneyType) < next.Price)
                {
                    refused = "money " + Money((T3MoneyType)next.MoneyType) + " < " + next.Price;
                    SendMessageKey("MONEY_NOT_ENOUGH");
                }
                else if (c.ZhenQi < next.ZhenQi) refused = "ZhenQi " + c.ZhenQi + " < " + next.ZhenQi;
                if (refused != null)
                {
                    Log("#" + Id + " ITEM:VITALIZE " + soul + ": refused (" + refused + ")");
                    return;
                }
                TakeMoney((T3MoneyType)next.MoneyType, next.Price);
                c.ZhenQi -= (uint)next.ZhenQi;
                c.VitalizeLevels[mVitalizeSlot] = next.Level;
                mSelectedSoul = Math.Min(20, next.Level);
                Accounts.Shared.Changed();
                Log("#" + Id + " ITEM:VITALIZE " + soul + ": " + RowOf(c.Items[mVitalizeSlot]).Name + " -> level " + next.Level);
                SendDatabase(new List<KeyValuePair<string, long>> { new KeyValuePair<string, long>("USER:ZHENQI", c.ZhenQi) });
                SyncPolish();
            }
        }
    }
}
