// Stand-in for the app's backend: the HTTP server on 127.0.0.1, its routes, and the calls tests make on it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Server
{
    /// <summary>One log or tracking call the app made (save_log_report, save_tracking, mark read, save type user).</summary>
    public sealed class LogEntry
    {
        public DateTime Time { get; set; }
        /// <summary>The endpoint path, e.g. "/api/save_log_report".</summary>
        public string Path { get; set; }
        /// <summary>Every value the app sent (its headers, form fields and JSON fields).</summary>
        public Dictionary<string, string> Values { get; set; }

        public override string ToString()
        {
            return Time.ToString("HH:mm:ss") + " " + Path + " " + string.Join(" ", Values.Select(v => v.Key + "=" + v.Value));
        }
    }

    /// <summary>
    /// The app's backend, in memory: accounts, tokens, OTP and activation codes are kept and checked; lesson content
    /// is read from the data folder; files are served from data/files at /files/... Only 127.0.0.1 is used.
    /// </summary>
    public sealed partial class BackendServer : IDisposable
    {
        /// <summary>The content shipped next to this assembly (a copy of stubs/Server/data).</summary>
        public static string DefaultDataFolder => Path.Combine(AppContext.BaseDirectory, "ServerData");

        private readonly object sync = new object();
        private readonly string dataFolder;
        private readonly Content content;
        private readonly Dictionary<string, Func<Request, object>> routes;
        private readonly List<LogEntry> log = new List<LogEntry>();
        private HttpListener listener;

        public BackendServer(string dataFolder)
        {
            this.dataFolder = Path.GetFullPath(dataFolder);
            content = new Content(this.dataFolder);
            LoadSeedAccounts();
            routes = new Dictionary<string, Func<Request, object>>(StringComparer.OrdinalIgnoreCase);
            AddAccountRoutes();
            AddContentRoutes();
            AddLogRoutes();
        }

        /// <summary>The port the server listens on, after Start.</summary>
        public int Port { get; private set; }

        /// <summary>"http://127.0.0.1:PORT".</summary>
        public string BaseUrl => "http://127.0.0.1:" + Port;

        /// <summary>Starts listening on 127.0.0.1; port 0 picks a free one.</summary>
        public void Start(int port = 0)
        {
            if (listener != null) throw new InvalidOperationException("The server is already started.");
            for (int attempt = 0; ; attempt++)
            {
                int tryPort = port != 0 ? port : FreePort();
                var candidate = new HttpListener();
                candidate.Prefixes.Add("http://127.0.0.1:" + tryPort + "/");
                try
                {
                    candidate.Start();
                }
                catch (HttpListenerException) when (port == 0 && attempt < 10)
                {
                    candidate.Close();
                    continue;
                }
                listener = candidate;
                Port = tryPort;
                break;
            }
            HttpListener running = listener;
            Task.Run(() => Serve(running));
        }

        public void Stop()
        {
            HttpListener running = listener;
            listener = null;
            if (running == null) return;
            try { running.Stop(); } catch (ObjectDisposedException) { }
            running.Close();
        }

        public void Dispose()
        {
            Stop();
        }

        // ---- calls for tests ----

        /// <summary>Sets the VIP days of an account (by user id); nothing else ever grants them.</summary>
        public void SetVipDays(int userId, int days, int daysClass = 0, int daysMath = 0, int daysStory = 0)
        {
            lock (sync)
            {
                Account account = AccountById(userId) ?? throw new ArgumentException("No account with user id " + userId);
                account.DaysVip = days;
                account.DaysVipClass = daysClass;
                account.DaysVipMath = daysMath;
                account.DaysVipStory = daysStory;
            }
        }

        /// <summary>Makes a code redeemable once through login_by_active_code; it grants these VIP days.</summary>
        public void AddActivationCode(string code, int vipDays, int vipDaysClass = 0, int vipDaysMath = 0, int vipDaysStory = 0)
        {
            lock (sync)
            {
                activationCodes[code] = new ActivationCode
                {
                    Code = code, Days = vipDays, DaysClass = vipDaysClass, DaysMath = vipDaysMath, DaysStory = vipDaysStory
                };
            }
        }

        /// <summary>The code get_otp last issued for this phone and not yet used, or null.</summary>
        public string LastOtp(string phone)
        {
            lock (sync)
            {
                return otps.TryGetValue(phone ?? "", out string code) ? code : null;
            }
        }

        /// <summary>A copy of the log and tracking calls received so far, oldest first.</summary>
        public IReadOnlyList<LogEntry> Log
        {
            get { lock (sync) return log.ToList(); }
        }

        /// <summary>The live account record with this user id (or profile id), or null. Read it between requests.</summary>
        public Account GetAccount(int id)
        {
            lock (sync) return AccountById(id);
        }

        /// <summary>The live account record with this user name, e-mail or phone, or null.</summary>
        public Account FindAccount(string login)
        {
            lock (sync)
            {
                return accounts.FirstOrDefault(a => Same(a.Username, login) || Same(a.Email, login) || Same(a.Phone, login));
            }
        }

        /// <summary>A copy of the list of accounts.</summary>
        public IReadOnlyList<Account> Accounts
        {
            get { lock (sync) return accounts.ToList(); }
        }

        // ---- serving ----

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private async Task Serve(HttpListener running)
        {
            while (running.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await running.GetContextAsync();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                Request request = Request.Read(context.Request);
                if (request.Path.StartsWith("/files/", StringComparison.Ordinal))
                {
                    ServeFile(request.Path.Substring("/files/".Length), response);
                    return;
                }
                object reply;
                lock (sync)
                {
                    reply = routes.TryGetValue(request.Path, out Func<Request, object> handler)
                        ? handler(request)
                        : NotFound("unknown endpoint " + request.Path);
                }
                int status = 200;
                if (reply is Reply special)
                {
                    status = special.Status;
                    reply = special.Body;
                }
                Write(response, status, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply)));
            }
            catch (Exception e)
            {
                if (listener == null) return; // stopped while answering
                Console.Error.WriteLine("[server] " + context.Request.Url + ": " + e);
                try { Write(response, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message)); } catch (Exception) { }
            }
        }

        private void ServeFile(string name, HttpListenerResponse response)
        {
            string filesFolder = Path.Combine(dataFolder, "files");
            string path = Path.GetFullPath(Path.Combine(filesFolder, Uri.UnescapeDataString(name)));
            if (!path.StartsWith(filesFolder + Path.DirectorySeparatorChar, StringComparison.Ordinal) || !File.Exists(path))
            {
                Write(response, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
                return;
            }
            string type = Path.GetExtension(path).ToLowerInvariant() switch
            {
                ".png" => "image/png",
                ".wav" => "audio/wav",
                ".mp4" => "video/mp4",
                ".pdf" => "application/pdf",
                ".json" => "application/json",
                _ => "application/octet-stream"
            };
            Write(response, 200, type, File.ReadAllBytes(path));
        }

        private static void Write(HttpListenerResponse response, int status, string type, byte[] body)
        {
            response.StatusCode = status;
            response.ContentType = type;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }

        /// <summary>A reply with an HTTP status other than 200; the app takes these as request errors.</summary>
        private sealed class Reply
        {
            public int Status;
            public object Body;
        }

        private static Reply NotFound(string message)
        {
            return new Reply { Status = 404, Body = new { resultCode = 0, message } };
        }

        private static object Fail(string message)
        {
            return new { resultCode = 0, code = 0, message };
        }

        // ---- log and tracking calls ----

        private void AddLogRoutes()
        {
            routes["/api/save_log_report"] = Record;
            routes["/api/save_tracking"] = Record;
            routes["/api/mark_read_notify"] = MarkReadNotify;
        }

        private object Record(Request request)
        {
            log.Add(new LogEntry { Time = DateTime.Now, Path = request.Path, Values = request.AppValues() });
            return new { resultCode = 1, message = "saved" };
        }

        private object MarkReadNotify(Request request)
        {
            Record(request);
            Account account = AccountById(request.GetInt("userid"));
            string id = request.Get("id");
            if (account == null || string.IsNullOrEmpty(id)) return Fail("unknown user or notification");
            account.ReadNotifications.Add(id);
            return new { resultCode = 1, message = "read" };
        }

        private static bool Same(string a, string b)
        {
            return !string.IsNullOrEmpty(a) && !string.IsNullOrEmpty(b) &&
                string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);
        }
    }
}
