// Stand-in of the EcoSmart cloud API (the server that commands the thermostats and eco devices).
// A plain HTTP server on 127.0.0.1 whose state (tables of JSON rows) is seeded from data.json and
// changed by the requests; written from the requests this repository's client (ZalvaDor) makes.
// This file: the host, the routing and the state. MobileRoomKey.cs, Central.cs, SmartEnergy.cs and Tickets.cs hold the endpoints.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace Server
{
    public partial class CloudServer : IDisposable
    {
        // A failed request: HTTP status and the body's "message".
        class ApiError : Exception
        {
            public readonly int Status;
            public ApiError(int status, string message) : base(message) { Status = status; }
        }

        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<string, Func<Dictionary<string, string>, JsonObject>> routes = new Dictionary<string, Func<Dictionary<string, string>, JsonObject>>();
        readonly Dictionary<string, string> mailedLinks = new Dictionary<string, string>();
        readonly TextWriter log;
        JsonObject state;
        readonly Timer reports;

        public int Port { get; }
        int requests;
        public int Requests => Volatile.Read(ref requests); // answered so far: a test waits for the app to fall quiet
        public string Url { get { return "http://127.0.0.1:" + Port + "/"; } }

        // port 0 = a free port; log = where the server prints (null: nowhere).
        public CloudServer(int port = 0, TextWriter log = null)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            this.log = log ?? TextWriter.Null;
            using (Stream data = typeof(CloudServer).Assembly.GetManifestResourceStream("data.json"))
                state = JsonNode.Parse(data).AsObject();
            ReportAll();
            reports = new Timer(o => ReportAll(), null, 60000, 60000);
            routes["verify"] = Verify;
            AddMobileRoomKeyRoutes();
            AddCentralRoutes();
            AddSmartEnergyRoutes();
            AddTicketRoutes();
        }

        public void Start()
        {
            listener.Prefixes.Add(Url);
            listener.Prefixes.Add("http://localhost:" + Port + "/"); // the client's default URL names localhost
            listener.Start();
            Task.Run(Serve);
            log.WriteLine("EcoSmart cloud API stand-in listening on " + Url);
            foreach (JsonObject room in Rows("Rooms"))
                log.WriteLine("  " + (string)room["RoomName"] + " (SESInfoID " + room["SESInfoID"] + ", RoomID " + room["RoomID"] + "): pairing token " + room["Token"]
                    + ", QR code " + room["MasterKey"] + ":" + room["SESInfoID"] + ":" + room["RoomID"]);
            foreach (JsonObject user in Rows("Users"))
                log.WriteLine("  installer login: " + user["Username"] + " / " + user["Password"]);
        }

        public void Stop()
        {
            if (listener.IsListening)
                listener.Stop();
        }

        public void Dispose()
        {
            Stop();
            reports.Dispose();
            listener.Close();
        }

        // The last verification link "mailed" to this address (null if none).
        public string VerificationLink(string email)
        {
            lock (state)
                return mailedLinks.TryGetValue(email, out string link) ? link : null;
        }

        // The server's state (its tables of JSON rows, by name), under its lock: to read it, or to set up a case.
        public T State<T>(Func<JsonObject, T> use)
        {
            lock (state)
                return use(state);
        }

        public static void Main(string[] args)
        {
            int port = 5080;
            int at = Array.IndexOf(args, "--port");
            if (at >= 0 && at + 1 < args.Length)
                port = int.Parse(args[at + 1]);
            new CloudServer(port, Console.Out).Start();
            Thread.Sleep(Timeout.Infinite);
        }

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Handle(context));
            }
        }

        void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            Dictionary<string, string> parameters = Parse(request.Url.Query.TrimStart('?'));
            using (StreamReader reader = new StreamReader(request.InputStream))
                foreach (var pair in Parse(reader.ReadToEnd()))
                    parameters[pair.Key] = pair.Value;
            parameters["method"] = request.HttpMethod;

            JsonObject reply;
            int status = 200;
            try
            {
                if (!routes.TryGetValue(request.Url.AbsolutePath.Trim('/'), out var route))
                    throw new ApiError(404, "Not Found: " + request.Url.AbsolutePath);
                lock (state)
                    reply = route(parameters);
            }
            catch (Exception e)
            {
                status = e is ApiError error ? error.Status : 400;
                reply = new JsonObject { ["success"] = false, ["message"] = e.Message };
            }
            byte[] body = Encoding.UTF8.GetBytes(reply.ToJsonString());
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
            Interlocked.Increment(ref requests);
        }

        static Dictionary<string, string> Parse(string form)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (string pair in form.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                values[WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            return values;
        }

        // GET verify?code=...: the link of a verification mail.
        JsonObject Verify(Dictionary<string, string> p)
        {
            JsonObject key = Rows("MobileRoomKeys").FirstOrDefault(k => (string)k["VerifyCode"] == Text(p, "code"));
            if (key == null)
                throw new ApiError(404, "Unknown or expired verification link");
            key["Verified"] = true;
            key["VerifyCode"] = null;
            return Ok();
        }

        // "Mails" a new verification link to the key's e-mail (older links stop working).
        void MailVerification(JsonObject key)
        {
            string code = Guid.NewGuid().ToString("N");
            key["VerifyCode"] = code;
            string link = Url + "verify?code=" + code;
            mailedLinks[(string)key["Email"]] = link;
            log.WriteLine("Mail to " + key["Email"] + ": verify your e-mail address: " + link);
        }

        // --- state: tables of rows; a table that isn't in data.json starts empty ---

        JsonArray Table(string name)
        {
            if (state[name] == null)
                state[name] = new JsonArray();
            return state[name].AsArray();
        }

        IEnumerable<JsonObject> Rows(string table)
        {
            return Table(table).Select(row => row.AsObject()).ToList();
        }

        JsonObject Insert(string table, JsonObject row)
        {
            Table(table).Add(row);
            return row;
        }

        void Delete(string table, Func<JsonObject, bool> which)
        {
            foreach (JsonObject row in Rows(table).Where(which))
                Table(table).Remove(row);
        }

        int NextID(string table, string column, int first)
        {
            return Rows(table).Select(row => (int)row[column] + 1).DefaultIfEmpty(first).Max();
        }

        // GET: the rows whose columns equal the parameters of those names that were sent (a column a row lacks
        // counts as 0), in the order of the "sort" parameter ([{"property":..,"direction":"DESC"}]), at most "limit".
        static IEnumerable<JsonObject> Query(IEnumerable<JsonObject> rows, Dictionary<string, string> p, params string[] columns)
        {
            foreach (string column in columns.Where(p.ContainsKey))
                rows = rows.Where(row => Same(row[column], Text(p, column))).ToList();
            Comparer<JsonNode> order = Comparer<JsonNode>.Create((a, b) => double.TryParse(a?.ToString(), out double x) && double.TryParse(b?.ToString(), out double y)
                ? x.CompareTo(y) : string.CompareOrdinal(a?.ToString(), b?.ToString()));
            foreach (JsonNode by in JsonNode.Parse(Text(p, "sort") ?? "[]").AsArray().Reverse())
                rows = (string)by["direction"] == "DESC" ? rows.OrderByDescending(row => row[(string)by["property"]], order) : rows.OrderBy(row => row[(string)by["property"]], order);
            return Number(p, "limit") > 0 ? rows.Take(Number(p, "limit")) : rows;
        }

        static bool Same(JsonNode value, string text)
        {
            Func<string, string> bit = t => t == "true" ? "1" : t == "false" ? "0" : t;
            return string.Equals(bit(value?.ToString() ?? "0"), bit(text), StringComparison.OrdinalIgnoreCase);
        }

        // A row of only these columns (those the row has).
        static JsonObject Pick(JsonObject row, params string[] columns)
        {
            JsonObject picked = new JsonObject();
            foreach (string column in columns.Where(row.ContainsKey))
                picked[column] = row[column]?.DeepClone();
            return picked;
        }

        static JsonArray Copies(IEnumerable<JsonObject> rows)
        {
            return new JsonArray(rows.Select(row => row.DeepClone()).ToArray());
        }

        static string Now()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        // The simulated thermostats and eco devices report each minute while the server runs.
        void ReportAll()
        {
            lock (state)
                foreach (JsonObject device in Rows("Thermostats").Concat(Rows("EcoDevices")))
                    Report(device);
        }

        // A device's report: read now; an eco device's outlet draws its load while its relay is on, else nothing.
        static void Report(JsonObject device)
        {
            device["DateTime"] = Now();
            for (int outlet = 0; device["LoadAmpsOutlet" + outlet] != null; outlet++)
                device["InstantAmpsOutlet" + outlet] = ((int)device["RelayStatus"] >> outlet & 1) * (int)device["LoadAmpsOutlet" + outlet];
        }

        // --- request parameters and replies ---

        static string Text(Dictionary<string, string> p, string name)
        {
            return p.TryGetValue(name, out string value) ? value : null;
        }

        static int Number(Dictionary<string, string> p, string name)
        {
            return int.TryParse(Text(p, name), out int value) ? value : 0;
        }

        static bool Flag(Dictionary<string, string> p, string name)
        {
            return string.Equals(Text(p, name), "true", StringComparison.OrdinalIgnoreCase);
        }

        static JsonObject Ok(JsonNode data = null)
        {
            JsonObject reply = new JsonObject { ["success"] = true };
            if (data != null)
                reply["data"] = data;
            if (data is JsonArray rows)
                reply["totalCount"] = rows.Count;
            return reply;
        }

        // The reply of a POST that inserted a row: its new id.
        static JsonObject Inserted(string column, int id)
        {
            return new JsonObject { ["success"] = true, ["affectedRows"] = 1, ["data"] = new JsonArray(new JsonObject { [column] = id }) };
        }

        static ApiError Unauthorized()
        {
            return new ApiError(401, "Unauthorized");
        }
    }
}
