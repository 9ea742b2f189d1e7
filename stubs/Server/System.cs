// Stand-in for the game server's system services (the system and HUD part of the stand-in server): the GM commands that
// the client sends as DEBUG:CMD (bool addEntity, string destination, string command, string arguments). It carries out
// the ones it can on the sender's character - "ug LEVEL" sets the level (DB_UPD_PLR, a level change), "money N" adds N
// (or takes -N of) the character's unbound money through the items part, "vip LEVEL" sets the account's VIP level (awards' SetVip),
// "energy N" sets the character's energy (USER:ENERGY) - answers each
// command with a line on the system chat channel (STRING:CHAT), and logs the rest as not answered.
// On HTTP: the activation codes (/activation?userName=&gameId=&gatewayId=&keyCode=, the ActivationCodeURL of
// client_config): the text 1 for a code it holds that is still free (the code is then used by that account), -1201 for
// a used one, 0 for a code it does not hold. The GM service page (/gm, the GMUrl of client_config, as
// T3GMManager.CreatRequestUrl signs it): the player's role and server, or a refusal when the sign (MD5 of account, the client's key and time) does not match; its back link ("unity:exit") closes the
// web view. COMMAND:OpenFunc (a new-function banner tapped) is kept on the character.
// The platform SDK's login (/login with an empty pwd and tk): the token the sign-in service stand-in (the native layer)
// made, "<unix time>-<md5 hex of name:time:key>" (key: env GAME_SDK_KEY, default "standin-sdk-key"), at most 10 minutes
// old; the platform's user gets an account of that name at its first login (no password: it logs in through the SDK).
// Levels: the experience a level needs to go up is the player row of the xp_table sheet the client ships
// (data/src/sheets/other_xp_table.json; entry i: level i, past its end the last); every experience gained (kills, quest
// hand-ins, dungeon scores and sweep runs) goes through GainExp, which raises the level while the need is reached and
// carries the rest over. A level change (by experience or ug) sends the level, the next need (USER:MAX_EXP), the HP and
// MP bars of the new maximum, the award states that entering the world sends (grow-up missions, achievements) and the
// forced tutorial it reaches.
// Forced tutorials: data/src/guides.json gives each guide step of the client's guide list (lang guide_zh-CN.xml) the
// level from which a character gets it; on entering the world and on each level change the first step not yet sent
// whose level is reached goes out (AIS_EGS_CLIENT, flag GUIDES, one parameter: the step's id), once a character.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using FenteDex;
using ZenraLix;

namespace GameServer
{
    public partial class Character
    {
        /// <summary>The windows (Common.Window) whose new-function banner the player tapped.</summary>
        public HashSet<int> FunctionsMet { get; set; } = new HashSet<int>();
        /// <summary>The guide steps sent to this character (GUIDES).</summary>
        public HashSet<string> GuidesSent { get; set; } = new HashSet<string>();
    }

    public static partial class GameService
    {
        // Activation code -> the account that used it ("" while free).
        static readonly Dictionary<string, string> sActivationCodes = new Dictionary<string, string>();

        /// <summary>Guide steps (ids of the client's guide list) and the level from which each is sent, in order.</summary>
        static readonly List<KeyValuePair<string, uint>> sGuides = new List<KeyValuePair<string, uint>>();

        /// <summary>The experience each level needs to go up (entry i: level i), the player row of the xp_table sheet.</summary>
        static readonly List<uint> sLevelExp = new List<uint>();

        /// <summary>The experience level needs to go up (past the sheet's end, its last entry's).</summary>
        public static uint ExpNeed(uint level)
        {
            lock (sLevelExp) return sLevelExp[(int)Math.Min(level, (uint)sLevelExp.Count - 1)];
        }

        static partial void RegisterSystem(string dataRoot)
        {
            lock (sGuides)
            {
                sGuides.Clear();
                string file = System.IO.Path.Combine(dataRoot, "src", "guides.json");
                if (System.IO.File.Exists(file))
                    using (System.Text.Json.JsonDocument doc = System.Text.Json.JsonDocument.Parse(System.IO.File.ReadAllText(file)))
                        foreach (System.Text.Json.JsonElement g in doc.RootElement.GetProperty("guides").EnumerateArray())
                            sGuides.Add(new KeyValuePair<string, uint>(g.GetProperty("id").GetString(), g.GetProperty("level").GetUInt32()));
            }
            lock (sLevelExp)
            {
                sLevelExp.Clear();
                string file = System.IO.Path.Combine(dataRoot, "src", "sheets", "other_xp_table.json");
                using (System.Text.Json.JsonDocument doc = System.Text.Json.JsonDocument.Parse(System.IO.File.ReadAllText(file)))
                    foreach (System.Text.Json.JsonElement r in doc.RootElement.GetProperty("records").EnumerateArray())
                        if (r.GetProperty("path").GetString() == "player.xp_table")
                            foreach (System.Text.Json.JsonElement e in r.GetProperty("fields")[0].GetProperty("list:Exp").EnumerateArray())
                                sLevelExp.Add(e.GetProperty("i32").GetUInt32());
            }
            Messages.SetDelegate("DEBUG:CMD", (ref BitMemStream m) => Current.OnDebugCommand(ref m));
            Messages.SetDelegate("COMMAND:OpenFunc", (ref BitMemStream m) => Current.OnOpenFunction(ref m));
            lock (sActivationCodes)
            {
                sActivationCodes.Clear();
                sActivationCodes["GIFT2026"] = "";
                sActivationCodes["WELCOME12345"] = "";
                sActivationCodes["USEDCODE0001"] = "someone";
            }
            if (!Program.Routes.Contains(SystemRoute)) Program.Routes.Add(SystemRoute);
        }

        static readonly Random sCookies = new Random();

        /// <summary>The account a platform SDK login opens, or null when the token is not the sign-in service's for that
        /// name or is older than 10 minutes.</summary>
        public static Account SdkLogin(string user, string token)
        {
            string key = Environment.GetEnvironmentVariable("GAME_SDK_KEY");
            if (string.IsNullOrEmpty(key)) key = "standin-sdk-key";
            int dash = token.IndexOf('-');
            long time;
            if (dash <= 0 || !long.TryParse(token.Substring(0, dash), out time)) { Log("sdk login " + user + ": bad token"); return null; }
            string signedTime = token.Substring(0, dash);
            string sign = Convert.ToHexString(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(user + ":" + signedTime + ":" + key))).ToLowerInvariant();
            if (sign != token.Substring(dash + 1)) { Log("sdk login " + user + ": the token is not the sign-in service's"); return null; }
            if (Math.Abs(DateTimeOffset.UtcNow.ToUnixTimeSeconds() - time) > 600) { Log("sdk login " + user + ": the token is too old"); return null; }
            Account a = Accounts.Shared.Find(user) ?? Accounts.Shared.Register(user, "", false);
            if (a == null) return null;
            lock (sCookies) a.CookieKey = (uint)sCookies.Next(1, int.MaxValue);
            Log("sdk login " + a.Name + " (user id " + a.UserId + ")");
            return a;
        }

        static bool SystemRoute(HttpListenerContext context, string path)
        {
            switch (path)
            {
                case "/activation": Activation(context); return true;
                case "/gm": GmPage(context); return true;
            }
            return false;
        }

        static void Activation(HttpListenerContext context)
        {
            string user = context.Request.QueryString["userName"] ?? "";
            string code = (context.Request.QueryString["keyCode"] ?? "").Trim();
            string answer;
            lock (sActivationCodes)
            {
                string usedBy;
                if (!sActivationCodes.TryGetValue(code, out usedBy)) answer = "0";
                else if (usedBy.Length > 0) answer = "-1201";
                else
                {
                    sActivationCodes[code] = user;
                    answer = "1";
                }
            }
            Log("activation code " + code + " for " + user + " -> " + answer);
            Program.Send(context, 200, "text/plain", Encoding.UTF8.GetBytes(answer));
        }

        // The GM sign key of the client (T3GMManager.Md5Key).
        const string GmSignKey = "GM_SIGN_KEY_PLACEHOLDER";

        static void GmPage(HttpListenerContext context)
        {
            var q = context.Request.QueryString;
            string account = q["playerAccount"] ?? "", time = q["time"] ?? "", sign = q["sign"] ?? "";
            string expected = Convert.ToHexString(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(account + GmSignKey + time))).ToLowerInvariant();
            StringBuilder page = new StringBuilder("<html><body>");
            if (account.Length == 0 || sign.ToLowerInvariant() != expected)
            {
                page.Append("<p>GM service: the request is not signed.</p>");
            }
            else
            {
                page.Append("<p>GM service for ").Append(WebUtility.HtmlEncode(q["gameRole"] ?? ""))
                    .Append(" on ").Append(WebUtility.HtmlEncode(q["gameServer"] ?? "")).Append(".</p>");
                page.Append("<p>Account ").Append(WebUtility.HtmlEncode(account)).Append(", player ").Append(WebUtility.HtmlEncode(q["playerId"] ?? "")).Append(".</p>");
            }
            page.Append("<a href=\"unity:exit\">Back to the game</a></body></html>");
            Log("GM page for " + account + (sign.ToLowerInvariant() == expected ? "" : " (bad sign)"));
            Program.Send(context, 200, "text/html; charset=utf-8", Encoding.UTF8.GetBytes(page.ToString()));
        }

        /// <summary>The account that used the activation code (null: a free or unknown code).</summary>
        public static string ActivationCodeUser(string code)
        {
            lock (sActivationCodes)
            {
                string usedBy;
                return sActivationCodes.TryGetValue(code, out usedBy) && usedBy.Length > 0 ? usedBy : null;
            }
        }

        internal partial class Session
        {
            public void OnDebugCommand(ref BitMemStream m)
            {
                bool addEntity = false;
                string dst = string.Empty, command = string.Empty, args = string.Empty;
                m.Serial(ref addEntity);
                m.Serial(ref dst);
                m.Serial(ref command);
                m.Serial(ref args);
                Log("#" + Id + " DEBUG:CMD " + dst + " " + command + " " + args);
                if (Playing == null)
                {
                    Log("#" + Id + " DEBUG:CMD without a character (not answered)");
                    return;
                }
                switch (command.ToLowerInvariant())
                {
                    case "ug":
                        SetLevel(args);
                        break;
                    case "money":
                        ChangeMoney(args);
                        break;
                    case "vip":
                        SetVipLevel(args);
                        break;
                    case "energy":
                        SetEnergy(args);
                        break;
                    default:
                        Log("#" + Id + " DEBUG:CMD " + command + " (not answered)");
                        SystemLine("unknown command: " + command);
                        break;
                }
            }

            /// <summary>A new-function banner was tapped (MsgDebug.openFunc): the character has met that window.</summary>
            public void OnOpenFunction(ref BitMemStream m)
            {
                int window = 0;
                m.Serial(ref window);
                if (Playing == null) return;
                bool first = Playing.FunctionsMet.Add(window);
                Log("#" + Id + " COMMAND:OpenFunc " + (Common.Window)window + (first ? "" : " (again)"));
            }

            void SetLevel(string args)
            {
                uint level;
                if (!uint.TryParse(args.Trim(), out level) || level < 1 || level > ushort.MaxValue)
                {
                    SystemLine("ug: a level from 1 is needed, not \"" + args + "\"");
                    return;
                }
                uint old = Playing.Level;
                Playing.Level = level;
                List<KeyValuePair<string, long>> values = new List<KeyValuePair<string, long>>();
                LevelValues(values);
                BitMemStream db = Body("DB_UPD_PLR");
                Database.WriteDelta(db, ServerTick, values);
                Send(db, SystemLineBody("level " + old + " -> " + level));
                SendBars(Playing, false);
                SendGuide();
            }

            /// <summary>Experience gained: while the level's need is reached the level goes up and the rest carries over.</summary>
            internal void GainExp(uint exp)
            {
                Character c = Playing;
                uint old = c.Level;
                c.Exp += exp;
                while (c.Exp >= ExpNeed(c.Level))
                {
                    c.Exp -= ExpNeed(c.Level);
                    c.Level++;
                }
                List<KeyValuePair<string, long>> values = new List<KeyValuePair<string, long>> { new KeyValuePair<string, long>("USER:EXP_VALUE", c.Exp) };
                if (c.Level != old) LevelValues(values);
                SendPlayerUpdate(values);
                if (c.Level == old) return;
                Log("#" + Id + " " + c.Name + " levels up " + old + " -> " + c.Level + " (" + c.Exp + "/" + ExpNeed(c.Level) + ")");
                SendBars(c, false);
                SendGuide();
            }

            /// <summary>A level change's values: the level, its need and the award states it may reach.</summary>
            void LevelValues(List<KeyValuePair<string, long>> values)
            {
                values.Add(new KeyValuePair<string, long>("USER:LEVEL", Playing.Level));
                values.Add(new KeyValuePair<string, long>("USER:MAX_EXP", ExpNeed(Playing.Level)));
                LevelAwards(values);
            }

            partial void LevelAwards(List<KeyValuePair<string, long>> values);

            partial void EnteredSystem()
            {
                SendGuide();
            }

            /// <summary>The first guide step not yet sent whose level the character has reached (AIS_EGS_CLIENT GUIDES).</summary>
            void SendGuide()
            {
                if (Playing == null) return;
                string id = null;
                lock (sGuides)
                    foreach (KeyValuePair<string, uint> g in sGuides)
                        if (g.Value <= Playing.Level && !Playing.GuidesSent.Contains(g.Key)) { id = g.Key; break; }
                if (id == null) return;
                Playing.GuidesSent.Add(id);
                uint flag = (uint)T3MsgHandle.MsgFlag.GUIDES, count = 1;
                BitMemStream guide = Body("AIS_EGS_CLIENT");
                guide.Serial(ref flag);
                guide.Serial(ref count);
                guide.Serial(ref id);
                Send(guide);
                Log("#" + Id + " GUIDES " + id + " to " + Playing.Name);
            }

            void SetVipLevel(string args)
            {
                uint level;
                if (!uint.TryParse(args.Trim(), out level) || level > byte.MaxValue)
                {
                    SystemLine("vip: a level from 0 is needed, not \"" + args + "\"");
                    return;
                }
                uint old = Account.VipLevel;
                GameService.SetVip(Account, level, Account.VipExp);
                SystemLine("vip " + old + " -> " + level);
            }

            void SetEnergy(string args)
            {
                uint energy;
                if (!uint.TryParse(args.Trim(), out energy) || energy > 100)
                {
                    SystemLine("energy: a value from 0 to 100 is needed, not \"" + args + "\"");
                    return;
                }
                uint old = Playing.Energy;
                Playing.Energy = energy;
                SendPlayerUpdate(new List<KeyValuePair<string, long>> { new KeyValuePair<string, long>("USER:ENERGY", energy) });
                SystemLine("energy " + old + " -> " + energy);
            }

            void ChangeMoney(string args)
            {
                long amount;
                if (!long.TryParse(args.Trim(), out amount) || amount == 0)
                {
                    SystemLine("money: an amount other than 0 is needed, not \"" + args + "\"");
                    return;
                }
                long old = Money(T3MoneyType.UNBOUND_MONEY);
                if (amount > 0) AddMoney(T3MoneyType.UNBOUND_MONEY, amount);
                else if (!TakeMoney(T3MoneyType.UNBOUND_MONEY, -amount))
                {
                    SystemLine("money: only " + old + " to take from");
                    return;
                }
                SystemLine("money " + old + " -> " + Money(T3MoneyType.UNBOUND_MONEY));
            }

            /// <summary>A line on the system chat channel from nobody (STRING:CHAT).</summary>
            public void SystemLine(string text)
            {
                Send(SystemLineBody(text));
            }

            static BitMemStream SystemLineBody(string text)
            {
                BitMemStream body = Body("STRING:CHAT");
                ulong sender = 0;
                uint senderName = 0;
                byte channel = (byte)Common.TChatChannel.system, color = 0;
                body.SerialUInt64(ref sender);
                body.Serial(ref senderName);
                body.Serial(ref channel);
                body.Serial(ref color);
                body.SerialUnicodeString(ref text);
                return body;
            }
        }
    }
}
