// Stand-in for the game server's riches, VIP, energy and award services (part of the stand-in server): the riches leaves
// USER:POINTS0/1/2 (friend points, LingQi, friend points earned offline; the money is the item stand-in's, Items.cs,
// PvP honour the shops', ZhenQi combat's), the VIP level and experience (kept on the account;
// set by SetVip, never by a payment), energy and its purchases (ENERGY:FILL_ENERGY; Session.AddEnergy for energy from elsewhere), the VIP and grow-up reward missions
// (MISSION:COMMIT_VIP, MISSION:COMMIT_GROWUP, whose commit shows the goal-completed banner; the recharge missions, out of
// reach since nothing is ever recharged), the gifts (PRESENT:REQUIRE_LIST, PRESENT:GET), the login missions, daily tasks
// and achievements (branches LOGINMISSION, DAILY, ACHIEVEMENT; MISSION:COMMIT_LOGIN, COMMIT_DAILY, COMMIT_ACHIEVEMENT;
// their titles and goals as string ids of the server's string table). The rules come from
// data/src/awards.json and the VIP sheets the client reads (data/src/sheets/other_vip_limit_table.json, other_xp_table.json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using FenteDex;
using ZenraLix;

namespace GameServer
{
    public partial class Account
    {
        /// <summary>The account's VIP level and experience (USER:VIP_LEVEL, USER:VIP_EXP_VALUE).</summary>
        public uint VipLevel { get; set; }
        public uint VipExp { get; set; }
    }

    public partial class Character
    {
        /// <summary>Riches by leaf name (USER:POINTS0/1:POINTVALUE for friend points and LingQi); filled from the rules'
        /// start values when the character first enters.</summary>
        public Dictionary<string, long> Riches { get; set; }
        public uint Energy { get; set; }
        /// <summary>Energy purchases made today.</summary>
        public int EnergyBought { get; set; }
        /// <summary>Ids of the reward missions and gifts already claimed.</summary>
        public HashSet<uint> AwardsTaken { get; set; } = new HashSet<uint>();
        /// <summary>The days (UTC) on which the character entered the world, for the login missions.</summary>
        public HashSet<DateTime> LoginDays { get; set; } = new HashSet<DateTime>();
        /// <summary>The day (UTC) each daily task was last taken.</summary>
        public Dictionary<uint, DateTime> DailyTaken { get; set; } = new Dictionary<uint, DateTime>();
    }

    public static partial class GameService
    {
        internal class Reward { public string Sheet; public uint Quantity; }
        internal class AwardRow
        {
            public uint Id; public uint Need; public List<Reward> Rewards = new List<Reward>();
            /// <summary>Daily tasks and achievements: the title, the goal and the daily task's kind.</summary>
            public string Title, Goal, Kind;
        }

        internal static class AwardRules
        {
            public static JsonObject Start = new JsonObject();
            public static int EnergyBasePurchases;
            public static List<uint> EnergyPrices = new List<uint>();
            public static List<AwardRow> VipMissions = new List<AwardRow>();
            public static List<AwardRow> GrowUpMissions = new List<AwardRow>();
            public static List<AwardRow> RechargeMissions = new List<AwardRow>();
            public static List<AwardRow> Gifts = new List<AwardRow>();
            public static List<AwardRow> LoginMissions = new List<AwardRow>();
            public static List<AwardRow> DailyTasks = new List<AwardRow>();
            public static List<AwardRow> Achievements = new List<AwardRow>();
            /// <summary>Extra energy purchases a day by VIP level (entry i: VIP level i + 1), from vip_limit_table.</summary>
            public static List<uint> VipPurchases = new List<uint>();
            /// <summary>VIP experience needed for each level (entry i: level i + 1), from the VIP xp_table.</summary>
            public static List<uint> VipExp = new List<uint>();
        }

        // The sheet names of Riches.canAfford: the money they pay, else the riches leaf.
        static readonly Dictionary<string, T3MoneyType> RewardMoney = new Dictionary<string, T3MoneyType>
        {
            { "money.sitem", T3MoneyType.UNBOUND_MONEY },
            { "bangdingyuanbao.sitem", T3MoneyType.BOUND_YUANBAO },
            { "yuanbao.sitem", T3MoneyType.UNBOUND_YUANBAO },
        };
        // glory.sitem pays PvP honour (the riches leaf USER:PVP_HONOR the shops spend).
        const string HonourSheet = "glory.sitem";

        static readonly string[] RichesLeaves = { "USER:POINTS0:POINTVALUE", "USER:POINTS1:POINTVALUE", "USER:POINTS2:POINTVALUE", "USER:PVP_HONOR" };

        /// <summary>Energy is bought with this money: bound yuanbao, the currency the energy window prices in.</summary>
        const T3MoneyType EnergyMoney = T3MoneyType.BOUND_YUANBAO;

        static partial void RegisterAwards(string dataRoot)
        {
            LoadAwardRules(dataRoot);
            Messages.SetDelegate("ENERGY:FILL_ENERGY", (ref BitMemStream m) => sCurrent.OnFillEnergy());
            Messages.SetDelegate("MISSION:COMMIT_VIP", (ref BitMemStream m) => sCurrent.OnCommitMission(ref m, AwardRules.VipMissions, "VIPREWAEDMISSION"));
            Messages.SetDelegate("MISSION:COMMIT_GROWUP", (ref BitMemStream m) => sCurrent.OnCommitMission(ref m, AwardRules.GrowUpMissions, "GROWUPMISSION"));
            Messages.SetDelegate("PRESENT:REQUIRE_LIST", (ref BitMemStream m) => sCurrent.SendPresentList());
            Messages.SetDelegate("PRESENT:GET", (ref BitMemStream m) => sCurrent.OnGetPresent(ref m));
            Messages.SetDelegate("MISSION:COMMIT_LOGIN", (ref BitMemStream m) => sCurrent.OnCommitMission(ref m, AwardRules.LoginMissions, "LOGINMISSION"));
            Messages.SetDelegate("MISSION:COMMIT_DAILY", (ref BitMemStream m) => sCurrent.OnCommitDaily(ref m));
            Messages.SetDelegate("MISSION:COMMIT_ACHIEVEMENT", (ref BitMemStream m) => sCurrent.OnCommitAchievement(ref m));
        }

        static void LoadAwardRules(string dataRoot)
        {
            string src = Path.Combine(dataRoot, "src");
            JsonNode rules = JsonNode.Parse(File.ReadAllText(Path.Combine(src, "awards.json")));
            AwardRules.Start = rules["start"].AsObject();
            AwardRules.EnergyBasePurchases = (int)rules["energy_base_purchases"];
            AwardRules.EnergyPrices.Clear();
            foreach (JsonNode p in rules["energy_prices"].AsArray()) AwardRules.EnergyPrices.Add((uint)p);
            AwardRules.VipMissions = Rows(rules["vip_missions"], "vip");
            AwardRules.GrowUpMissions = Rows(rules["growup_missions"], "level");
            AwardRules.RechargeMissions = Rows(rules["recharge_missions"], "recharged");
            AwardRules.Gifts = Rows(rules["gifts"], null);
            AwardRules.LoginMissions = Rows(rules["login_missions"], "days");
            AwardRules.DailyTasks = Rows(rules["daily_tasks"], "need");
            AwardRules.Achievements = Rows(rules["achievements"], "level");

            AwardRules.VipPurchases.Clear();
            JsonNode limit = JsonNode.Parse(File.ReadAllText(Path.Combine(src, "sheets", "other_vip_limit_table.json")));
            foreach (JsonNode row in limit["records"][0]["fields"][0]["list:Table"].AsArray())
                AwardRules.VipPurchases.Add((uint)row["row"][1]["u32:KunLunUseTimes"]);
            AwardRules.VipExp.Clear();
            JsonNode xp = JsonNode.Parse(File.ReadAllText(Path.Combine(src, "sheets", "other_xp_table.json")));
            foreach (JsonNode r in xp["records"].AsArray())
            {
                if ((string)r["path"] != "vip.xp_table") continue;
                foreach (JsonNode e in r["fields"][0]["list:Exp"].AsArray()) AwardRules.VipExp.Add((uint)(int)e["i32"]);
            }
        }

        static List<AwardRow> Rows(JsonNode list, string need)
        {
            List<AwardRow> rows = new List<AwardRow>();
            foreach (JsonNode n in list.AsArray())
            {
                AwardRow row = new AwardRow { Id = (uint)n["id"], Need = need == null ? 0 : (uint)n[need],
                    Title = (string)n["title"], Goal = (string)n["goal"], Kind = (string)n["kind"] };
                foreach (JsonNode r in n["rewards"].AsArray())
                    row.Rewards.Add(new Reward { Sheet = (string)r["sheet"], Quantity = (uint)r["quantity"] });
                rows.Add(row);
            }
            return rows;
        }

        /// <summary>Sets the energy of the character an account plays (the GM's way, as SetVip) and updates its client.</summary>
        public static void SetEnergy(Account a, uint energy)
        {
            foreach (Session s in SessionsOf(a))
            {
                if (s.Playing == null) continue;
                s.Playing.Energy = Math.Min(100u, energy);
                s.SendPlayerUpdate(new List<KeyValuePair<string, long>> { new KeyValuePair<string, long>("USER:ENERGY", s.Playing.Energy) });
            }
        }

        /// <summary>Sets an account's VIP level and experience (the GM's way; no payment reaches it) and updates the
        /// clients that play one of its characters.</summary>
        public static void SetVip(Account a, uint level, uint exp)
        {
            a.VipLevel = level;
            a.VipExp = exp;
            foreach (Session s in SessionsOf(a))
            {
                if (s.Playing == null) continue;
                List<KeyValuePair<string, long>> values = new List<KeyValuePair<string, long>>();
                s.AddVipValues(values);
                s.SendPlayerUpdate(values);
            }
        }

        internal partial class Session
        {
            partial void EnterAwards(List<KeyValuePair<string, long>> values)
            {
                Character c = Playing;
                if (c.Riches == null)
                {
                    c.Riches = new Dictionary<string, long>();
                    c.Energy = (uint)StartValue("ENERGY");
                }
                // A character kept from before a leaf was added gets its start value.
                foreach (string leaf in RichesLeaves) c.Riches.TryAdd(leaf, StartValue(leaf));
                foreach (string leaf in RichesLeaves) values.Add(new KeyValuePair<string, long>(leaf, c.Riches[leaf]));
                values.Add(new KeyValuePair<string, long>("USER:ENERGY", c.Energy));
                AddVipValues(values);
                AddMissionValues(values, AwardRules.GrowUpMissions, "GROWUPMISSION", c.Level);
                // Nothing is ever recharged (payment stays unpaid): the recharge missions stay out of reach.
                AddMissionValues(values, AwardRules.RechargeMissions, "RECHARGEMISSION", 0);
                c.LoginDays.Add(DateTime.UtcNow.Date);
                AddMissionValues(values, AwardRules.LoginMissions, "LOGINMISSION", (uint)c.LoginDays.Count);
                AddDailyValues(values);
                AddAchievementValues(values);
            }

            /// <summary>A level change: the grow-up missions and achievements as entering the world sends them.</summary>
            partial void LevelAwards(List<KeyValuePair<string, long>> values)
            {
                AddMissionValues(values, AwardRules.GrowUpMissions, "GROWUPMISSION", Playing.Level);
                AddAchievementValues(values);
            }

            static long StartValue(string leaf)
            {
                string key = leaf.Substring(leaf.IndexOf(':') + 1);
                if (key == "POINTS0:POINTVALUE") key = "FRIEND_POINT";
                else if (key == "POINTS1:POINTVALUE") key = "LINGQI";
                else if (key == "POINTS2:POINTVALUE") key = "OFFLINE_FRIEND_POINT";
                JsonNode v = AwardRules.Start[key];
                return v == null ? 0 : (long)v;
            }

            internal void AddVipValues(List<KeyValuePair<string, long>> values)
            {
                values.Add(new KeyValuePair<string, long>("USER:VIP_LEVEL", Account.VipLevel));
                values.Add(new KeyValuePair<string, long>("USER:VIP_EXP_VALUE", Account.VipExp));
                values.Add(new KeyValuePair<string, long>("USER:BUY_ENERGY_TIMES", EnergyPurchasesLeft()));
                values.Add(new KeyValuePair<string, long>("USER:BUY_ENERGY_PRICE", EnergyPrice()));
                AddMissionValues(values, AwardRules.VipMissions, "VIPREWAEDMISSION", Account.VipLevel);
            }

            /// <summary>The mission rows on branch db with their rewards (sheet id, quantity): CanCommit once reached is at
            /// least the row's need, Commited once taken.</summary>
            void AddMissionValues(List<KeyValuePair<string, long>> values, List<AwardRow> rows, string db, uint reached)
            {
                for (int i = 0; i < rows.Count; i++)
                {
                    AwardRow row = rows[i];
                    string b = db + ":" + i + ":";
                    long state = Playing.AwardsTaken.Contains(row.Id) ? 2 : (reached >= row.Need ? 1 : 0);
                    values.Add(new KeyValuePair<string, long>(b + "MISSIONID", row.Id));
                    values.Add(new KeyValuePair<string, long>(b + "State", state));
                    for (int r = 0; r < row.Rewards.Count && r < 6; r++)
                    {
                        values.Add(new KeyValuePair<string, long>(b + "REWARDS" + r + ":SHEET", ShopSheetId(row.Rewards[r].Sheet)));
                        values.Add(new KeyValuePair<string, long>(b + "REWARDS" + r + ":QUANTITY", row.Rewards[r].Quantity));
                    }
                }
            }

            /// <summary>A daily task's or achievement's row on branch db, slot i: id, state, title (DESC) and goal
            /// (GOALS:0:TEXT) as string ids, and its rewards (sheet id, quantity).</summary>
            static void AddGoalValues(List<KeyValuePair<string, long>> values, string db, int i, AwardRow row, long state, int rewards)
            {
                string b = db + ":" + i + ":";
                values.Add(new KeyValuePair<string, long>(b + "MISSIONID", row.Id));
                values.Add(new KeyValuePair<string, long>(b + "State", state));
                values.Add(new KeyValuePair<string, long>(b + "DESC", StringId(row.Title)));
                values.Add(new KeyValuePair<string, long>(b + "GOALS:0:TEXT", StringId(row.Goal)));
                for (int r = 0; r < row.Rewards.Count && r < rewards; r++)
                {
                    values.Add(new KeyValuePair<string, long>(b + "REWARDS" + r + ":SHEET", ShopSheetId(row.Rewards[r].Sheet)));
                    values.Add(new KeyValuePair<string, long>(b + "REWARDS" + r + ":QUANTITY", row.Rewards[r].Quantity));
                }
            }

            /// <summary>How far a daily task's kind is today: login 1 once entered, energy the purchases made.</summary>
            uint DailyProgress(AwardRow row)
            {
                if (row.Kind == "login") return Playing.LoginDays.Contains(DateTime.UtcNow.Date) ? 1u : 0u;
                if (row.Kind == "energy") return (uint)Playing.EnergyBought;
                return 0;
            }

            bool DailyTakenToday(AwardRow row)
            {
                DateTime day;
                return Playing.DailyTaken.TryGetValue(row.Id, out day) && day == DateTime.UtcNow.Date;
            }

            /// <summary>The daily tasks (DailyState: 1 under way, 2 claimable, 3 done today).</summary>
            void AddDailyValues(List<KeyValuePair<string, long>> values)
            {
                for (int i = 0; i < AwardRules.DailyTasks.Count; i++)
                {
                    AwardRow row = AwardRules.DailyTasks[i];
                    long state = DailyTakenToday(row) ? 3 : (DailyProgress(row) >= row.Need ? 2 : 1);
                    AddGoalValues(values, "DAILY", i, row, state, 2);
                }
            }

            /// <summary>The achievements (AchieveState: 0 under way, 1 achieved, 2 reward taken).</summary>
            void AddAchievementValues(List<KeyValuePair<string, long>> values)
            {
                for (int i = 0; i < AwardRules.Achievements.Count; i++)
                {
                    AwardRow row = AwardRules.Achievements[i];
                    long state = Playing.AwardsTaken.Contains(row.Id) ? 2 : (Playing.Level >= row.Need ? 1 : 0);
                    AddGoalValues(values, "ACHIEVEMENT", i, row, state, 1);
                }
            }

            /// <summary>MISSION:COMMIT_DAILY: pays a daily task claimable today.</summary>
            public void OnCommitDaily(ref BitMemStream m)
            {
                uint id = 0;
                m.Serial(ref id);
                if (Playing == null) return;
                AwardRow row = AwardRules.DailyTasks.Find(r => r.Id == id);
                if (row == null || DailyTakenToday(row) || DailyProgress(row) < row.Need)
                {
                    Log("#" + Id + " commit DAILY " + id + " refused (unknown, taken today or not reached)");
                    return;
                }
                Playing.DailyTaken[id] = DateTime.UtcNow.Date;
                List<KeyValuePair<string, long>> values = new List<KeyValuePair<string, long>>();
                Pay(row.Rewards, values);
                AddDailyValues(values);
                Log("#" + Id + " commit DAILY " + id);
                SendPlayerUpdate(values);
            }

            /// <summary>MISSION:COMMIT_ACHIEVEMENT: pays an achieved achievement once.</summary>
            public void OnCommitAchievement(ref BitMemStream m)
            {
                uint id = 0;
                m.Serial(ref id);
                if (Playing == null) return;
                AwardRow row = AwardRules.Achievements.Find(r => r.Id == id);
                if (row == null || Playing.AwardsTaken.Contains(id) || Playing.Level < row.Need)
                {
                    Log("#" + Id + " commit ACHIEVEMENT " + id + " refused (unknown, taken or not achieved)");
                    return;
                }
                Playing.AwardsTaken.Add(id);
                List<KeyValuePair<string, long>> values = new List<KeyValuePair<string, long>>();
                Pay(row.Rewards, values);
                AddAchievementValues(values);
                Log("#" + Id + " commit ACHIEVEMENT " + id);
                SendPlayerUpdate(values);
            }

            int EnergyPurchasesLeft()
            {
                int perDay = AwardRules.EnergyBasePurchases;
                uint vip = Account.VipLevel;
                if (vip > 0 && vip <= AwardRules.VipPurchases.Count) perDay += (int)AwardRules.VipPurchases[(int)vip - 1];
                return Math.Max(0, perDay - Playing.EnergyBought);
            }

            uint EnergyPrice()
            {
                List<uint> prices = AwardRules.EnergyPrices;
                return prices[Math.Min(Playing.EnergyBought, prices.Count - 1)];
            }

            /// <summary>Adds energy (up to the maximum, 100) and updates USER:ENERGY; for friend energy collected.</summary>
            public void AddEnergy(uint amount)
            {
                if (Playing == null || amount == 0) return;
                Playing.Energy = Math.Min(100u, Playing.Energy + amount);
                SendPlayerUpdate(new List<KeyValuePair<string, long>> { new KeyValuePair<string, long>("USER:ENERGY", Playing.Energy) });
            }

            internal void SendPlayerUpdate(List<KeyValuePair<string, long>> values)
            {
                BitMemStream body = Body("DB_UPD_PLR");
                Database.WriteDelta(body, ServerTick, values);
                Send(body);
            }

            /// <summary>Energy bought with bound yuanbao: refills to the maximum while purchases are left today; full energy
            /// or too little bound yuanbao is refused with its message.</summary>
            public void OnFillEnergy()
            {
                Character c = Playing;
                if (c == null) return;
                int left = EnergyPurchasesLeft();
                uint price = EnergyPrice();
                if (left <= 0 || c.Energy >= 100 || !TakeMoney(EnergyMoney, price))
                {
                    Log("#" + Id + " FILL_ENERGY refused (" + left + " purchases left, price " + price + ", " + Money(EnergyMoney) + " bound yuanbao, energy " + c.Energy + ")");
                    if (left > 0) SendMessageKey(c.Energy >= 100 ? "ENERGY_FULL" : "BOUND_YUANBAO_NOT_ENOUGH");
                    return;
                }
                c.Energy = 100;
                c.EnergyBought++;
                Log("#" + Id + " FILL_ENERGY for " + price + " bound yuanbao (" + EnergyPurchasesLeft() + " purchases left)");
                List<KeyValuePair<string, long>> values = new List<KeyValuePair<string, long>>
                {
                    new KeyValuePair<string, long>("USER:ENERGY", c.Energy),
                    new KeyValuePair<string, long>("USER:BUY_ENERGY_TIMES", EnergyPurchasesLeft()),
                    new KeyValuePair<string, long>("USER:BUY_ENERGY_PRICE", EnergyPrice()),
                };
                AddDailyValues(values);
                SendPlayerUpdate(values);
            }

            /// <summary>Pays a reward mission of rows (branch db) once its state is CanCommit.</summary>
            public void OnCommitMission(ref BitMemStream m, List<AwardRow> rows, string db)
            {
                uint id = 0;
                m.Serial(ref id);
                Character c = Playing;
                if (c == null) return;
                int index = rows.FindIndex(r => r.Id == id);
                uint reached = db == "VIPREWAEDMISSION" ? Account.VipLevel : db == "LOGINMISSION" ? (uint)c.LoginDays.Count : c.Level;
                if (index < 0 || c.AwardsTaken.Contains(id) || reached < rows[index].Need)
                {
                    Log("#" + Id + " commit " + db + " " + id + " refused (unknown, taken or not reached)");
                    return;
                }
                c.AwardsTaken.Add(id);
                List<KeyValuePair<string, long>> values = new List<KeyValuePair<string, long>>();
                Pay(rows[index].Rewards, values);
                AddMissionValues(values, rows, db, reached);
                Log("#" + Id + " commit " + db + " " + id);
                SendPlayerUpdate(values);
                if (db == "GROWUPMISSION") SendMessageKey("GROWUP_MISSION_DONE");
            }

            void Pay(List<Reward> rewards, List<KeyValuePair<string, long>> values)
            {
                foreach (Reward r in rewards)
                {
                    T3MoneyType money;
                    if (RewardMoney.TryGetValue(r.Sheet, out money)) { AddMoney(money, r.Quantity); continue; }
                    if (r.Sheet != HonourSheet) { Log("#" + Id + " reward " + r.Sheet + " (not answered: no such riches)"); continue; }
                    long honour;
                    Playing.Riches.TryGetValue("USER:PVP_HONOR", out honour);
                    Playing.Riches["USER:PVP_HONOR"] = honour + r.Quantity;
                    values.Add(new KeyValuePair<string, long>("USER:PVP_HONOR", honour + r.Quantity));
                }
            }

            /// <summary>PRESENT:LIST: the update time, then each gift not yet taken: its activity id and its items
            /// (sheet id, count).</summary>
            public void SendPresentList()
            {
                if (Playing == null) return;
                List<AwardRow> open = AwardRules.Gifts.FindAll(g => !Playing.AwardsTaken.Contains(g.Id));
                BitMemStream body = Body("PRESENT:LIST");
                uint time = (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                uint count = (uint)open.Count;
                body.Serial(ref time);
                body.Serial(ref count);
                foreach (AwardRow g in open)
                {
                    uint id = g.Id, items = (uint)g.Rewards.Count;
                    body.Serial(ref id);
                    body.Serial(ref items);
                    foreach (Reward r in g.Rewards)
                    {
                        uint sheet = ShopSheetId(r.Sheet), quantity = r.Quantity;
                        body.Serial(ref sheet);
                        body.Serial(ref quantity);
                    }
                }
                Send(body);
            }

            public void OnGetPresent(ref BitMemStream m)
            {
                uint id = 0;
                m.Serial(ref id);
                if (Playing == null) return;
                AwardRow gift = AwardRules.Gifts.Find(g => g.Id == id);
                if (gift == null || Playing.AwardsTaken.Contains(id))
                {
                    Log("#" + Id + " PRESENT:GET " + id + " refused (no such gift or taken)");
                    SendPresentList();
                    return;
                }
                Playing.AwardsTaken.Add(id);
                List<KeyValuePair<string, long>> values = new List<KeyValuePair<string, long>>();
                Pay(gift.Rewards, values);
                Log("#" + Id + " PRESENT:GET " + id);
                SendPlayerUpdate(values);
                SendPresentList();
            }
        }
    }
}
