// Stands in for the game's login/lobby HTTP service: POST http://127.0.0.1:PORT/COMMAND with a
// JSON message of the game's classes; the answer is the JSON response message (200) or a status
// with the error code as its body (400 BR_..., 401, 403, 404).
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using LitJson;
using message;

namespace Servers
{
    public partial class LoginService
    {
        /// <summary>
        /// Facebook's external_type in a registration; a guest (device) account is 0.
        /// </summary>
        public const uint FacebookExternalType = 6;

        public const uint TokenTtl = 24 * 3600;

        private readonly AccountStore m_Store;
        private readonly HttpListener m_Listener = new HttpListener();
        private readonly string m_NotificationChannel;
        private readonly Version m_MinClientVersion;
        private Thread m_Thread;

        public int Port { get; private set; }

        /// <summary>The notification channel that friend notices are pushed through.</summary>
        public NotificationService Channel { get; set; }

        /// <summary>
        /// The game server FindGameServer names ("host:port"); Dev.json's game server by default.
        /// </summary>
        public string GameServerAddress = "127.0.0.1:18082";

        public LoginService(AccountStore store, int port, int notificationPort, Version minClientVersion)
        {
            m_Store = store;
            Port = port;
            m_NotificationChannel = "127.0.0.1:" + notificationPort;
            m_MinClientVersion = minClientVersion;
            m_Listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public void Start()
        {
            m_Listener.Start();
            m_Thread = new Thread(Run) { IsBackground = true, Name = "LoginService" };
            m_Thread.Start();
        }

        public void Stop()
        {
            m_Listener.Close();
        }

        private void Run()
        {
            while (m_Listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = m_Listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Handle(context);
                }
                catch (Exception e)
                {
                    Console.WriteLine("login service: " + e);
                    Answer(context.Response, 500, e.Message);
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            string cmd = context.Request.Url.AbsolutePath.Trim('/');
            string body;
            using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            string auth = context.Request.Headers["Authorization"];
            string token = auth != null && auth.StartsWith("Bearer ", StringComparison.Ordinal) ? auth.Substring(7) : null;

            int status;
            object answer;
            ServiceMessageTypeHTTP type;
            lock (m_Store.Lock)
            {
                if (!Enum.TryParse(cmd, out type))
                {
                    status = 404;
                    answer = "unknown command " + cmd;
                }
                else
                {
                    status = Process(type, body, token, out answer);
                }
            }
            Console.WriteLine("login service: " + cmd + " -> " + status);
            Answer(context.Response, status, answer);
        }

        /// <summary>
        /// Computes the answer to one command: the status, and the response message (200) or the
        /// error code.
        /// </summary>
        private int Process(ServiceMessageTypeHTTP type, string body, string token, out object answer)
        {
            answer = null;
            switch (type)
            {
                case ServiceMessageTypeHTTP.Login:
                case ServiceMessageTypeHTTP.FacebookLogin:
                    return ProcessLogin(type, JsonMapper.ToObject<HTTP_LoginReq>(body), out answer);
                case ServiceMessageTypeHTTP.Register:
                case ServiceMessageTypeHTTP.FacebookRegister:
                    return ProcessRegister(type, JsonMapper.ToObject<HTTP_RegisterReq>(body), out answer);
                case ServiceMessageTypeHTTP.Logout:
                {
                    if (m_Store.AccountOfToken(token) == null)
                    {
                        return 401;
                    }
                    m_Store.DropToken(token);
                    answer = new HTTP_LogoutRes();
                    return 200;
                }
                case ServiceMessageTypeHTTP.UpdatePushNotificationToken:
                {
                    UpdatePushNotificationTokenReq req = JsonMapper.ToObject<UpdatePushNotificationTokenReq>(body);
                    Account caller = m_Store.AccountOfToken(token);
                    if (caller == null)
                    {
                        return 401;
                    }
                    if (caller.Id != req.account_id)
                    {
                        return 403;
                    }
                    caller.PushToken = req.token;
                    answer = new GeneralRes { result = 0 };
                    return 200;
                }
                case ServiceMessageTypeHTTP.GetRankings:
                case ServiceMessageTypeHTTP.GetRecommends:
                case ServiceMessageTypeHTTP.GetAnnouncements:
                case ServiceMessageTypeHTTP.AddFriend:
                case ServiceMessageTypeHTTP.SendNotice:
                case ServiceMessageTypeHTTP.GetNotices:
                case ServiceMessageTypeHTTP.DeleteNotices:
                    return ProcessSocial(type, body, token, out answer);
                case ServiceMessageTypeHTTP.FindGameServer:
                {
                    Account caller = m_Store.AccountOfToken(token);
                    if (caller == null)
                    {
                        return 401;
                    }
                    // The match is the home of the account asked for (a friend's for a visit).
                    ulong owner = JsonMapper.ToObject<AccountIDReq>(body).account_id;
                    if (owner == 0)
                    {
                        owner = caller.Id;
                    }
                    answer = new HTTP_FindGameServerRes { server_addr = GameServerAddress, match_id = owner, match_user_id = owner };
                    return 200;
                }
                default:
                    answer = "not served here: " + type;
                    return 404;
            }
        }

        private int ProcessLogin(ServiceMessageTypeHTTP type, HTTP_LoginReq req, out object answer)
        {
            answer = null;
            if (m_MinClientVersion != null)
            {
                Version client;
                if (!Version.TryParse(req.client_version ?? string.Empty, out client) || client < m_MinClientVersion)
                {
                    answer = "BR_ACCOUNT_INCOMPATIBLE_VERSION";
                    return 400;
                }
            }
            Account account;
            if (type == ServiceMessageTypeHTTP.Login)
            {
                if (string.IsNullOrEmpty(req.open_id))
                {
                    answer = "BR_PLATFORM_INVALID_OPENID";
                    return 400;
                }
                account = m_Store.Find(0, req.open_id);
            }
            else
            {
                string user = FacebookUser(req.login_token);
                if (user == null)
                {
                    return 401;
                }
                account = m_Store.Find(FacebookExternalType, user);
            }
            if (account == null)
            {
                return 404;
            }
            if (m_Store.IsBanned(account))
            {
                return 403;
            }
            answer = new HTTP_LoginRes
            {
                account_id = account.Id,
                nickname = account.Nickname,
                account_type = account.ExternalType,
                create_at = account.CreatedAt,
                token = m_Store.IssueToken(account),
                ttl = TokenTtl,
                notification_channel = m_NotificationChannel,
                server_time = (ulong)DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                role = ERole.Player,
                gender = account.Gender,
                eye_id = account.EyeId,
                skin_id = account.SkinId,
                hair_id = account.HairId,
                clothes_id = account.ClothesId,
                location_id = account.Id,
            };
            return 200;
        }

        private int ProcessRegister(ServiceMessageTypeHTTP type, HTTP_RegisterReq req, out object answer)
        {
            answer = null;
            string identity;
            uint externalType;
            if (type == ServiceMessageTypeHTTP.Register)
            {
                identity = req.external_id;
                externalType = 0;
                if (string.IsNullOrEmpty(identity) || req.external_type != 0)
                {
                    answer = "BR_PLATFORM_INVALID_OPENID";
                    return 400;
                }
            }
            else
            {
                identity = FacebookUser(req.access_token);
                externalType = FacebookExternalType;
                if (identity == null)
                {
                    return 401;
                }
                if (req.external_type != FacebookExternalType)
                {
                    answer = "BR_PLATFORM_INVALID_PLATFORM";
                    return 400;
                }
            }
            Account account;
            string error = m_Store.Register(req, externalType, identity, out account);
            if (error != null)
            {
                answer = error;
                return 400;
            }
            Console.WriteLine("login service: registered " + account.Id + " " + account.Nickname);
            answer = new HTTP_RegisterRes();
            return 200;
        }

        /// <summary>
        /// The Facebook user an access token belongs to: the sign-in stand-in issues tokens as
        /// "USERID|random". Null for a token that names no user.
        /// </summary>
        private static string FacebookUser(string accessToken)
        {
            if (string.IsNullOrEmpty(accessToken))
            {
                return null;
            }
            int bar = accessToken.IndexOf('|');
            return bar > 0 ? accessToken.Substring(0, bar) : null;
        }

        private static void Answer(HttpListenerResponse response, int status, object answer)
        {
            try
            {
                response.StatusCode = status;
                string text = answer == null ? string.Empty : answer as string ?? JsonMapper.ToJson(answer);
                response.ContentType = status == 200 ? "application/json" : "text/plain";
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
                response.Close();
            }
            catch (Exception)
            {
            }
        }
    }
}
