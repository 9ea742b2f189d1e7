// Stand-in for the game server's trade part (part of the stand-in server): the NPC shop (BOTCHAT:START_TRADE_ITEM fills
// the player database's TRADING:SHOP branch and sends BOTCHAT:SHOP_NAME; BOTCHAT:BUY), the honour shop and the mall
// (BOTCHAT:REQUIRE_SHOP answered by BOTCHAT:SHOP_INFO; BOTCHAT:SUPER_BUY), the consignment market shared by every account
// on the server (BOTCHAT:REQUIR_CONSIGNEX, ADD_CONSIGN, BUY_CONSIGN, CANCEL_CONSIGN, INSTAND; 10 listings a character),
// the mail a character keeps (MAIL:REQUIRE_LIST, GET_ACCESSORIES, DELETE; a welcome mail at creation, a mail with the
// proceeds when a market sale is collected), the XianYun lottery (DUNGN:DUN_GAMBLE answered by DUNGN:GETSPOILS: a draw
// among the lottery dungeon's reward rows, paid in the chosen currency or friend points at the cost of its gamble rows;
// the dungeon sheet m007_1_cj.dungeon of data/src/sheets). Refusals send the client's message for them (STRING:MSG_KEY).
// Goods and prices name item sheets by path; their ids and binding come from the item rows the items part reads
// (Items.cs), whose bag and money this file changes through its API (GiveItem, TakeItem, AddMoney, TakeMoney); PvP
// honour and friend points are the awards part's riches leaves USER:PVP_HONOR, USER:POINTS0:POINTVALUE (Awards.cs).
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
        /// <summary>What the XianYun lottery gave: item sheet and count.</summary>
        public List<KeyValuePair<uint, int>> Spoils = new List<KeyValuePair<uint, int>>();
        /// <summary>The character's mail, newest last (a welcome mail from its creation).</summary>
        public List<ShopMail> Mails = new List<ShopMail> { ShopMail.Welcome() };
    }

    public class ShopMail
    {
        static long sNextId = 1;
        public ulong Id = (ulong)System.Threading.Interlocked.Increment(ref sNextId);
        public string Sender = "";
        public string Title = "";
        public string Body = "";
        public uint SendTime = (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        /// <summary>Attachments: item sheet path and quantity.</summary>
        public List<KeyValuePair<string, uint>> Attachments = new List<KeyValuePair<string, uint>>();

        public static ShopMail Welcome()
        {
            ShopMail m = new ShopMail { Sender = "Steward", Title = "Welcome", Body = "Welcome to the realm. A gift for your first steps." };
            m.Attachments.Add(new KeyValuePair<string, uint>("yuanbao.sitem", 100));
            m.Attachments.Add(new KeyValuePair<string, uint>("bangdingyuanbao.sitem", 20));
            m.Attachments.Add(new KeyValuePair<string, uint>("money.sitem", 200));
            m.Attachments.Add(new KeyValuePair<string, uint>("small_heal_potion.sitem", 2));
            return m;
        }

        public void Write(BitMemStream s)
        {
            ulong id = Id, sender = 0;
            int type = 0, state = 0;
            string name = Sender, title = Title, body = Body;
            uint time = SendTime, count = (uint)Attachments.Count;
            s.SerialUInt64(ref id);
            s.Serial(ref type);
            s.Serial(ref state);
            s.Serial(ref sender);
            s.Serial(ref name);
            s.Serial(ref title);
            s.Serial(ref body);
            s.Serial(ref time);
            s.Serial(ref count);
            foreach (KeyValuePair<string, uint> a in Attachments)
            {
                uint sheet = GameService.ShopSheetId(a.Key), quantity = a.Value;
                s.Serial(ref sheet);
                s.Serial(ref quantity);
            }
        }
    }

    public static partial class GameService
    {
        public const int MaxConsignments = 10;
        const string HonourLeaf = "USER:PVP_HONOR", FriendPointLeaf = "USER:POINTS0:POINTVALUE";
        // ShopType / TShopType values on the wire.
        const byte NpcShop = 0;
        const int BlueDiamondShop = 0, RedDiamondShop = 1, HonourShop = 2;
        // MAIL:CHANGED kinds (Common.EMailChangeType).
        const int MailAdd = 0, MailDeleted = 1, MailAccessoryGot = 2;

        class Goods
        {
            public int Id;
            public string Sheet;
            public string PriceSheet;
            public int Price;
        }

        class Shop
        {
            public string Name;
            public List<Goods> Goods = new List<Goods>();
            public Shop Add(int id, string sheet, int price, string priceSheet)
            {
                Goods.Add(new Goods { Id = id, Sheet = sheet, Price = price, PriceSheet = priceSheet });
                return this;
            }
        }

        class Listing
        {
            public ulong Id;
            public Character Seller;
            public uint Sheet;
            public uint Quantity;
            public int Price;
            public bool OnSale = true;
        }

        // The server's shops: the NPC shop (BOTCHAT:BUY) and the super shops by TShopType (BOTCHAT:SUPER_BUY).
        static readonly Shop sNpcShop = new Shop { Name = "General store" }
            .Add(1, "small_heal_potion.sitem", 10, "money.sitem")
            .Add(2, "small_mana_potion.sitem", 12, "money.sitem")
            .Add(3, "iron_ore.sitem", 3, "money.sitem")
            .Add(4, "shop_jade.sitem", 5, "bangdingyuanbao.sitem");
        static readonly Dictionary<int, Shop> sSuperShops = new Dictionary<int, Shop>
        {
            { BlueDiamondShop, new Shop { Name = "Blue diamond mall" }.Add(1, "shop_lucky_stone.sitem", 5, "yuanbao.sitem").Add(2, "shop_jade.sitem", 2, "yuanbao.sitem")
                .Add(3, "ruby_1.sitem", 2, "yuanbao.sitem").Add(4, "jade_1.sitem", 2, "yuanbao.sitem")
                .Add(5, "bronze_sword_design.sitem", 5, "yuanbao.sitem").Add(6, "chain_mail_design.sitem", 5, "yuanbao.sitem") },
            { RedDiamondShop, new Shop { Name = "Red diamond mall" }.Add(1, "small_heal_potion.sitem", 1, "bangdingyuanbao.sitem").Add(2, "iron_ore.sitem", 1, "bangdingyuanbao.sitem") },
            { HonourShop, new Shop { Name = "Honour shop" }.Add(1, "shop_honour_charm.sitem", 30, "glory.sitem").Add(2, "shop_lucky_stone.sitem", 50, "glory.sitem") },
        };

        // The market, one for the server.
        static readonly List<Listing> sMarket = new List<Listing>();
        static ulong sNextListing = 1;

        // The lottery dungeon's rows: cost by money type (its Gamble rows), the spoils (its RewardShowItem rows).
        const string LotteryDungeon = "m007_1_cj.dungeon";
        static readonly Dictionary<string, int> sLotteryCosts = new Dictionary<string, int>();
        static readonly List<string> sLotterySpoils = new List<string>();
        static readonly Random sLotteryDraw = new Random();

        static void LoadLottery(string dataRoot)
        {
            sLotteryCosts.Clear();
            sLotterySpoils.Clear();
            string dir = Path.Combine(dataRoot, "src", "sheets");
            if (!Directory.Exists(dir)) return;
            foreach (string f in Directory.GetFiles(dir, "other_dungeon*.json"))
            {
                JsonArray records = JsonNode.Parse(File.ReadAllText(f))["records"] as JsonArray;
                if (records == null) continue;
                foreach (JsonNode r in records)
                {
                    if ((string)r["path"] != LotteryDungeon) continue;
                    foreach (JsonNode field in (JsonArray)r["fields"])
                    {
                        foreach (KeyValuePair<string, JsonNode> kv in field.AsObject())
                        {
                            if (kv.Key == "row:RewardConfig" && kv.Value is JsonArray reward)
                            {
                                foreach (JsonNode item in reward)
                                    foreach (KeyValuePair<string, JsonNode> rv in item.AsObject())
                                        if (rv.Key.StartsWith("ustr:RewardShowItem") && ((string)rv.Value ?? "").Length > 0) sLotterySpoils.Add((string)rv.Value);
                            }
                            else if (kv.Key == "list:Gamble" && kv.Value is JsonArray gamble)
                            {
                                foreach (JsonNode row in gamble)
                                {
                                    JsonArray cells = row["row"] as JsonArray;
                                    if (cells == null || cells.Count < 2) continue;
                                    sLotteryCosts[(string)cells[0]["ustr:MoneyType"]] = (int)cells[1]["i32:Cost"];
                                }
                            }
                        }
                    }
                }
            }
        }

        static partial void RegisterShops(string dataRoot)
        {
            LoadLottery(dataRoot);
            Messages.SetDelegate("DUNGN:DUN_GAMBLE", (ref BitMemStream m) => sCurrent.OnGamble(ref m));
            Messages.SetDelegate("BOTCHAT:START_TRADE_ITEM", (ref BitMemStream m) => sCurrent.OnStartTrade());
            Messages.SetDelegate("BOTCHAT:BUY", (ref BitMemStream m) => sCurrent.OnShopBuy(ref m));
            Messages.SetDelegate("BOTCHAT:REQUIRE_SHOP", (ref BitMemStream m) => sCurrent.OnRequireShop(ref m));
            Messages.SetDelegate("BOTCHAT:SUPER_BUY", (ref BitMemStream m) => sCurrent.OnSuperBuy(ref m));
            Messages.SetDelegate("BOTCHAT:REQUIR_CONSIGNEX", (ref BitMemStream m) => sCurrent.OnConsignList(ref m));
            Messages.SetDelegate("BOTCHAT:ADD_CONSIGN", (ref BitMemStream m) => sCurrent.OnAddConsign(ref m));
            Messages.SetDelegate("BOTCHAT:BUY_CONSIGN", (ref BitMemStream m) => sCurrent.OnBuyConsign(ref m));
            Messages.SetDelegate("BOTCHAT:CANCEL_CONSIGN", (ref BitMemStream m) => sCurrent.OnCancelConsign(ref m));
            Messages.SetDelegate("BOTCHAT:INSTAND", (ref BitMemStream m) => sCurrent.OnHarvestConsign(ref m));
            Messages.SetDelegate("MAIL:REQUIRE_LIST", (ref BitMemStream m) => sCurrent.OnMailList());
            Messages.SetDelegate("MAIL:GET_ACCESSORIES", (ref BitMemStream m) => sCurrent.OnMailAccessories(ref m));
            Messages.SetDelegate("MAIL:DELETE", (ref BitMemStream m) => sCurrent.OnMailDelete(ref m));
        }

        /// <summary>The id of the item row named path (the items part's rows); 0 when there is none.</summary>
        internal static uint ShopSheetId(string path)
        {
            ItemRow row = ItemRowByName(path);
            return row == null ? 0 : row.Id;
        }

        static string SheetPath(uint id)
        {
            ItemRow row;
            return ItemRows.TryGetValue(id, out row) ? row.Name : null;
        }

        static Session SessionPlaying(Character c)
        {
            foreach (Session s in sSessions) if (s.Playing == c) return s;
            return null;
        }

        internal partial class Session
        {
            partial void EnteredShops()
            {
                SendMyConsignments();
            }

            // ---- the NPC shop ----

            public void OnStartTrade()
            {
                if (Playing == null) return;
                // The shop the client opens is ShopType.ShopBegin (UINPCPanel): its 30 goods rows, then its name.
                List<KeyValuePair<string, long>> values = new List<KeyValuePair<string, long>>();
                for (int i = 0; i < 30; i++)
                {
                    Goods g = i < sNpcShop.Goods.Count ? sNpcShop.Goods[i] : null;
                    string row = "TRADING:SHOP:" + NpcShop + ":" + i + ":";
                    values.Add(new KeyValuePair<string, long>(row + "ITEMID", g == null ? 0 : g.Id));
                    values.Add(new KeyValuePair<string, long>(row + "SHEET", g == null ? 0 : ShopSheetId(g.Sheet)));
                    values.Add(new KeyValuePair<string, long>(row + "PRICETYPE", g == null ? 0 : ShopSheetId(g.PriceSheet)));
                    values.Add(new KeyValuePair<string, long>(row + "PRICE", g == null ? 0 : g.Price));
                }
                SendDatabase(values);
                BitMemStream name = Body("BOTCHAT:SHOP_NAME");
                byte type = NpcShop;
                string text = sNpcShop.Name;
                name.Serial(ref type);
                name.Serial(ref text);
                Send(name);
                Log("#" + Id + " START_TRADE_ITEM -> " + sNpcShop.Name + " (" + sNpcShop.Goods.Count + " goods)");
            }

            public void OnShopBuy(ref BitMemStream m)
            {
                ulong goodsId = 0;
                uint quantity = 0;
                byte shopType = 0;
                m.SerialUInt64(ref goodsId);
                m.Serial(ref quantity);
                m.Serial(ref shopType);
                Goods g = shopType == NpcShop ? sNpcShop.Goods.Find(x => (ulong)x.Id == goodsId) : null;
                Buy("BUY", g, quantity);
            }

            // ---- the honour shop and the mall ----

            public void OnRequireShop(ref BitMemStream m)
            {
                int type = 0;
                m.Serial(ref type);
                Shop shop;
                if (!sSuperShops.TryGetValue(type, out shop))
                {
                    Log("#" + Id + " REQUIRE_SHOP " + type + ": no such shop");
                    return;
                }
                BitMemStream body = Body("BOTCHAT:SHOP_INFO");
                string name = shop.Name;
                uint count = (uint)shop.Goods.Count;
                body.Serial(ref type);
                body.Serial(ref name);
                body.Serial(ref count);
                foreach (Goods g in shop.Goods)
                {
                    int id = g.Id, price = g.Price;
                    uint sheet = ShopSheetId(g.Sheet), priceSheet = ShopSheetId(g.PriceSheet);
                    body.Serial(ref id);
                    body.Serial(ref sheet);
                    body.Serial(ref price);
                    body.Serial(ref priceSheet);
                }
                Send(body);
                Log("#" + Id + " REQUIRE_SHOP " + type + " -> SHOP_INFO " + shop.Name);
            }

            public void OnSuperBuy(ref BitMemStream m)
            {
                int type = 0, goodsId = 0;
                uint quantity = 0;
                m.Serial(ref type);
                m.Serial(ref goodsId);
                m.Serial(ref quantity);
                Shop shop;
                Goods g = sSuperShops.TryGetValue(type, out shop) ? shop.Goods.Find(x => x.Id == goodsId) : null;
                Buy("SUPER_BUY " + type, g, quantity);
            }

            void Buy(string what, Goods g, uint quantity)
            {
                if (Playing == null) return;
                if (g == null || quantity == 0 || quantity > 999)
                {
                    Log("#" + Id + " " + what + ": no such goods or no quantity");
                    return;
                }
                long cost = g.Price * quantity;
                if (!ShopsPay(g.PriceSheet, cost))
                {
                    Log("#" + Id + " " + what + " " + quantity + " x " + g.Sheet + ": cannot pay " + cost + " " + g.PriceSheet);
                    SendMessageKey(g.PriceSheet == "money.sitem" ? "MONEY_NOT_ENOUGH" : g.PriceSheet == "glory.sitem" ? "HONOR_NOT_ENOUGH" : "YUANBAO_NOT_ENOUGH");
                    return;
                }
                if (!ShopsGive(g.Sheet, quantity))
                {
                    ShopsGive(g.PriceSheet, (uint)cost);
                    Log("#" + Id + " " + what + " " + quantity + " x " + g.Sheet + ": no room in the bag (price given back)");
                    SendMessageKey("ITEM_BAG_FULL");
                    return;
                }
                Log("#" + Id + " " + what + " " + quantity + " x " + g.Sheet + " for " + cost + " " + g.PriceSheet);
            }

            // ---- the market ----

            static void WriteMine(BitMemStream s, Listing l)
            {
                ulong id = l.Id;
                uint sheet = l.Sheet, quantity = l.Quantity;
                int price = l.Price;
                bool onSale = l.OnSale;
                s.SerialUInt64(ref id);
                s.Serial(ref sheet);
                s.Serial(ref quantity);
                s.Serial(ref price);
                s.Serial(ref onSale);
            }

            void SendMyConsignments()
            {
                List<Listing> mine = sMarket.FindAll(l => l.Seller == Playing);
                BitMemStream body = Body("BOTCHAT:ANSWER_MY_CONSIGN");
                uint count = (uint)mine.Count;
                body.Serial(ref count);
                foreach (Listing l in mine) WriteMine(body, l);
                Send(body);
            }

            public void OnConsignList(ref BitMemStream m)
            {
                string keyword = "";
                uint begin = 0, number = 0;
                m.Serial(ref keyword);
                m.Serial(ref begin);
                m.Serial(ref number);
                keyword = (keyword ?? "").Trim();
                // What is on sale, matched on the goods' name (the sheet's path without its type, or the shown name).
                List<Listing> found = sMarket.FindAll(l => l.OnSale && (keyword.Length == 0 || Matches(l.Sheet, keyword)));
                BitMemStream body = Body("BOTCHAT:ANSWER_CONSIGN");
                uint end = begin + number >= found.Count ? 1u : 0u;
                List<Listing> page = new List<Listing>();
                for (int i = (int)begin; i < found.Count && page.Count < number; i++) page.Add(found[i]);
                uint count = (uint)page.Count;
                body.Serial(ref end);
                body.Serial(ref count);
                foreach (Listing l in page)
                {
                    ulong id = l.Id;
                    uint sheet = l.Sheet, quantity = l.Quantity;
                    int price = l.Price;
                    body.SerialUInt64(ref id);
                    body.Serial(ref sheet);
                    body.Serial(ref quantity);
                    body.Serial(ref price);
                }
                uint total = (uint)found.Count;
                body.Serial(ref total);
                Send(body);
                Log("#" + Id + " REQUIR_CONSIGNEX \"" + keyword + "\" " + begin + "+" + number + " -> " + page.Count + " of " + found.Count);
            }

            static bool Matches(uint sheet, string keyword)
            {
                string path = SheetPath(sheet) ?? "";
                string name = ItemName(sheet);
                return path.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0
                    || name.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0;
            }

            public void OnAddConsign(ref BitMemStream m)
            {
                uint slot = 0, quantity = 0;
                int price = 0;
                m.Serial(ref slot);
                m.Serial(ref quantity);
                m.Serial(ref price);
                if (Playing == null) return;
                if (sMarket.FindAll(l => l.Seller == Playing).Count >= MaxConsignments)
                {
                    Log("#" + Id + " ADD_CONSIGN: already " + MaxConsignments + " listings");
                    return;
                }
                if (quantity == 0 || price <= 0)
                {
                    Log("#" + Id + " ADD_CONSIGN: no quantity or no price");
                    return;
                }
                uint sheet;
                if (!ShopsTakeFromBag((int)slot, quantity, out sheet))
                {
                    Log("#" + Id + " ADD_CONSIGN: slot " + slot + " holds no " + quantity + " unbound items");
                    return;
                }
                Listing listing = new Listing { Id = sNextListing++, Seller = Playing, Sheet = sheet, Quantity = quantity, Price = price };
                sMarket.Add(listing);
                BitMemStream body = Body("BOTCHAT:Add_MY_CONSIGN");
                WriteMine(body, listing);
                Send(body);
                Log("#" + Id + " ADD_CONSIGN " + quantity + " x " + SheetPath(sheet) + " for " + price + " -> listing " + listing.Id);
            }

            public void OnBuyConsign(ref BitMemStream m)
            {
                ulong id = 0;
                m.SerialUInt64(ref id);
                Listing l = sMarket.Find(x => x.Id == id);
                if (Playing == null) return;
                if (l == null || !l.OnSale)
                {
                    Log("#" + Id + " BUY_CONSIGN " + id + ": not on sale");
                    SendRemoved(this, id);
                    return;
                }
                if (l.Seller == Playing)
                {
                    Log("#" + Id + " BUY_CONSIGN " + id + ": own listing");
                    return;
                }
                // The market's prices are in unbound yuanbao (UIConsignItem's price icon).
                if (!ShopsPay("yuanbao.sitem", l.Price))
                {
                    Log("#" + Id + " BUY_CONSIGN " + id + ": cannot pay " + l.Price);
                    SendMessageKey("YUANBAO_NOT_ENOUGH");
                    return;
                }
                string path = SheetPath(l.Sheet);
                if (!ShopsGive(path, l.Quantity))
                {
                    ShopsGive("yuanbao.sitem", (uint)l.Price);
                    Log("#" + Id + " BUY_CONSIGN " + id + ": no room in the bag");
                    SendMessageKey("ITEM_BAG_FULL");
                    return;
                }
                l.OnSale = false;
                Log("#" + Id + " BUY_CONSIGN " + id + ": " + l.Quantity + " x " + path + " for " + l.Price + " from " + l.Seller.Name);
                foreach (Session s in sSessions) if (s.Playing != null && s.Playing != l.Seller) SendRemoved(s, id);
                Session seller = SessionPlaying(l.Seller);
                if (seller != null)
                {
                    BitMemStream body = Body("BOTCHAT:UPDATE_MY_CONSIGN");
                    WriteMine(body, l);
                    seller.Send(body);
                }
            }

            static void SendRemoved(Session s, ulong id)
            {
                BitMemStream body = Body("BOTCHAT:REMOVE_CONSIGN");
                s.SendId(body, id);
            }

            void SendId(BitMemStream body, ulong id)
            {
                body.SerialUInt64(ref id);
                Send(body);
            }

            public void OnCancelConsign(ref BitMemStream m)
            {
                ulong id = 0;
                m.SerialUInt64(ref id);
                Listing l = sMarket.Find(x => x.Id == id && x.Seller == Playing);
                if (l == null || !l.OnSale)
                {
                    Log("#" + Id + " CANCEL_CONSIGN " + id + ": no such listing on sale");
                    return;
                }
                if (!ShopsGive(SheetPath(l.Sheet), l.Quantity))
                {
                    Log("#" + Id + " CANCEL_CONSIGN " + id + ": no room in the bag");
                    SendMessageKey("ITEM_BAG_FULL");
                    return;
                }
                sMarket.Remove(l);
                SendId(Body("BOTCHAT:REMOVE_MY_CONSIGN"), id);
                foreach (Session s in sSessions) if (s.Playing != null && s != this) SendRemoved(s, id);
                Log("#" + Id + " CANCEL_CONSIGN " + id + ": " + l.Quantity + " x " + SheetPath(l.Sheet) + " back in the bag");
            }

            public void OnHarvestConsign(ref BitMemStream m)
            {
                ulong id = 0;
                m.SerialUInt64(ref id);
                Listing l = sMarket.Find(x => x.Id == id && x.Seller == Playing);
                if (l == null || l.OnSale)
                {
                    Log("#" + Id + " INSTAND " + id + ": no such sold listing");
                    return;
                }
                sMarket.Remove(l);
                SendId(Body("BOTCHAT:REMOVE_MY_CONSIGN"), id);
                // The proceeds come by mail.
                ShopMail mail = new ShopMail
                {
                    Sender = "Market",
                    Title = "Sale: " + ItemName(l.Sheet),
                    Body = l.Quantity + " x " + ItemName(l.Sheet) + " sold for " + l.Price + ".",
                };
                mail.Attachments.Add(new KeyValuePair<string, uint>("yuanbao.sitem", (uint)l.Price));
                AddMail(mail);
                Log("#" + Id + " INSTAND " + id + ": " + l.Price + " by mail " + mail.Id);
            }

            static string ItemName(uint sheet)
            {
                ItemRow row;
                return ItemRows.TryGetValue(sheet, out row) && row.UIName.Length > 0 ? row.UIName : (SheetPath(sheet) ?? sheet.ToString());
            }

            // ---- mail ----

            void AddMail(ShopMail mail)
            {
                Playing.Mails.Add(mail);
                BitMemStream body = Body("MAIL:CHANGED");
                int kind = MailAdd;
                body.Serial(ref kind);
                mail.Write(body);
                Send(body);
            }

            public void OnMailList()
            {
                if (Playing == null) return;
                BitMemStream body = Body("MAIL:LIST");
                uint count = (uint)Playing.Mails.Count;
                body.Serial(ref count);
                foreach (ShopMail mail in Playing.Mails) mail.Write(body);
                Send(body);
                Log("#" + Id + " MAIL:REQUIRE_LIST -> " + count + " mails");
            }

            public void OnMailAccessories(ref BitMemStream m)
            {
                ulong id = 0;
                m.SerialUInt64(ref id);
                ShopMail mail = Playing == null ? null : Playing.Mails.Find(x => x.Id == id);
                if (mail == null || mail.Attachments.Count == 0)
                {
                    Log("#" + Id + " MAIL:GET_ACCESSORIES " + id + ": no such mail or nothing attached");
                    return;
                }
                while (mail.Attachments.Count > 0)
                {
                    KeyValuePair<string, uint> a = mail.Attachments[0];
                    if (!ShopsGive(a.Key, a.Value))
                    {
                        Log("#" + Id + " MAIL:GET_ACCESSORIES " + id + ": no room for " + a.Value + " x " + a.Key);
                        SendMessageKey("ITEM_BAG_FULL");
                        return;
                    }
                    mail.Attachments.RemoveAt(0);
                }
                BitMemStream body = Body("MAIL:CHANGED");
                int kind = MailAccessoryGot;
                body.Serial(ref kind);
                SendId(body, id);
                Log("#" + Id + " MAIL:GET_ACCESSORIES " + id + ": taken");
            }

            public void OnMailDelete(ref BitMemStream m)
            {
                ulong id = 0;
                m.SerialUInt64(ref id);
                int removed = Playing == null ? 0 : Playing.Mails.RemoveAll(x => x.Id == id);
                if (removed == 0)
                {
                    Log("#" + Id + " MAIL:DELETE " + id + ": no such mail");
                    return;
                }
                BitMemStream body = Body("MAIL:CHANGED");
                int kind = MailDeleted;
                body.Serial(ref kind);
                SendId(body, id);
                Log("#" + Id + " MAIL:DELETE " + id);
            }

            // ---- the XianYun lottery ----

            public void OnGamble(ref BitMemStream m)
            {
                byte dunType = 0;
                int costType = 0;
                m.Serial(ref dunType);
                m.Serial(ref costType);
                if (Playing == null) return;
                // 0 red (bound diamonds, else unbound ones), 1 blue (unbound diamonds), 2 friend points, 3 the spoils so far.
                if (costType != 3)
                {
                    string[] money = { "BoundYuanbao", "UnBoundYuanbao", "FriendPoints" };
                    int cost;
                    if (costType < 0 || costType > 2 || !sLotteryCosts.TryGetValue(money[costType], out cost) || sLotterySpoils.Count == 0)
                    {
                        Log("#" + Id + " DUN_GAMBLE " + costType + " (not answered: no such cost here)");
                        return;
                    }
                    bool paid = costType == 0 ? TakeMoney(T3MoneyType.BOUND_YUANBAO, cost) || TakeMoney(T3MoneyType.UNBOUND_YUANBAO, cost)
                        : costType == 1 ? TakeMoney(T3MoneyType.UNBOUND_YUANBAO, cost) : PayRiches(FriendPointLeaf, cost);
                    if (!paid)
                    {
                        Log("#" + Id + " DUN_GAMBLE " + costType + ": cannot pay " + cost);
                        SendMessageKey(costType == 2 ? "FRIENDPOINT_NOT_ENOUGH" : "YUANBAO_NOT_ENOUGH");
                        return;
                    }
                    uint sheet = ShopSheetId(sLotterySpoils[sLotteryDraw.Next(sLotterySpoils.Count)] + ".sitem");
                    if (!GiveItem(sheet, 1))
                    {
                        if (costType == 2) GiveRiches(FriendPointLeaf, cost);
                        else ItemsGive(costType == 0 ? "bangdingyuanbao.sitem" : "yuanbao.sitem", 0, (uint)cost);
                        Log("#" + Id + " DUN_GAMBLE " + costType + ": no room in the bag (cost given back)");
                        SendMessageKey("ITEM_BAG_FULL");
                        return;
                    }
                    int at = Playing.Spoils.FindIndex(x => x.Key == sheet);
                    if (at < 0) Playing.Spoils.Add(new KeyValuePair<uint, int>(sheet, 1));
                    else Playing.Spoils[at] = new KeyValuePair<uint, int>(sheet, Playing.Spoils[at].Value + 1);
                    Log("#" + Id + " DUN_GAMBLE " + costType + " for " + cost + " -> " + SheetPath(sheet));
                }
                BitMemStream body = Body("DUNGN:GETSPOILS");
                uint count = (uint)Playing.Spoils.Count;
                body.Serial(ref count);
                foreach (KeyValuePair<uint, int> spoil in Playing.Spoils)
                {
                    uint sheet = spoil.Key;
                    int quantity = spoil.Value;
                    body.Serial(ref sheet);
                    body.Serial(ref quantity);
                }
                Send(body);
            }

            // ---- money and the bag ----

            /// <summary>Takes amount of the currency named by its item sheet (money, diamonds, honour); false when the
            /// character has less.</summary>
            bool ShopsPay(string currency, long amount)
            {
                // PvP honour is one of the awards part's riches (Awards.cs).
                return currency == "glory.sitem" ? PayRiches(HonourLeaf, amount) : ItemsPay(currency, amount);
            }

            /// <summary>Takes amount of the riches leaf (honour, friend points); false when the character has less.</summary>
            bool PayRiches(string leaf, long amount)
            {
                long riches;
                if (Playing.Riches == null || !Playing.Riches.TryGetValue(leaf, out riches) || riches < amount) return false;
                return GiveRiches(leaf, -amount);
            }

            /// <summary>Adds amount to the riches leaf and sends it; false when the character has no such leaf.</summary>
            bool GiveRiches(string leaf, long amount)
            {
                if (Playing.Riches == null || !Playing.Riches.ContainsKey(leaf)) return false;
                Playing.Riches[leaf] += amount;
                SendDatabase(new List<KeyValuePair<string, long>> { new KeyValuePair<string, long>(leaf, Playing.Riches[leaf]) });
                return true;
            }

            /// <summary>Gives quantity of the item sheet at path (a currency sheet adds to that money); false when the bag
            /// has no room.</summary>
            bool ShopsGive(string path, uint quantity)
            {
                return path == "glory.sitem" ? GiveRiches(HonourLeaf, quantity) : ItemsGive(path, ShopSheetId(path), quantity);
            }

            /// <summary>Takes quantity items of the unbound item in bag slot (INVENTORY:BAG:n, the client's slot); the
            /// slot's sheet.</summary>
            bool ShopsTakeFromBag(int slot, uint quantity, out uint sheet)
            {
                sheet = 0;
                EnsureItems(Playing);
                ItemStack s = slot >= 0 && slot < Playing.Items.Count ? Playing.Items[slot] : null;
                if (s == null || s.Bound || s.Quantity < quantity) return false;
                sheet = s.Sheet;
                return TakeItem(s.Sheet, (int)quantity);
            }

            // The currencies by their item sheet (UIBuyPanel, Riches.canAfford).
            static bool MoneyOfSheet(string path, out T3MoneyType type)
            {
                switch (path)
                {
                    case "money.sitem": type = T3MoneyType.UNBOUND_MONEY; return true;
                    case "bangdingyuanbao.sitem": type = T3MoneyType.BOUND_YUANBAO; return true;
                    case "yuanbao.sitem": type = T3MoneyType.UNBOUND_YUANBAO; return true;
                    default: type = T3MoneyType.NB_MoneyType; return false;
                }
            }

            bool ItemsPay(string currency, long amount)
            {
                T3MoneyType type;
                return MoneyOfSheet(currency, out type) && TakeMoney(type, amount);
            }

            bool ItemsGive(string path, uint sheet, uint quantity)
            {
                T3MoneyType type;
                if (MoneyOfSheet(path, out type))
                {
                    AddMoney(type, quantity);
                    return true;
                }
                return GiveItem(sheet, (int)quantity);
            }
        }
    }
}
