// Stand-in for the game's server that WeChatSingleton talks to: login (registers a user and reports
// the bonuses taken so far), take_bonus (checks the signed amount and adds it) and take_bonus/delete
// (clears a user's bonuses). All state is kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace GameServer
{
    public static class Program
    {
        // Cents that one user may take in all: the withdraw items' amounts summed (3 x 0.30 + 2 x 0.50).
        private const int MaxAmount = 190;

        private static readonly Dictionary<string, int> m_totals = new Dictionary<string, int>();
        private static readonly object m_lock = new object();
        private static string m_key;

        public static void Main(string[] args)
        {
            string port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAMESERVER_PORT");
            if (string.IsNullOrEmpty(port))
            {
                port = "8123";
            }
            m_key = Environment.GetEnvironmentVariable("GAMESERVER_SIGN_KEY");
            if (string.IsNullOrEmpty(m_key))
            {
                m_key = "YOUR_SIGN_KEY";
            }

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("GameServer listening on http://127.0.0.1:" + port);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                Task.Run(() => __Handle(context));
            }
        }

        private static void __Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath;
            int status = 200;
            Reply reply;
            if (request.HttpMethod == "GET" && path == "/login/get_wx_login_user_msg")
            {
                reply = __Login(request.QueryString["user_id"]);
            }
            else if (request.HttpMethod == "POST" && path == "/api/wechat/take_bonus")
            {
                string body;
                using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                reply = __TakeBonus(body);
            }
            else if (request.HttpMethod == "GET" && path == "/api/wechat/take_bonus/delete")
            {
                reply = __TakeBonusDelete(request.QueryString["userId"]);
            }
            else
            {
                status = 404;
                reply = new Reply { code = 404, msg = "not found" };
            }

            byte[] bytes = JsonSerializer.SerializeToUtf8Bytes(reply);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
            Console.WriteLine(request.HttpMethod + " " + path + " -> " + reply.code);
        }

        private static Reply __Login(string userId)
        {
            if (string.IsNullOrEmpty(userId))
            {
                return new Reply { code = 1003, msg = "user_id missing" };
            }
            int total;
            lock (m_lock)
            {
                if (!m_totals.TryGetValue(userId, out total))
                {
                    m_totals[userId] = 0;
                }
            }
            return new Reply
            {
                code = 0,
                msg = "ok",
                data = new LoginData
                {
                    user_id = userId,
                    nick_name = "user" + userId,
                    head_image = "",
                    share_code = userId,
                    download_url = "",
                    max_amount = MaxAmount,
                    total_amount = total
                }
            };
        }

        private static Reply __TakeBonus(string body)
        {
            int userId, amount;
            string sign;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(body))
                {
                    JsonElement root = doc.RootElement;
                    userId = root.GetProperty("user_id").GetInt32();
                    amount = root.GetProperty("amount").GetInt32();
                    sign = root.GetProperty("sign").GetString();
                }
            }
            catch (Exception)
            {
                return new Reply { code = 1000, msg = "bad request" };
            }

            string expected = Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(amount.ToString() + userId.ToString() + m_key)));
            if (sign != expected)
            {
                return new Reply { code = 1001, msg = "sign error" };
            }
            lock (m_lock)
            {
                if (!m_totals.ContainsKey(userId.ToString()))
                {
                    return new Reply { code = 1002, msg = "user not found" };
                }
                m_totals[userId.ToString()] += amount;
            }
            return new Reply { code = 0, msg = "ok" };
        }

        private static Reply __TakeBonusDelete(string userId)
        {
            lock (m_lock)
            {
                if (userId == null || !m_totals.ContainsKey(userId))
                {
                    return new Reply { code = 1002, msg = "user not found" };
                }
                m_totals[userId] = 0;
            }
            return new Reply { code = 0, msg = "ok" };
        }

        private class Reply
        {
            public int code { get; set; }
            public string msg { get; set; }
            [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
            public LoginData data { get; set; }
        }

        private class LoginData
        {
            public string user_id { get; set; }
            public string nick_name { get; set; }
            public string head_image { get; set; }
            public string share_code { get; set; }
            public string download_url { get; set; }
            public int max_amount { get; set; }
            public int total_amount { get; set; }
        }
    }
}
