// Stand-in for the game server's items (part of the stand-in server): the item rows (read from the sheet sources
// data/src/sheets/sitem_*.json, the rows the client reads), each character's bag, equipment, hands and money, kept on
// the Character and written to the player database branches the client views read (INVENTORY:BAG:n:*, BAG_INDEX,
// EQUIP, HAND :INDEX_IN_BAG, the money leaves INVENTORY:BOUND_MONEY..., CHARACTER_INFO:CHARACTERISTICSn and
// BATTLE_PROPERTYn, SPECIALPROPERTY:FORCEn/FENDFORCEn, USER:BATTLE_SCORE). A new character gets a starting bag of
// rows. Answers ITEM:SWAP (move, equip, unequip), ITEM:USE_ITEM, ITEM:TIDY, BOTCHAT:SELL (price from the row),
// ITEM_INFO:GET (another player's item into the asker's INVENTORY:TEMP), ITEM_INFO:CH_GET (another player's character
// sheet, CH_SET; the character id is the role id), GEM:OBOTHER (another character's gem holes, SENDGEM); ITEM:PICK is
// the world's.
// Sends EQUIP_SUGGEST:ADD_EQUIP when a better item than the equipped one arrives in the bag (GiveItem). The client
// tells the player of a gained item itself (GEADDITEM when a bag slot's sheet appears and is not flagged loaded).
// After a write, the polish work bags follow (Polish.cs SyncPolish).
// API for the other domains (called with the session whose character it is):
//   session.GiveItem(sheetId, count) / TakeItem(sheetId, count) / CountItem(sheetId)
//   session.AddMoney(T3MoneyType, n) / TakeMoney(T3MoneyType, n) / Money(T3MoneyType)
//   session.SyncItems() writes the changed branches back (the calls above do it themselves).
//   From outside a handler: GameService.GiveItem(account, sheetId, count), CountItem(character, sheetId),
//   Worn(character, inventory, index), Attributes(character, ...).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using FenteDex;
using ZenraLix;

namespace GameServer
{
    /// <summary>One item row of the sheet sources (ItemBasic and the name of ItemClient).</summary>
    public class ItemRow
    {
        public uint Id;
        public string Name = "";
        public string UIName = "";
        public int Type;
        public int Class;
        public string Role = "";
        public int MinLevel;
        public int Stack = 1;
        public bool Saleable;
        public int SellPrice;
        public int PurchasePrice;
        public string MoneyType = "";
        public string BindType = "None";
        public List<string> Slots = new List<string>();

        // Common.TItemType: weapons 4-7, armour and jewels 8-21, fashion 31-34.
        public bool IsWeapon { get { return Type >= 4 && Type <= 7; } }
        public bool IsEquipment { get { return IsWeapon || (Type >= 8 && Type <= 21) || (Type >= 31 && Type <= 34); } }
        public bool Bound { get { return BindType != "None" && BindType != ""; } }
        /// <summary>The battle score (the item's WEIGHT leaf): ten times the sell price for equipment, so that the
        /// client's price (weight / ItemSellFactor) is the row's.</summary>
        public int Weight { get { return IsEquipment ? SellPrice * 10 : 0; } }
    }

    /// <summary>One bag slot's item.</summary>
    public class ItemStack
    {
        public uint Sheet { get; set; }
        public int Quantity { get; set; }
        public bool Bound { get; set; }
        /// <summary>In the bag when the character entered the world (written as the loaded-from-database flag, the
        /// LOADED_FROM_DB leaf GameItem reads it from): such items are not news to the client.</summary>
        [System.Text.Json.Serialization.JsonIgnore] public bool Loaded { get; set; }
    }

    public partial class Character
    {
        public const int BagSlots = 120, BagIndexCount = 90, EquipCount = 23, HandCount = 2;

        /// <summary>The items (INVENTORY:BAG), null where empty; the bag, equipment and hands hold slot numbers.</summary>
        public List<ItemStack> Items { get; set; }
        public List<int> BagIndex { get; set; }
        public List<int> Equip { get; set; }
        public List<int> Hand { get; set; }
        /// <summary>T3MoneyType order: BOUND_MONEY, UNBOUND_MONEY, BOUND_YUANBAO, UNBOUND_YUANBAO.</summary>
        public List<long> Money { get; set; }
    }

    public static partial class GameService
    {
        public static readonly Dictionary<uint, ItemRow> ItemRows = new Dictionary<uint, ItemRow>();

        /// <summary>The row of a sheet name ("iron_ore.sitem" or "iron_ore").</summary>
        public static ItemRow ItemRowByName(string name)
        {
            if (!name.EndsWith(".sitem")) name += ".sitem";
            foreach (ItemRow r in ItemRows.Values) if (r.Name == name) return r;
            return null;
        }

        /// <summary>Gives an item to the character an account plays (from outside a handler: the server console, tests);
        /// false when the account is not in the world or the bag has no room.</summary>
        public static bool GiveItem(string account, uint sheetId, int count)
        {
            Account a = Accounts.Shared.Find(account);
            if (a == null) return false;
            lock (sLock)
            {
                foreach (Session s in SessionsOf(a)) if (s.Playing != null) return s.GiveItem(sheetId, count);
            }
            return false;
        }

        /// <summary>How many of an item row a character's bag holds (equipped items not counted).</summary>
        public static int CountItem(Character c, uint sheetId)
        {
            int n = 0;
            if (c.Items == null) return n;
            foreach (int slot in c.BagIndex)
                if (slot < Character.BagSlots && c.Items[slot] != null && c.Items[slot].Sheet == sheetId) n += c.Items[slot].Quantity;
            return n;
        }

        /// <summary>The row of what a character wears in an equipment place (Common.TInventory Handling 0 / Equipment 1).</summary>
        public static ItemRow Worn(Character c, int inventory, int index)
        {
            List<int> place = inventory == InvHand ? c.Hand : c.Equip;
            if (place == null || place[index] >= Character.BagSlots) return null;
            ItemRow row;
            return c.Items[place[index]] != null && ItemRows.TryGetValue(c.Items[place[index]].Sheet, out row) ? row : null;
        }

        /// <summary>The attributes from the level and the equipped items: five characteristics (constitution,
        /// energy, strength, intellect, dexterity) grow by 2 a level; the battle properties (Common.BattlePropertyType
        /// order) from them, weapons adding attack and armour defence by their battle score; the battle score is
        /// the level's plus the equipped items'.</summary>
        public static void Attributes(Character c, out int[] characteristics, out int[] battle, out int score)
        {
            int level = (int)c.Level;
            characteristics = new int[5];
            for (int i = 0; i < 5; i++) characteristics[i] = 5 + 2 * level;
            int weaponWeight = 0, armourWeight = 0;
            foreach (int slot in c.Hand) { ItemRow r = slot < Character.BagSlots ? RowOfStack(c.Items[slot]) : null; if (r != null) weaponWeight += r.Weight; }
            foreach (int slot in c.Equip) { ItemRow r = slot < Character.BagSlots ? RowOfStack(c.Items[slot]) : null; if (r != null) armourWeight += r.Weight; }
            int str = characteristics[2], intl = characteristics[3], dex = characteristics[4];
            battle = new int[15];
            battle[0] = str * 2 + weaponWeight / 2;       // PhyMax
            battle[1] = intl * 2 + weaponWeight / 2;      // MagMax
            battle[2] = str + weaponWeight / 4;           // PhyMin
            battle[3] = intl + weaponWeight / 4;          // MagMin
            battle[4] = characteristics[0] + armourWeight / 2; // PhyDef
            battle[5] = characteristics[1] + armourWeight / 2; // MagDef
            battle[6] = dex; battle[7] = dex;             // dodge
            battle[8] = dex; battle[9] = dex;             // accuracy
            battle[10] = level; battle[11] = level;       // crit
            battle[12] = level; battle[13] = level;       // break, parry
            battle[14] = 0;
            score = 10 * level + weaponWeight + armourWeight;
        }

        /// <summary>The special properties (CHARACTER_INFO:SPECIALPROPERTY, Common.SpecialPropertyType): the force of
        /// each of the 18 states grows with the level, each state at its own rate (1 to 4 a level), plus a tenth of the
        /// worn weapons' battle score; the resistance (FendForce) likewise (1 to 3 a level) with the worn armour's.</summary>
        public static void SpecialProperties(Character c, out int[] force, out int[] fendForce)
        {
            int level = (int)c.Level, weaponWeight = 0, armourWeight = 0;
            foreach (int slot in c.Hand) { ItemRow r = slot < Character.BagSlots ? RowOfStack(c.Items[slot]) : null; if (r != null) weaponWeight += r.Weight; }
            foreach (int slot in c.Equip) { ItemRow r = slot < Character.BagSlots ? RowOfStack(c.Items[slot]) : null; if (r != null) armourWeight += r.Weight; }
            force = new int[18];
            fendForce = new int[18];
            for (int s = 0; s < 18; s++)
            {
                force[s] = level * (1 + s % 4) + weaponWeight / 10;
                fendForce[s] = level * (1 + s % 3) + armourWeight / 10;
            }
        }

        static ItemRow RowOfStack(ItemStack s)
        {
            ItemRow row;
            return s != null && ItemRows.TryGetValue(s.Sheet, out row) ? row : null;
        }

        /// <summary>The starting bag of a new character: row name and count.</summary>
        static readonly string[][] StartingBag =
        {
            new[] { "iron_sword", "1" }, new[] { "leather_cap", "1" },
            new[] { "chain_mail", "1" }, new[] { "small_heal_potion", "5" }, new[] { "small_mana_potion", "5" },
            new[] { "spring_water", "3" }, new[] { "rice_cake", "5" }, new[] { "great_heal_potion", "2" },
            new[] { "sword_manual", "1" }, new[] { "traveller_pack", "1" },
            new[] { "iron_ore", "12" }, new[] { "spirit_herb", "4" }, new[] { "spirit_herb", "3" },
        };
        static readonly string[] StartingGear = { "wooden_sword", "cloth_robe" };
        const long StartingMoney = 100;

        /// <summary>What the special pack (PickGiftItem) holds: row name and count.</summary>
        static readonly string[][] PackContents = { new[] { "spring_water", "2" }, new[] { "iron_ore", "3" } };

        static partial void RegisterItems(string dataRoot)
        {
            LoadItemRows(dataRoot);
            Messages.SetDelegate("ITEM:SWAP", (ref BitMemStream m) => Current.OnSwapItem(ref m));
            Messages.SetDelegate("ITEM:USE_ITEM", (ref BitMemStream m) => Current.OnUseItem(ref m));
            Messages.SetDelegate("ITEM:TIDY", (ref BitMemStream m) => Current.OnTidyItems(ref m));
            Messages.SetDelegate("BOTCHAT:SELL", (ref BitMemStream m) => Current.OnSellItem(ref m));
            Messages.SetDelegate("ITEM_INFO:GET", (ref BitMemStream m) => Current.OnItemInfoGet(ref m));
            Messages.SetDelegate("ITEM_INFO:CH_GET", (ref BitMemStream m) => Current.OnCharInfoGet(ref m));
            Messages.SetDelegate("GEM:OBOTHER", (ref BitMemStream m) => Current.OnGemsOfOther(ref m));
        }

        static void LoadItemRows(string dataRoot)
        {
            ItemRows.Clear();
            string dir = Path.Combine(dataRoot, "src", "sheets");
            if (!Directory.Exists(dir)) return;
            foreach (string f in Directory.GetFiles(dir, "sitem_*.json"))
            {
                JsonArray records = JsonNode.Parse(File.ReadAllText(f))["records"] as JsonArray;
                if (records == null) continue;
                foreach (JsonNode r in records)
                {
                    ItemRow row = ReadItemRow(r);
                    if (row != null) ItemRows[row.Id] = row;
                }
            }
        }

        // The value of the field named name ("type:Name") in a field list.
        static JsonNode Field(JsonNode fields, string name)
        {
            if (!(fields is JsonArray list)) return null;
            foreach (JsonNode f in list)
                foreach (KeyValuePair<string, JsonNode> kv in f.AsObject())
                    if (kv.Key.EndsWith(":" + name)) return kv.Value;
            return null;
        }

        static ItemRow ReadItemRow(JsonNode r)
        {
            string path = (string)r["path"];
            if (path == null || !path.EndsWith(".sitem")) return null;
            JsonNode basic = Field(r["fields"], "ItemBasic");
            if (basic == null) return null;
            ItemRow row = new ItemRow
            {
                Id = (uint)r["id"],
                Name = path,
                Type = (int)Field(basic, "ItemType"),
                Class = (int)Field(basic, "ItemClass"),
                Role = (string)Field(basic, "Role") ?? "",
                MinLevel = (int)Field(basic, "UserMinLevel"),
                Stack = Math.Max(1, (int)Field(basic, "Stackable")),
                Saleable = string.Equals((string)Field(basic, "Saleable"), "true", StringComparison.OrdinalIgnoreCase),
                SellPrice = (int)Field(basic, "SellPrice"),
                PurchasePrice = (int)Field(basic, "PurchasePrice"),
                MoneyType = (string)Field(basic, "PurchaseMoneyType") ?? "",
                BindType = (string)Field(basic, "BindType") ?? "None",
            };
            JsonNode equip = Field(basic, "ItemEquipInfo");
            JsonNode slots = equip == null ? null : Field(equip, "ItemEquipInfo");
            if (slots is JsonArray a)
                foreach (JsonNode s in a) foreach (KeyValuePair<string, JsonNode> kv in s.AsObject()) row.Slots.Add((string)kv.Value);
            JsonNode client = Field(r["fields"], "ItemClient");
            if (client != null) row.UIName = (string)Field(client, "UIName") ?? "";
            return row;
        }

        /// <summary>The equipment places an item row may go to: (Common.TInventory Handling 0 / Equipment 1, index).</summary>
        internal static List<KeyValuePair<int, int>> EquipPlaces(ItemRow row)
        {
            List<KeyValuePair<int, int>> places = new List<KeyValuePair<int, int>>();
            if (row == null || !row.IsEquipment) return places;
            foreach (string slot in row.Slots)
            {
                switch (slot.ToUpperInvariant())
                {
                    case "RIGHT_HAND": case "TWO_HANDS": places.Add(new KeyValuePair<int, int>(InvHand, 0)); break;
                    case "LEFT_HAND": places.Add(new KeyValuePair<int, int>(InvHand, 1)); break;
                    case "HEADDRESS": places.Add(new KeyValuePair<int, int>(InvEquip, 0)); break;
                    case "HEAD": places.Add(new KeyValuePair<int, int>(InvEquip, 1)); break;
                    case "FACE": places.Add(new KeyValuePair<int, int>(InvEquip, 2)); break;
                    case "NECKLACE": places.Add(new KeyValuePair<int, int>(InvEquip, 5)); break;
                    case "CHEST": places.Add(new KeyValuePair<int, int>(InvEquip, 6)); break;
                    case "ARMS": places.Add(new KeyValuePair<int, int>(InvEquip, 7)); break;
                    case "WRIST": places.Add(new KeyValuePair<int, int>(InvEquip, 8)); places.Add(new KeyValuePair<int, int>(InvEquip, 9)); break;
                    case "FINGERS": places.Add(new KeyValuePair<int, int>(InvEquip, 13)); places.Add(new KeyValuePair<int, int>(InvEquip, 14)); break;
                    case "LEGS": places.Add(new KeyValuePair<int, int>(InvEquip, 15)); break;
                    case "FEET": places.Add(new KeyValuePair<int, int>(InvEquip, 18)); break;
                    case "FASHION_HEADGEAR": places.Add(new KeyValuePair<int, int>(InvEquip, 19)); break;
                    case "FASHION_RAIMENT": places.Add(new KeyValuePair<int, int>(InvEquip, 20)); break;
                    case "FASHION_ARM": places.Add(new KeyValuePair<int, int>(InvEquip, 21)); break;
                    case "FASHION_WING": places.Add(new KeyValuePair<int, int>(InvEquip, 22)); break;
                }
            }
            return places;
        }

        // Common.TInventory values the client sends in ITEM:SWAP and BOTCHAT:SELL.
        internal const int InvHand = 0, InvEquip = 1, InvBag = 2;

        internal partial class Session
        {
            // The item leaves last written to this client (path -> value): SyncItems sends what differs.
            readonly Dictionary<string, long> mItemLeaves = new Dictionary<string, long>();

            /// <summary>Fills the starting bag once (a character made before the item model, or a new one).</summary>
            internal static void EnsureItems(Character c)
            {
                if (c.Items != null && c.Items.Count == Character.BagSlots) return;
                c.Items = new List<ItemStack>();
                for (int i = 0; i < Character.BagSlots; i++) c.Items.Add(null);
                c.BagIndex = Filled(Character.BagIndexCount);
                c.Equip = Filled(Character.EquipCount);
                c.Hand = Filled(Character.HandCount);
                c.Money = new List<long> { StartingMoney, 0, 0, 0 };
                foreach (string name in StartingGear)
                {
                    ItemRow row = ItemRowByName(name);
                    if (row == null) continue;
                    int slot = FreeSlot(c);
                    c.Items[slot] = new ItemStack { Sheet = row.Id, Quantity = 1, Bound = row.Bound };
                    KeyValuePair<int, int> place = EquipPlaces(row)[0];
                    Place(c, place.Key)[place.Value] = slot;
                }
                // Each entry its own stack (as loot would come), so that a tidy has stacks to join.
                for (int i = 0; i < StartingBag.Length; i++)
                {
                    ItemRow row = ItemRowByName(StartingBag[i][0]);
                    int slot = FreeSlot(c);
                    if (row == null || slot < 0) continue;
                    c.Items[slot] = new ItemStack { Sheet = row.Id, Quantity = Math.Min(row.Stack, int.Parse(StartingBag[i][1])), Bound = row.Bound };
                    c.BagIndex[i] = slot;
                }
            }

            static List<int> Filled(int count)
            {
                List<int> list = new List<int>();
                for (int i = 0; i < count; i++) list.Add(Character.BagSlots);
                return list;
            }

            static List<int> Place(Character c, int inventory)
            {
                switch (inventory)
                {
                    case InvHand: return c.Hand;
                    case InvEquip: return c.Equip;
                    case InvBag: return c.BagIndex;
                    default: return null;
                }
            }

            static int FreeSlot(Character c)
            {
                for (int i = 0; i < c.Items.Count; i++) if (c.Items[i] == null) return i;
                return -1;
            }

            static ItemRow RowOf(ItemStack s)
            {
                ItemRow row;
                return s != null && ItemRows.TryGetValue(s.Sheet, out row) ? row : null;
            }

            /// <summary>Puts count of a row into the bag: first onto stacks of it, then into empty bag places. The count
            /// that found no room.</summary>
            static int AddToBag(Character c, ItemRow row, int count)
            {
                foreach (int slot in c.BagIndex)
                {
                    if (count <= 0) break;
                    ItemStack s = slot < Character.BagSlots ? c.Items[slot] : null;
                    if (s == null || s.Sheet != row.Id || s.Quantity >= row.Stack) continue;
                    int n = Math.Min(count, row.Stack - s.Quantity);
                    s.Quantity += n;
                    count -= n;
                }
                for (int i = 0; i < c.BagIndex.Count && count > 0; i++)
                {
                    if (c.BagIndex[i] < Character.BagSlots) continue;
                    int slot = FreeSlot(c);
                    if (slot < 0) break;
                    int n = Math.Min(count, row.Stack);
                    c.Items[slot] = new ItemStack { Sheet = row.Id, Quantity = n, Bound = row.Bound };
                    c.BagIndex[i] = slot;
                    count -= n;
                }
                return count;
            }

            /// <summary>Room in the bag for count of a row.</summary>
            static bool HasRoom(Character c, ItemRow row, int count)
            {
                int room = 0;
                foreach (int slot in c.BagIndex)
                {
                    ItemStack s = slot < Character.BagSlots ? c.Items[slot] : null;
                    if (s == null) room += row.Stack;
                    else if (s.Sheet == row.Id) room += row.Stack - s.Quantity;
                }
                return room >= count;
            }

            // ---- the API for the other domains ----

            /// <summary>Gives count of an item row to the playing character's bag and writes the bag back; false (and
            /// nothing given) when the row is unknown or the bag has no room. The client is told of the gain (loot
            /// notice) and of a better piece of equipment.</summary>
            public bool GiveItem(uint sheetId, int count)
            {
                ItemRow row;
                if (Playing == null || count <= 0 || !ItemRows.TryGetValue(sheetId, out row)) return false;
                EnsureItems(Playing);
                if (!HasRoom(Playing, row, count))
                {
                    SendMessageKey("ITEM_BAG_FULL");
                    return false;
                }
                AddToBag(Playing, row, count);
                SyncItems();
                SuggestEquipment(row);
                return true;
            }

            /// <summary>Takes count of an item row out of the bag (equipped items stay); false (nothing taken) when the
            /// bag holds fewer.</summary>
            public bool TakeItem(uint sheetId, int count)
            {
                if (Playing == null || count <= 0 || CountItem(sheetId) < count) return false;
                Character c = Playing;
                for (int i = c.BagIndex.Count - 1; i >= 0 && count > 0; i--)
                {
                    int slot = c.BagIndex[i];
                    ItemStack s = slot < Character.BagSlots ? c.Items[slot] : null;
                    if (s == null || s.Sheet != sheetId) continue;
                    int n = Math.Min(count, s.Quantity);
                    s.Quantity -= n;
                    count -= n;
                    if (s.Quantity == 0) RemoveFromBag(c, i);
                }
                SyncItems();
                return true;
            }

            /// <summary>How many of an item row the bag holds.</summary>
            public int CountItem(uint sheetId)
            {
                if (Playing == null) return 0;
                EnsureItems(Playing);
                return GameService.CountItem(Playing, sheetId);
            }

            public long Money(T3MoneyType type)
            {
                if (Playing == null) return 0;
                EnsureItems(Playing);
                return Playing.Money[(int)type];
            }

            public void AddMoney(T3MoneyType type, long amount)
            {
                if (Playing == null || amount <= 0) return;
                EnsureItems(Playing);
                Playing.Money[(int)type] = Math.Min(uint.MaxValue, Playing.Money[(int)type] + amount);
                SyncItems();
            }

            /// <summary>Takes money; false (nothing taken) when the character has less.</summary>
            public bool TakeMoney(T3MoneyType type, long amount)
            {
                if (Playing == null || amount < 0) return false;
                EnsureItems(Playing);
                if (Playing.Money[(int)type] < amount) return false;
                Playing.Money[(int)type] -= amount;
                SyncItems();
                return true;
            }

            static void RemoveFromBag(Character c, int index)
            {
                int slot = c.BagIndex[index];
                if (slot < Character.BagSlots) c.Items[slot] = null;
                c.BagIndex[index] = Character.BagSlots;
            }

            /// <summary>A message code of phrase_messagecode shown by the client (STRING:MSG_KEY).</summary>
            public void SendMessageKey(string key)
            {
                BitMemStream body = Body("STRING:MSG_KEY");
                body.Serial(ref key);
                Send(body);
            }

            // ---- the database branches ----

            partial void EnterItems(List<KeyValuePair<string, long>> values)
            {
                EnsureItems(Playing);
                foreach (ItemStack s in Playing.Items) if (s != null) s.Loaded = true;
                mItemLeaves.Clear();
                foreach (KeyValuePair<string, long> kv in ItemLeaves(Playing))
                {
                    values.Add(kv);
                    mItemLeaves[kv.Key] = kv.Value;
                }
            }

            /// <summary>The leaves whose values differ from those last written (kept in sent); a leaf that is gone goes back to 0.</summary>
            static List<KeyValuePair<string, long>> Changed(Dictionary<string, long> sent, IEnumerable<KeyValuePair<string, long>> now)
            {
                List<KeyValuePair<string, long>> changed = new List<KeyValuePair<string, long>>();
                HashSet<string> seen = new HashSet<string>();
                foreach (KeyValuePair<string, long> kv in now)
                {
                    seen.Add(kv.Key);
                    long old;
                    if (!sent.TryGetValue(kv.Key, out old) || old != kv.Value) changed.Add(kv);
                    sent[kv.Key] = kv.Value;
                }
                foreach (string key in new List<string>(sent.Keys))
                {
                    if (seen.Contains(key)) continue;
                    if (sent[key] != 0) changed.Add(new KeyValuePair<string, long>(key, 0));
                    sent.Remove(key);
                }
                return changed;
            }

            /// <summary>Writes the item, money and attribute leaves that changed since the last write (DB_UPD_PLR).</summary>
            public void SyncItems()
            {
                if (Playing == null) return;
                List<KeyValuePair<string, long>> changed = Changed(mItemLeaves, ItemLeaves(Playing));
                if (changed.Count == 0) return;
                // An item's sheet goes last, so that the client's item reads its other leaves when it sees it change.
                changed.Sort((a, b) => (a.Key.EndsWith(":SHEET") ? 1 : 0).CompareTo(b.Key.EndsWith(":SHEET") ? 1 : 0));
                BitMemStream db = Body("DB_UPD_PLR");
                Database.WriteDelta(db, ServerTick, changed);
                Send(db);
                SyncPolish();
                SyncMedicine();
            }

            /// <summary>Every item leaf of a character: the slots that hold an item, the index views, the money and the
            /// attributes.</summary>
            static List<KeyValuePair<string, long>> ItemLeaves(Character c)
            {
                List<KeyValuePair<string, long>> v = new List<KeyValuePair<string, long>>();
                // NAMEID is the client's sort weight of the bag lists: the item's place in the bag.
                Dictionary<int, int> place = new Dictionary<int, int>();
                for (int i = 0; i < c.BagIndex.Count; i++) if (c.BagIndex[i] < Character.BagSlots) place[c.BagIndex[i]] = i + 1;
                for (int i = 0; i < c.Items.Count; i++)
                {
                    ItemStack s = c.Items[i];
                    if (s == null) continue;
                    int rank;
                    v.Add(new KeyValuePair<string, long>("INVENTORY:BAG:" + i + ":NAMEID", place.TryGetValue(i, out rank) ? rank : 0));
                    ItemRow row = RowOf(s);
                    string p = "INVENTORY:BAG:" + i + ":";
                    v.Add(new KeyValuePair<string, long>(p + "QUANTITY", s.Quantity));
                    v.Add(new KeyValuePair<string, long>(p + "PRICE", row != null ? row.SellPrice : 0));
                    v.Add(new KeyValuePair<string, long>(p + "WEIGHT", row != null ? row.Weight : 0));
                    v.Add(new KeyValuePair<string, long>(p + "RESALE_FLAG", s.Bound ? 1 : 0));
                    v.Add(new KeyValuePair<string, long>(p + "LOADED_FROM_DB", s.Loaded ? 1 : 0));
                    v.Add(new KeyValuePair<string, long>(p + "SHEET", s.Sheet));
                }
                for (int i = 0; i < c.BagIndex.Count; i++) v.Add(new KeyValuePair<string, long>("INVENTORY:BAG_INDEX:" + i + ":INDEX_IN_BAG", c.BagIndex[i]));
                for (int i = 0; i < c.Equip.Count; i++) v.Add(new KeyValuePair<string, long>("INVENTORY:EQUIP:" + i + ":INDEX_IN_BAG", c.Equip[i]));
                for (int i = 0; i < c.Hand.Count; i++) v.Add(new KeyValuePair<string, long>("INVENTORY:HAND:" + i + ":INDEX_IN_BAG", c.Hand[i]));
                string[] money = { "BOUND_MONEY", "UNBOUND_MONEY", "BOUND_YUANBAO", "UNBOUND_YUANBAO" };
                for (int i = 0; i < money.Length; i++) v.Add(new KeyValuePair<string, long>("INVENTORY:" + money[i], c.Money[i]));
                int[] characteristics, battle;
                int score;
                Attributes(c, out characteristics, out battle, out score);
                for (int i = 0; i < characteristics.Length; i++) v.Add(new KeyValuePair<string, long>("CHARACTER_INFO:CHARACTERISTICS" + i + ":VALUE", characteristics[i]));
                for (int i = 0; i < battle.Length; i++) v.Add(new KeyValuePair<string, long>("CHARACTER_INFO:BATTLE_PROPERTY" + i + ":VALUE", battle[i]));
                v.Add(new KeyValuePair<string, long>("USER:BATTLE_SCORE", score));
                int[] force, fendForce;
                SpecialProperties(c, out force, out fendForce);
                for (int i = 0; i < 16; i++) v.Add(new KeyValuePair<string, long>("CHARACTER_INFO:SPECIALPROPERTY:FORCE" + i + ":VALUE", force[i]));
                for (int i = 0; i < 18; i++) v.Add(new KeyValuePair<string, long>("CHARACTER_INFO:SPECIALPROPERTY:FENDFORCE" + i + ":VALUE", fendForce[i]));
                return v;
            }

            // ---- the client's requests ----

            /// <summary>ITEM:SWAP (ushort src inventory, src index, dst inventory, dst index): a move within the bag, an
            /// equip (bag to equipment or hand), an unequip (to the bag) or a swap between two equipment places.</summary>
            public void OnSwapItem(ref BitMemStream m)
            {
                ushort srcInv = 0, srcIdx = 0, dstInv = 0, dstIdx = 0;
                m.Serial(ref srcInv);
                m.Serial(ref srcIdx);
                m.Serial(ref dstInv);
                m.Serial(ref dstIdx);
                if (Playing == null) return;
                Character c = Playing;
                EnsureItems(c);
                if (OnPolishSwap(srcInv, srcIdx, dstInv, dstIdx)) return;
                List<int> src = Place(c, srcInv), dst = Place(c, dstInv);
                if (src == null || dst == null || srcIdx >= src.Count || dstIdx >= dst.Count)
                {
                    Log("#" + Id + " ITEM:SWAP " + srcInv + "/" + srcIdx + " -> " + dstInv + "/" + dstIdx + ": no such place (not answered)");
                    return;
                }
                int slot = src[srcIdx];
                if (slot >= Character.BagSlots || c.Items[slot] == null)
                {
                    Log("#" + Id + " ITEM:SWAP " + srcInv + "/" + srcIdx + ": empty");
                    return;
                }
                int other = dst[dstIdx];
                // What goes into an equipment place must fit it and the character's level.
                if (!Fits(c, slot, dstInv, dstIdx) || (other < Character.BagSlots && !Fits(c, other, srcInv, srcIdx)))
                {
                    Log("#" + Id + " ITEM:SWAP " + srcInv + "/" + srcIdx + " -> " + dstInv + "/" + dstIdx + ": refused");
                    return;
                }
                src[srcIdx] = other;
                dst[dstIdx] = slot;
                Log("#" + Id + " ITEM:SWAP " + srcInv + "/" + srcIdx + " -> " + dstInv + "/" + dstIdx + " (" + RowOf(c.Items[slot]).Name + ")");
                SyncItems();
            }

            // An item may go into the bag anywhere, into an equipment place only if its row names that place and the
            // character has its level (else ITEM_LEVEL_TOO_LOW).
            bool Fits(Character c, int slot, int inventory, int index)
            {
                if (inventory == InvBag) return true;
                ItemRow row = RowOf(c.Items[slot]);
                if (!EquipPlaces(row).Contains(new KeyValuePair<int, int>(inventory, index))) return false;
                if (row.MinLevel > c.Level)
                {
                    SendMessageKey("ITEM_LEVEL_TOO_LOW");
                    return false;
                }
                return true;
            }

            /// <summary>ITEM:USE_ITEM (ushort bag slot): a potion, book, pack or material is used up one at a time;
            /// equipment is put on.</summary>
            public void OnUseItem(ref BitMemStream m)
            {
                ushort slot = 0;
                m.Serial(ref slot);
                if (Playing == null) return;
                Character c = Playing;
                EnsureItems(c);
                int index = c.BagIndex.IndexOf(slot);
                ItemStack s = slot < Character.BagSlots ? c.Items[slot] : null;
                ItemRow row = RowOf(s);
                if (index < 0 || row == null)
                {
                    Log("#" + Id + " ITEM:USE_ITEM " + slot + ": no item in the bag there");
                    return;
                }
                if (row.MinLevel > c.Level)
                {
                    Log("#" + Id + " ITEM:USE_ITEM " + row.Name + ": level " + row.MinLevel + " needed");
                    SendMessageKey("ITEM_LEVEL_TOO_LOW");
                    return;
                }
                if (row.IsEquipment)
                {
                    List<KeyValuePair<int, int>> places = EquipPlaces(row);
                    if (places.Count == 0) return;
                    KeyValuePair<int, int> place = places[0];
                    foreach (KeyValuePair<int, int> p in places) if (Place(c, p.Key)[p.Value] >= Character.BagSlots) { place = p; break; }
                    List<int> dst = Place(c, place.Key);
                    c.BagIndex[index] = dst[place.Value];
                    dst[place.Value] = slot;
                    Log("#" + Id + " ITEM:USE_ITEM " + row.Name + " put on");
                    SyncItems();
                    return;
                }
                switch (row.Type)
                {
                    case 22: // Medicine
                    case 23: // Food
                    case 24: // SkillBk
                        break;
                    case 37: // PickGiftItem: opens into its contents
                    {
                        int room = 0;
                        foreach (int i in c.BagIndex) if (i >= Character.BagSlots) room++;
                        if (room < PackContents.Length)
                        {
                            SendMessageKey("ITEM_BAG_FULL");
                            return;
                        }
                        break;
                    }
                    default:
                        Log("#" + Id + " ITEM:USE_ITEM " + row.Name + ": type " + row.Type + " is not used (not answered)");
                        return;
                }
                s.Quantity--;
                if (s.Quantity == 0) RemoveFromBag(c, index);
                Log("#" + Id + " ITEM:USE_ITEM " + row.Name + " used, " + s.Quantity + " left");
                if (row.Type == 22) UsedMedicine(row);
                if (row.Type == 37)
                {
                    foreach (string[] entry in PackContents)
                    {
                        ItemRow got = ItemRowByName(entry[0]);
                        if (got != null) AddToBag(c, got, int.Parse(entry[1]));
                    }
                }
                SyncItems();
            }

            /// <summary>ITEM:TIDY (ushort inventory): the bag's items packed to the front, like rows together and
            /// stacks joined, ordered by item type, then class (best first), then sheet.</summary>
            public void OnTidyItems(ref BitMemStream m)
            {
                ushort inventory = 0;
                m.Serial(ref inventory);
                if (Playing == null) return;
                if (inventory != InvBag)
                {
                    Log("#" + Id + " ITEM:TIDY " + inventory + " (not answered)");
                    return;
                }
                Character c = Playing;
                EnsureItems(c);
                List<int> slots = new List<int>();
                foreach (int slot in c.BagIndex) if (slot < Character.BagSlots && c.Items[slot] != null) slots.Add(slot);
                // Join stacks of one row.
                for (int i = 0; i < slots.Count; i++)
                {
                    ItemStack a = c.Items[slots[i]];
                    ItemRow row = RowOf(a);
                    for (int j = i + 1; j < slots.Count && a.Quantity < row.Stack; j++)
                    {
                        ItemStack b = c.Items[slots[j]];
                        if (b.Sheet != a.Sheet || b.Bound != a.Bound) continue;
                        int n = Math.Min(b.Quantity, row.Stack - a.Quantity);
                        a.Quantity += n;
                        b.Quantity -= n;
                        if (b.Quantity == 0) { c.Items[slots[j]] = null; slots.RemoveAt(j); j--; }
                    }
                }
                slots.Sort((x, y) =>
                {
                    ItemRow rx = RowOf(c.Items[x]), ry = RowOf(c.Items[y]);
                    int d = rx.Type.CompareTo(ry.Type);
                    if (d == 0) d = ry.Class.CompareTo(rx.Class);
                    if (d == 0) d = rx.Id.CompareTo(ry.Id);
                    return d != 0 ? d : x.CompareTo(y);
                });
                for (int i = 0; i < c.BagIndex.Count; i++) c.BagIndex[i] = i < slots.Count ? slots[i] : Character.BagSlots;
                Log("#" + Id + " ITEM:TIDY bag: " + slots.Count + " items");
                SyncItems();
            }

            /// <summary>BOTCHAT:SELL (ushort inventory, index, quantity): sells from the bag at the row's price (for
            /// equipment the battle score / 10, the same figure); bound or unsaleable items are refused
            /// (ITEM_CANNOT_SELL). Answers BOTCHAT:SELL_ANS (uint target, uint money type: TItemType).</summary>
            public void OnSellItem(ref BitMemStream m)
            {
                ushort inventory = 0, index = 0, quantity = 0;
                m.Serial(ref inventory);
                m.Serial(ref index);
                m.Serial(ref quantity);
                if (Playing == null) return;
                Character c = Playing;
                EnsureItems(c);
                if (inventory != InvBag || index >= c.BagIndex.Count || c.BagIndex[index] >= Character.BagSlots)
                {
                    Log("#" + Id + " BOTCHAT:SELL " + inventory + "/" + index + ": nothing to sell there");
                    return;
                }
                ItemStack s = c.Items[c.BagIndex[index]];
                ItemRow row = RowOf(s);
                if (row == null || !row.Saleable || s.Bound)
                {
                    Log("#" + Id + " BOTCHAT:SELL " + (row != null ? row.Name : "?") + ": cannot be sold");
                    SendMessageKey("ITEM_CANNOT_SELL");
                    return;
                }
                int n = Math.Min(quantity, s.Quantity);
                if (n <= 0) return;
                int price = row.IsEquipment ? row.Weight / 10 : row.SellPrice;
                s.Quantity -= n;
                if (s.Quantity == 0) RemoveFromBag(c, index);
                c.Money[(int)T3MoneyType.BOUND_MONEY] += (long)price * n;
                Log("#" + Id + " BOTCHAT:SELL " + row.Name + " x" + n + " for " + price * n);
                SyncItems();
                BitMemStream ans = Body("BOTCHAT:SELL_ANS");
                uint target = 0, type = 0; // TItemType.BoundMoney: the money the sale pays
                ans.Serial(ref target);
                ans.Serial(ref type);
                Send(ans);
            }

            /// <summary>The character with a role id, in the world or not.</summary>
            static Character ByRoleId(ulong roleId)
            {
                foreach (Account a in Accounts.Shared.All())
                    foreach (Character c in a.Characters) if (c.RoleId == roleId) return c;
                return null;
            }

            int mNextTemp;

            /// <summary>ITEM_INFO:GET (int info type, uint character, uint item id, uint slot): another character's item
            /// (a bag slot, or an equipment place as Equipment 1 / Handling 0 in the high half: inventory &lt;&lt; 16 | index)
            /// is written into one of the asker's INVENTORY:TEMP places by ITEM_INFO:SET, then a short ITEM_INFO:SET with
            /// that place shows it.</summary>
            public void OnItemInfoGet(ref BitMemStream m)
            {
                int infoType = 0;
                uint charId = 0, itemId = 0, slot = 0;
                m.Serial(ref infoType);
                m.Serial(ref charId);
                m.Serial(ref itemId);
                m.Serial(ref slot);
                Character c = ByRoleId(charId);
                if (c == null || c.Items == null)
                {
                    Log("#" + Id + " ITEM_INFO:GET " + charId + "/" + slot + ": no such character");
                    return;
                }
                int bagSlot = (int)slot;
                if (slot >= Character.BagSlots)
                {
                    List<int> place = Place(c, (int)(slot >> 16));
                    int index = (int)(slot & 0xffff);
                    bagSlot = place != null && index < place.Count ? place[index] : Character.BagSlots;
                }
                ItemStack s = bagSlot < Character.BagSlots ? c.Items[bagSlot] : null;
                ItemRow row = RowOf(s);
                if (row == null)
                {
                    Log("#" + Id + " ITEM_INFO:GET " + c.Name + "/" + slot + ": no item there");
                    return;
                }
                uint temp = (uint)(mNextTemp++ % 16);
                BitMemStream set = Body("ITEM_INFO:SET");
                uint tick = ServerTick;
                byte type = (byte)infoType;
                set.Serial(ref tick);
                set.Serial(ref type);
                // ItemSlot.SerialAll: the place (10 bits), the fourteen plain properties (TItemPropId order, ItemSlot
                // widths), then no extended property.
                set.Serial(ref temp, 10);
                uint[] props = { row.Id, 0, (uint)s.Quantity, 0, 0, (uint)row.Weight, 0, 0, (uint)row.Class, 0, (uint)row.SellPrice, s.Bound ? 1u : 0u, 1, 0 };
                int[] bits = { 32, 10, 10, 3, 10, 16, 32, 10, 8, 8, 32, 2, 1, 1 };
                for (int i = 0; i < props.Length; i++) set.Serial(ref props[i], bits[i]);
                for (int i = 0; i < 14; i++)
                {
                    bool present = false;
                    set.Serial(ref present);
                }
                BitMemStream show = Body("ITEM_INFO:SET");
                int shown = (int)temp;
                show.Serial(ref shown);
                Log("#" + Id + " ITEM_INFO:GET " + c.Name + "'s " + row.Name + " -> TEMP " + temp);
                Send(set, show);
            }

            /// <summary>ITEM_INFO:CH_GET (u64 character): another character's sheet as ITEM_INFO:CH_SET (OtherCharManager.Serial
            /// order): the visual properties, the worn items, the id, sheet, name, role, level, battle score, then the
            /// characteristics, scores, battle properties and special properties.</summary>
            public void OnCharInfoGet(ref BitMemStream m)
            {
                Character c = OtherCharacter(ref m, "ITEM_INFO:CH_GET");
                if (c == null) return;
                BitMemStream b = Body("ITEM_INFO:CH_SET");
                ulong vpa = c.VisualA, vpb = c.VisualB, vpc = c.VisualC;
                b.SerialUInt64(ref vpa);
                b.SerialUInt64(ref vpb);
                b.SerialUInt64(ref vpc);
                List<uint[]> worn = new List<uint[]>();
                foreach (int inv in new[] { InvHand, InvEquip })
                {
                    List<int> place = Place(c, inv);
                    for (int i = 0; i < place.Count; i++)
                    {
                        ItemRow r = place[i] < Character.BagSlots ? RowOf(c.Items[place[i]]) : null;
                        // Inventory as UIOtherCharacterAttributePanel reads it (hand 0, equipment 2), the place, the
                        // sheet, the bag slot (what ITEM_INFO:GET asks for), the vitalize level.
                        if (r != null) worn.Add(new uint[] { inv == InvHand ? 0u : 2u, (uint)i, r.Id, (uint)place[i], 0 });
                    }
                }
                uint count = (uint)worn.Count;
                b.Serial(ref count);
                foreach (uint[] e in worn) for (int i = 0; i < 5; i++) b.Serial(ref e[i]);
                ulong id = (ulong)c.RoleId << 24; // UIOtherCharItem takes the character from bits 24 up
                uint sheet = c.SheetId, role = (uint)(c.VisualB & 0xff), level = c.Level;
                string name = c.Name;
                int[] ch, bp;
                int score;
                Attributes(c, out ch, out bp, out score);
                uint battleScore = (uint)score;
                b.SerialUInt64(ref id);
                b.Serial(ref sheet);
                b.SerialUnicodeString(ref name);
                b.Serial(ref role);
                b.Serial(ref level);
                b.Serial(ref battleScore);
                for (int i = 0; i < (int)Common.TLargePropertyIndex.NB_LARGE_PROPERTY; i++) { uint v = i < ch.Length ? (uint)ch[i] : 0; b.Serial(ref v); }
                for (int i = 0; i < (int)Common.TLargePropertyScoreIndex.NB_LARGE_PROPERTY_SCORE; i++) { uint v = 0; b.Serial(ref v); }
                for (int i = 0; i < (int)Common.TDetailPropertyIndex.NB_DETAIL_PROPERTY; i++) { uint v = i < bp.Length ? (uint)bp[i] : 0; b.Serial(ref v); }
                int[] force, fendForce;
                SpecialProperties(c, out force, out fendForce);
                int special = (int)Common.TSpecialPropertyIndex.NB_SPECIAL_PROPERTY - (int)Common.TSpecialPropertyIndex.Min;
                for (int i = 0; i < special; i++) { uint v = (uint)force[i]; b.Serial(ref v); }
                for (int i = 0; i < special; i++) { uint v = (uint)fendForce[i]; b.Serial(ref v); }
                Log("#" + Id + " ITEM_INFO:CH_GET " + c.Name + " -> CH_SET (" + worn.Count + " worn)");
                Send(b);
            }

            /// <summary>The character a request names (u64, as CH_SET gave it), its items loaded; null (logged) when none.</summary>
            Character OtherCharacter(ref BitMemStream m, string what)
            {
                ulong charId = 0;
                m.SerialUInt64(ref charId);
                Character c = ByRoleId(charId) ?? ByRoleId(charId >> 24);
                if (c == null) Log("#" + Id + " " + what + " " + charId + ": no such character");
                else EnsureItems(c);
                return c;
            }

            /// <summary>The gems set in a character's holes: the gem domain fills each hole's enabled flag and gem sheet
            /// (hole = { slot type, index, enabled 0/1, sheet }).</summary>
            static partial void GemHolesOf(Character c, List<uint[]> holes);

            /// <summary>GEM:OBOTHER (u64 character, as CH_SET gave it): the holes of another character's gear as GEM:SENDGEM
            /// (uint count, then each hole: uint slot type, uint index, bool enabled, uint gem sheet), four a slot type,
            /// from the character's gem slots.</summary>
            public void OnGemsOfOther(ref BitMemStream m)
            {
                Character c = OtherCharacter(ref m, "GEM:OBOTHER");
                if (c == null) return;
                List<uint[]> holes = new List<uint[]>();
                for (int type = 0; type < GemPlaces; type++)
                    for (int index = 0; index < GemSlotsPerPlace; index++) holes.Add(new uint[] { (uint)type, (uint)index, 0, 0 });
                GemHolesOf(c, holes);
                BitMemStream b = Body("GEM:SENDGEM");
                uint count = (uint)holes.Count;
                b.Serial(ref count);
                int open = 0;
                foreach (uint[] h in holes)
                {
                    bool enabled = h[2] != 0;
                    if (enabled) open++;
                    b.Serial(ref h[0]);
                    b.Serial(ref h[1]);
                    b.Serial(ref enabled);
                    b.Serial(ref h[3]);
                }
                Log("#" + Id + " GEM:OBOTHER " + c.Name + " -> SENDGEM (" + open + " holes open)");
                Send(b);
            }

            // ---- notices ----

            /// <summary>EQUIP_SUGGEST:ADD_EQUIP (uint bag slot) for each bag stack of a row that the character could wear
            /// and that scores higher than what is worn in its place (the client shows PES_EquipSuggestion).</summary>
            public void SuggestEquipment(ItemRow row)
            {
                Character c = Playing;
                if (c == null || row == null || !row.IsEquipment || row.MinLevel > c.Level) return;
                List<KeyValuePair<int, int>> places = EquipPlaces(row);
                if (places.Count == 0) return;
                int worn = int.MaxValue;
                foreach (KeyValuePair<int, int> p in places)
                {
                    int slot = Place(c, p.Key)[p.Value];
                    ItemRow r = slot < Character.BagSlots ? RowOf(c.Items[slot]) : null;
                    worn = Math.Min(worn, r != null ? r.Weight : 0);
                }
                if (row.Weight <= worn) return;
                foreach (int slot in c.BagIndex)
                {
                    if (slot >= Character.BagSlots || c.Items[slot] == null || c.Items[slot].Sheet != row.Id) continue;
                    BitMemStream body = Body("EQUIP_SUGGEST:ADD_EQUIP");
                    uint s = (uint)slot;
                    body.Serial(ref s);
                    Send(body);
                    Log("#" + Id + " EQUIP_SUGGEST:ADD_EQUIP " + row.Name + " (slot " + slot + ")");
                }
            }
        }
    }
}
