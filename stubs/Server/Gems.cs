// Stand-in for the game server's gems (part of the stand-in server): each character's gem slots, 4 on each of the 12
// gear places (Common.TGemSlotType), kept on the Character and written to the GEMSLOT branch the client's
// GemSlotManager reads (GEMSLOT:GEMSLOTLISTk, k = type * 4 + index: TYPE, INDEX, ENABLE, SHEET). The rules are the
// client's: the gem rule sheet (data/src/sheets/other_gem_rule*.json: unlock (excavate) cost by slot index, inlay and
// removal cost by gem level, compose cost and count by the level made, the gem kinds each gear place takes) and the gem
// rows of the item sheets (ItemGem: kind, level, GemTarget = the gem a compose makes, value).
// Answers GEM:UNLOCK (byte type, byte index), GEM:ENCHASE (byte type, byte index, uint gem sheet), GEM:REMOVE (byte
// type, byte index) and GEM:COMPOSE (uint gem sheet, byte count): each checks its cost against the character's money
// and bag, takes it and writes the slots and the bag back. Refusals are message codes: GEM_FRONTLOCK (an earlier slot
// of the place is locked), GEM_SLOT_OPENED (already open), GEM_SLOT_LOCKED, GEM_SLOT_FULL, GEM_SLOT_EMPTY,
// GEM_TYPE_WRONG (the place takes no gem of that kind), GEM_NOT_ENOUGH (too few gems in the bag),
// GEM_MATERIAL_NOT_ENOUGH, GEM_NO_COMPOSE (no higher gem) and MONEY_NOT_ENOUGH.
// The slots go to the client with the player database of entering the world (EnterGems).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using FenteDex;
using ZenraLix;

namespace GameServer
{
    /// <summary>One gem slot of a character.</summary>
    public class GemSlotState
    {
        public bool Enable { get; set; }
        public uint Sheet { get; set; }
    }

    public partial class Character
    {
        /// <summary>The gem slots, type * 4 + index (null until the character first enters the world with gems).</summary>
        public List<GemSlotState> GemSlots { get; set; }
    }

    public static partial class GameService
    {
        internal const int GemPlaces = 12, GemSlotsPerPlace = 4, GemSlotBranches = 52;

        /// <summary>The gem part of an item row (ItemGem).</summary>
        internal class GemInfo
        {
            public int Kind, Level, Value;
            public string Target = "";
        }

        /// <summary>A cost row of the gem rule sheet (money type, cost, level or slot index, LingQi, material, count).</summary>
        internal class GemCost
        {
            public string MoneyType = "", Material = "";
            public int Cost, Key, LingQi, Count;
        }

        internal static readonly Dictionary<uint, GemInfo> Gems = new Dictionary<uint, GemInfo>();
        internal static readonly List<GemCost> GemCompose = new List<GemCost>(), GemExcavate = new List<GemCost>(),
            GemEnchase = new List<GemCost>(), GemRemove = new List<GemCost>();
        internal static readonly Dictionary<int, List<int>> GemKinds = new Dictionary<int, List<int>>();

        static void RegisterGems(string dataRoot)
        {
            LoadGemRules(Path.Combine(dataRoot, "src", "sheets"));
            Messages.SetDelegate("GEM:UNLOCK", (ref BitMemStream m) => Current.OnGemUnlock(ref m));
            Messages.SetDelegate("GEM:ENCHASE", (ref BitMemStream m) => Current.OnGemEnchase(ref m));
            Messages.SetDelegate("GEM:REMOVE", (ref BitMemStream m) => Current.OnGemRemove(ref m));
            Messages.SetDelegate("GEM:COMPOSE", (ref BitMemStream m) => Current.OnGemCompose(ref m));
        }

        static void LoadGemRules(string dir)
        {
            Gems.Clear(); GemCompose.Clear(); GemExcavate.Clear(); GemEnchase.Clear(); GemRemove.Clear(); GemKinds.Clear();
            if (!Directory.Exists(dir)) return;
            foreach (string f in Directory.GetFiles(dir, "sitem_*.json"))
            {
                JsonArray records = JsonNode.Parse(File.ReadAllText(f))["records"] as JsonArray;
                if (records == null) continue;
                foreach (JsonNode r in records)
                {
                    JsonNode gem = Field(r["fields"], "ItemGem");
                    if (gem == null) continue;
                    Gems[(uint)r["id"]] = new GemInfo
                    {
                        Kind = (int)Field(gem, "GemType"), Level = (int)Field(gem, "GemLevel"),
                        Target = (string)Field(gem, "GemTarget") ?? "", Value = (int)Field(gem, "GemValue"),
                    };
                }
            }
            foreach (string f in Directory.GetFiles(dir, "other_gem_rule*.json"))
            {
                JsonArray records = JsonNode.Parse(File.ReadAllText(f))["records"] as JsonArray;
                if (records == null) continue;
                foreach (JsonNode r in records)
                {
                    JsonNode fields = r["fields"];
                    ReadGemCosts(Field(fields, "GemComposeList"), GemCompose, "Level");
                    ReadGemCosts(Field(fields, "GemExcavateList"), GemExcavate, "Index");
                    ReadGemCosts(Field(fields, "GemEnchaseList"), GemEnchase, "Level");
                    ReadGemCosts(Field(fields, "GemRemoveList"), GemRemove, "Level");
                    if (Field(fields, "GemLocationList") is JsonArray places)
                        foreach (JsonNode p in places)
                        {
                            JsonNode row = p["row"];
                            List<int> kinds = new List<int>();
                            if (Field(row, "GemTypeList") is JsonArray list)
                                foreach (JsonNode k in list) kinds.Add((int)k["i32"]);
                            GemKinds[(int)Field(row, "GemSlotType")] = kinds;
                        }
                }
            }
        }

        static void ReadGemCosts(JsonNode list, List<GemCost> into, string key)
        {
            if (!(list is JsonArray rows)) return;
            foreach (JsonNode r in rows)
            {
                JsonNode row = r["row"];
                JsonNode count = Field(row, "MaterialCount") ?? Field(row, "Count");
                into.Add(new GemCost
                {
                    MoneyType = (string)Field(row, "MoneyType") ?? "", Cost = (int)Field(row, "Cost"), Key = (int)Field(row, key),
                    LingQi = Field(row, "LingQi") != null ? (int)Field(row, "LingQi") : 0,
                    Material = (string)Field(row, "Material") ?? "", Count = count != null ? (int)count : 0,
                });
            }
        }

        /// <summary>The first row whose level (or slot index) is key, as the client's GemRuleSheet finds it.</summary>
        internal static GemCost GemCostOf(List<GemCost> rows, int key)
        {
            return rows.Find(r => r.Key == key);
        }

        /// <summary>The money a rule row's MoneyType names (UIGemPanel.GetMoneyImage's names).</summary>
        internal static T3MoneyType GemMoney(string moneyType)
        {
            switch (moneyType)
            {
                case "UnboundMoney": return T3MoneyType.UNBOUND_MONEY;
                case "BoundYuanbao": return T3MoneyType.BOUND_YUANBAO;
                case "UnboundYuanbao": return T3MoneyType.UNBOUND_YUANBAO;
                default: return T3MoneyType.BOUND_MONEY;
            }
        }

        internal partial class Session
        {
            readonly Dictionary<string, long> mGemLeaves = new Dictionary<string, long>();

            static List<GemSlotState> GemSlotsOf(Character c)
            {
                if (c.GemSlots == null || c.GemSlots.Count != GemPlaces * GemSlotsPerPlace)
                {
                    c.GemSlots = new List<GemSlotState>();
                    for (int i = 0; i < GemPlaces * GemSlotsPerPlace; i++) c.GemSlots.Add(new GemSlotState());
                }
                return c.GemSlots;
            }

            /// <summary>Another character's holes (GEM:OBOTHER in Items.cs) from its gem slots.</summary>
            static partial void GemHolesOf(Character c, List<uint[]> holes)
            {
                List<GemSlotState> slots = GemSlotsOf(c);
                foreach (uint[] h in holes)
                {
                    GemSlotState s = slots[(int)(h[0] * GemSlotsPerPlace + h[1])];
                    h[2] = s.Enable ? 1u : 0u;
                    h[3] = s.Sheet;
                }
            }

            static List<KeyValuePair<string, long>> GemLeaves(Character c)
            {
                List<KeyValuePair<string, long>> v = new List<KeyValuePair<string, long>>();
                List<GemSlotState> slots = GemSlotsOf(c);
                for (int k = 0; k < slots.Count; k++)
                {
                    string p = "GEMSLOT:GEMSLOTLIST" + k + ":";
                    v.Add(new KeyValuePair<string, long>(p + "TYPE", k / GemSlotsPerPlace));
                    v.Add(new KeyValuePair<string, long>(p + "INDEX", k % GemSlotsPerPlace));
                    v.Add(new KeyValuePair<string, long>(p + "SHEET", slots[k].Sheet));
                    v.Add(new KeyValuePair<string, long>(p + "ENABLE", slots[k].Enable ? 1 : 0));
                }
                return v;
            }

            partial void EnterGems(List<KeyValuePair<string, long>> values)
            {
                mGemLeaves.Clear();
                values.AddRange(Changed(mGemLeaves, GemLeaves(Playing)));
            }

            /// <summary>Writes the gem slot leaves that changed (DB_UPD_PLR).</summary>
            void SyncGems()
            {
                List<KeyValuePair<string, long>> changed = Changed(mGemLeaves, GemLeaves(Playing));
                if (changed.Count > 0) SendDatabase(changed);
            }

            /// <summary>The slot a request names, or null (logged) when there is none.</summary>
            GemSlotState GemSlotAt(string what, byte type, byte index)
            {
                if (Playing == null || type >= GemPlaces || index >= GemSlotsPerPlace)
                {
                    Log("#" + Id + " " + what + " " + type + "/" + index + ": no such slot (not answered)");
                    return null;
                }
                return GemSlotsOf(Playing)[type * GemSlotsPerPlace + index];
            }

            bool PayGemCost(GemCost cost)
            {
                if (Money(GemMoney(cost.MoneyType)) < cost.Cost || (cost.LingQi > 0 && LingQi() < cost.LingQi))
                {
                    SendMessageKey("MONEY_NOT_ENOUGH");
                    return false;
                }
                return true;
            }

            void TakeGemCost(GemCost cost)
            {
                TakeMoney(GemMoney(cost.MoneyType), cost.Cost);
                if (cost.LingQi > 0) TakeLingQi(cost.LingQi);
            }

            /// <summary>GEM:UNLOCK: opens a slot when the ones before it are open, for the excavate row of index + 1.</summary>
            public void OnGemUnlock(ref BitMemStream m)
            {
                byte type = 0, index = 0;
                m.Serial(ref type);
                m.Serial(ref index);
                GemSlotState slot = GemSlotAt("GEM:UNLOCK", type, index);
                if (slot == null) return;
                if (slot.Enable) { SendMessageKey("GEM_SLOT_OPENED"); return; }
                for (int i = 0; i < index; i++)
                    if (!GemSlotsOf(Playing)[type * GemSlotsPerPlace + i].Enable) { SendMessageKey("GEM_FRONTLOCK"); return; }
                GemCost cost = GemCostOf(GemExcavate, index + 1);
                if (cost == null) { Log("#" + Id + " GEM:UNLOCK " + type + "/" + index + ": no excavate row (not answered)"); return; }
                ItemRow material = cost.Material.Length > 0 ? ItemRowByName(cost.Material) : null;
                if (material != null && CountItem(material.Id) < cost.Count) { SendMessageKey("GEM_MATERIAL_NOT_ENOUGH"); return; }
                if (!PayGemCost(cost)) return;
                if (material != null) TakeItem(material.Id, cost.Count);
                TakeGemCost(cost);
                slot.Enable = true;
                Log("#" + Id + " GEM:UNLOCK " + type + "/" + index + " opened");
                SyncGems();
            }

            /// <summary>GEM:ENCHASE: puts a gem of the bag into an open empty slot whose place takes its kind.</summary>
            public void OnGemEnchase(ref BitMemStream m)
            {
                byte type = 0, index = 0;
                uint sheet = 0;
                m.Serial(ref type);
                m.Serial(ref index);
                m.Serial(ref sheet);
                GemSlotState slot = GemSlotAt("GEM:ENCHASE", type, index);
                if (slot == null) return;
                GemInfo gem;
                if (!Gems.TryGetValue(sheet, out gem)) { Log("#" + Id + " GEM:ENCHASE sheet " + sheet + " is no gem (not answered)"); return; }
                if (!slot.Enable) { SendMessageKey("GEM_SLOT_LOCKED"); return; }
                if (slot.Sheet != 0) { SendMessageKey("GEM_SLOT_FULL"); return; }
                List<int> kinds;
                if (!GemKinds.TryGetValue(type, out kinds) || !kinds.Contains(gem.Kind)) { SendMessageKey("GEM_TYPE_WRONG"); return; }
                if (CountItem(sheet) < 1) { SendMessageKey("GEM_NOT_ENOUGH"); return; }
                GemCost cost = GemCostOf(GemEnchase, gem.Level);
                if (cost == null) { Log("#" + Id + " GEM:ENCHASE level " + gem.Level + ": no row (not answered)"); return; }
                if (!PayGemCost(cost)) return;
                TakeItem(sheet, 1);
                TakeGemCost(cost);
                slot.Sheet = sheet;
                Log("#" + Id + " GEM:ENCHASE " + type + "/" + index + " <- " + sheet);
                SyncGems();
            }

            /// <summary>GEM:REMOVE: takes the gem out of a slot into the bag, for the remove row of its level.</summary>
            public void OnGemRemove(ref BitMemStream m)
            {
                byte type = 0, index = 0;
                m.Serial(ref type);
                m.Serial(ref index);
                GemSlotState slot = GemSlotAt("GEM:REMOVE", type, index);
                if (slot == null) return;
                GemInfo gem;
                if (slot.Sheet == 0 || !Gems.TryGetValue(slot.Sheet, out gem)) { SendMessageKey("GEM_SLOT_EMPTY"); return; }
                GemCost cost = GemCostOf(GemRemove, gem.Level);
                if (cost == null) { Log("#" + Id + " GEM:REMOVE level " + gem.Level + ": no row (not answered)"); return; }
                if (!PayGemCost(cost)) return;
                if (!GiveItem(slot.Sheet, 1)) return;
                TakeGemCost(cost);
                Log("#" + Id + " GEM:REMOVE " + type + "/" + index + " -> " + slot.Sheet);
                slot.Sheet = 0;
                SyncGems();
            }

            /// <summary>GEM:COMPOSE: count times, the compose row's MaterialCount gems of one sheet make one of its
            /// GemTarget.</summary>
            public void OnGemCompose(ref BitMemStream m)
            {
                uint sheet = 0;
                byte count = 0;
                m.Serial(ref sheet);
                m.Serial(ref count);
                if (Playing == null) return;
                GemInfo gem;
                if (!Gems.TryGetValue(sheet, out gem)) { Log("#" + Id + " GEM:COMPOSE sheet " + sheet + " is no gem (not answered)"); return; }
                ItemRow target = gem.Target.Length > 0 ? ItemRowByName(gem.Target) : null;
                GemCost cost = GemCostOf(GemCompose, gem.Level + 1);
                if (target == null || cost == null || count == 0) { SendMessageKey("GEM_NO_COMPOSE"); return; }
                if (CountItem(sheet) < cost.Count * count) { SendMessageKey("GEM_NOT_ENOUGH"); return; }
                GemCost total = new GemCost { MoneyType = cost.MoneyType, Cost = cost.Cost * count, LingQi = cost.LingQi * count };
                if (!PayGemCost(total)) return;
                TakeItem(sheet, cost.Count * count);
                if (!GiveItem(target.Id, count))
                {
                    GiveItem(sheet, cost.Count * count);
                    return;
                }
                TakeGemCost(total);
                Log("#" + Id + " GEM:COMPOSE " + cost.Count * count + " x " + sheet + " -> " + count + " x " + target.Id);
            }
        }
    }
}
