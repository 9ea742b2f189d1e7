// Stand-in for the game's login server (second part of the stand-in server): the HTTP requests of LoginManager, on the
// shard's login address (config login_config: http://{login_addr}/login, /register, /quickregister).
//   GET /login?cv=&lv=&user=&pwd=&shardid=&chid=&adid=&md5key0=&md5key1=&device=
//       LoginResponse JSON: ret_code 1 and ctl_code 1 (CtlCode.LoginGame) with values [cookie "addr|key|uid" in hex,
//       "127.0.0.1:<game port>"]; a wrong account or password: ret_code RetWrongPassword, which the client shows as
//       its message code of that number (MessageCodeMgr.ShowMessage(ret_code)).
//       With an empty pwd and &gid=&tk=&sv= (the platform SDK's login): the sign-in service's token (GameService.SdkLogin).
//   GET /register?cmd=register&account=&passwd=   the text "1", or a message code the client shows; a guest account of the
//       quick registration still a guest becomes a registered one with the password sent
//   GET /quickregister?cmd=generatePassport&account=   CGeneratePassportResult JSON of a new guest account
//   GET /admin/drop[?account=NAME]   closes the game connections (of one account), as a server would drop them
using System;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
    public static class LoginService
    {
        // LoginResponse.ret_code / ctl_code (CtlCode: Undefine 0, LoginGame 1, UpdateSrvList 2)
        public const int RetOk = 1, RetWrongPassword = 2, RetBadRequest = 3;
        public const int CtlLoginGame = 1;

        /// <summary>The address of the game connection the login hands out.</summary>
        public static string GameAddress { get { return "127.0.0.1:" + GameService.Port; } }

        public static bool Route(HttpListenerContext context, string path)
        {
            switch (path)
            {
                case "/login": Login(context); return true;
                case "/register": Register(context); return true;
                case "/quickregister": QuickRegister(context); return true;
                case "/admin/drop": Drop(context); return true;
            }
            return false;
        }

        static void Login(HttpListenerContext context)
        {
            string user = context.Request.QueryString["user"];
            string pwd = context.Request.QueryString["pwd"];
            JsonObject reply = new JsonObject();
            JsonArray values = new JsonArray();
            string token = context.Request.QueryString["tk"];
            if (!string.IsNullOrEmpty(user) && string.IsNullOrEmpty(pwd) && !string.IsNullOrEmpty(token))
            {
                // The platform SDK's login (&gid=&tk=&sv=): the sign-in service's token instead of a password.
                Account a = GameService.SdkLogin(user, token);
                reply["ret_code"] = a != null ? RetOk : RetWrongPassword;
                reply["ctl_code"] = a != null ? CtlLoginGame : 0;
                if (a != null) { values.Add(Cookie(a)); values.Add(GameAddress); }
            }
            else if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(pwd))
            {
                reply["ret_code"] = RetBadRequest;
                reply["ctl_code"] = 0;
            }
            else
            {
                Account a = Accounts.Shared.Login(user, pwd);
                if (a == null)
                {
                    reply["ret_code"] = RetWrongPassword;
                    reply["ctl_code"] = 0;
                    Console.WriteLine("Server: login " + user + ": wrong account or password");
                }
                else
                {
                    reply["ret_code"] = RetOk;
                    reply["ctl_code"] = CtlLoginGame;
                    values.Add(Cookie(a));
                    values.Add(GameAddress);
                    Console.WriteLine("Server: login " + a.Name + " (user id " + a.UserId + ") -> game " + GameAddress);
                }
            }
            reply["values"] = values;
            reply["events"] = new JsonArray();
            Program.Send(context, 200, "application/json", Encoding.UTF8.GetBytes(reply.ToJsonString()));
        }

        /// <summary>The login cookie "addr|key|uid" in hex (LoginCookie.SetFromString).</summary>
        public static string Cookie(Account a)
        {
            return "7f000001|" + a.CookieKey.ToString("x") + "|" + a.UserId.ToString("x");
        }

        static void Register(HttpListenerContext context)
        {
            string account = context.Request.QueryString["account"];
            string passwd = context.Request.QueryString["passwd"];
            string answer;
            Account guest = string.IsNullOrEmpty(account) ? null : Accounts.Shared.Find(account);
            if (context.Request.QueryString["cmd"] != "register" || string.IsNullOrEmpty(account) || string.IsNullOrEmpty(passwd))
                answer = "Err_RegisterAccountFaild";
            else if (guest != null && guest.Guest)
            {
                // The passport that the quick registration handed out, registered with the password sent (the
                // suggested one or the user's own).
                guest.PasswordHash = passwd.ToLowerInvariant();
                guest.Guest = false;
                Accounts.Shared.Changed();
                answer = "1";
            }
            else if (Accounts.Shared.Register(account, passwd, false) == null)
                answer = "Err_RegisterAccountFaild";
            else
                answer = "1";
            Console.WriteLine("Server: register " + account + " -> " + answer);
            Program.Send(context, 200, "text/plain", Encoding.UTF8.GetBytes(answer));
        }

        static void QuickRegister(HttpListenerContext context)
        {
            JsonObject reply = new JsonObject();
            if (context.Request.QueryString["cmd"] != "generatePassport")
            {
                reply["UserName"] = "";
                reply["Password"] = "";
                reply["ResultCode"] = RetBadRequest;
                reply["IsSuccess"] = 0;
            }
            else
            {
                string password;
                Account a = Accounts.Shared.CreateGuest(out password);
                reply["UserName"] = a.Name;
                reply["Password"] = password;
                reply["ResultCode"] = RetOk;
                reply["IsSuccess"] = 1;
                Console.WriteLine("Server: guest account " + a.Name);
            }
            reply["Pad"] = "";
            Program.Send(context, 200, "application/json", Encoding.UTF8.GetBytes(reply.ToJsonString()));
        }

        static void Drop(HttpListenerContext context)
        {
            int n = GameService.Drop(context.Request.QueryString["account"]);
            Program.Send(context, 200, "text/plain", Encoding.UTF8.GetBytes("dropped " + n + "\n"));
        }
    }
}
