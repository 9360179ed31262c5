// Stand-in for the product's dashboard backend, which can't be had. It serves the routes that
// ZalroDex.Services.Services.DashboardService calls, on 127.0.0.1 only, and keeps everything in memory.
//
// Rules:
// - A path is [/DashboardServer]/v3|v4/{Dashboard|DashboardAdmin|ProducerAdmin|SystemAdmin}/Type/value/...;
//   every prefix answers alike. Each segment is URL-decoded ('+' is a space); a query string is ignored.
// - Documents are JSON objects kept as sent (their "$type" names included), grouped by Type, the first
//   segment after the prefix. seed.json beside this assembly fills the groups at start:
//   { "Type": [ {document}, ... ], ... }.
// - POST Type: the body is stored under Type, replacing the document with the same "Id" (a body without
//   an Id gets a new Guid) and keeping its stored "Password" when the body has none. A body that is
//   not an object (e.g. the list of MenuDesignScheduleLog) is accepted and not kept. The answer is the
//   stored document.
// - GET Type/v1/v2/...: the documents of Type of which every value v equals, ignoring case, some
//   top-level property value. Type falls back to its singular (Events -> Event, Breweries -> Brewery)
//   when nothing is stored under the name itself. The answer is the list of matches, except for the
//   types in SingleDocumentTypes, which answer the first match or null.
// - No answer holds a "Password".
// - DELETE Type/{id}: removes the document of Type with that Id; 404 when there is none.
// - GET AuthenticateUser2: the Authorization value is UrlEncode(Base64(UTF8(
//   "companyId|userName|password|version|epoch|os"))); GET AuthenticateUser (producer sign-in) sends
//   "producerId|userName|password|version|epoch" as it is. The answer is the matching User (or
//   ProducerUser) by CompanyId (ProducerId), UserName and Password, without its Password, or null.
// - GET ChangePassword2/{new}: Authorization is UrlEncode(Base64("companyId|userName|oldPassword"));
//   a matching User gets the new password; the answer is true or false.
// - GET MenuItem/Event/{eventId}: the event's vote tally { beverageId: count } from the stored Vote
//   documents ({ "EventId", "BeverageId" }).
// - GET / answers 200 with an empty body (the menu display's connection check).
// - A request that accepts gzip gets a gzip answer. Anything else answers 404, a body that is not
//   JSON 400, any other failure 500.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace DashboardServer
{
    /// <summary>
    /// The listener and its in-memory documents. Start(port) serves http://127.0.0.1:port/ until Stop().
    /// </summary>
    public class Server
    {
        private static readonly string[] Apis = { "Dashboard", "DashboardAdmin", "ProducerAdmin", "SystemAdmin" };
        private static readonly HashSet<string> SingleDocumentTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "MenuSettings", "StoreLocation", "StoreLocationLogs", "SpotifyNowPlaying", "AppRefresh", "Event", "Agent"
        };

        private readonly Dictionary<string, List<JsonObject>> _documents = new Dictionary<string, List<JsonObject>>(StringComparer.OrdinalIgnoreCase);
        private HttpListener _listener;

        /// <summary>
        /// Loads the documents from seedFile, by default seed.json beside this assembly.
        /// </summary>
        public Server(string seedFile = null)
        {
            seedFile = seedFile ?? Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), "seed.json");
            foreach (var group in JsonNode.Parse(File.ReadAllText(seedFile)).AsObject())
            {
                _documents[group.Key] = group.Value.AsArray().Select(d => d.AsObject()).ToList();
            }
        }

        public void Start(int port)
        {
            _listener = new HttpListener();
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            Task.Run(Listen);
        }

        public void Stop()
        {
            _listener.Close();
        }

        private async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            int status = 200;
            string answer;
            try
            {
                lock (_documents)
                {
                    answer = Handle(context.Request, ref status);
                }
            }
            catch (Exception ex)
            {
                status = ex is System.Text.Json.JsonException || ex is InvalidOperationException ? 400 : 500;
                answer = null;
            }
            var response = context.Response;
            response.StatusCode = status;
            response.ContentType = "application/json; charset=utf-8";
            var bytes = Encoding.UTF8.GetBytes(answer ?? "");
            if ((context.Request.Headers["Accept-Encoding"] ?? "").Contains("gzip"))
            {
                response.AddHeader("Content-Encoding", "gzip");
                var zipped = new MemoryStream();
                using (var gzip = new GZipStream(zipped, CompressionMode.Compress))
                {
                    gzip.Write(bytes, 0, bytes.Length);
                }
                bytes = zipped.ToArray();
            }
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        private string Handle(HttpListenerRequest request, ref int status)
        {
            var segments = request.RawUrl.Split('?')[0].Split('/', StringSplitOptions.RemoveEmptyEntries)
                .Select(WebUtility.UrlDecode).ToList();
            if (segments.Count > 0 && segments[0] == "DashboardServer")
            {
                segments.RemoveAt(0);
            }
            if (segments.Count == 0)
            {
                // The site itself: the menu display opens it to check that the server is reachable.
                return null;
            }
            if (segments.Count < 3 || (segments[0] != "v3" && segments[0] != "v4") || !Apis.Contains(segments[1]))
            {
                status = 404;
                return null;
            }
            var type = segments[2];
            var values = segments.Skip(3).ToList();
            var authorization = request.Headers["Authorization"];
            switch (request.HttpMethod)
            {
                case "GET" when type == "AuthenticateUser2":
                    return SignIn("User", "CompanyId", FromBase64(authorization));
                case "GET" when type == "AuthenticateUser":
                    return SignIn("ProducerUser", "ProducerId", authorization);
                case "GET" when type == "ChangePassword2" && values.Count == 1:
                    return ChangePassword(FromBase64(authorization), values[0]) ? "true" : "false";
                case "GET" when type == "MenuItem" && values.FirstOrDefault() == "Event":
                    return VoteTally(values.Skip(1).FirstOrDefault());
                case "GET":
                    return Find(type, values);
                case "POST":
                    string body;
                    using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    {
                        body = reader.ReadToEnd();
                    }
                    return Store(type, JsonNode.Parse(body));
                case "DELETE" when values.Count == 1:
                    if (Group(type).RemoveAll(d => Text(d["Id"]) == values[0]) == 0)
                    {
                        status = 404;
                    }
                    return null;
            }
            status = 404;
            return null;
        }

        private string Find(string type, List<string> values)
        {
            var name = type;
            if (!_documents.ContainsKey(name))
            {
                name = name.EndsWith("ies") ? name.Substring(0, name.Length - 3) + "y" : name.TrimEnd('s');
            }
            var matches = Group(name).Where(d => values.All(v => d.Any(p => string.Equals(Text(p.Value), v, StringComparison.OrdinalIgnoreCase)))).ToList();
            if (SingleDocumentTypes.Contains(type))
            {
                return matches.Count > 0 ? WithoutPassword(matches[0]).ToJsonString() : "null";
            }
            return new JsonArray(matches.Select(WithoutPassword).ToArray()).ToJsonString();
        }

        private string Store(string type, JsonNode body)
        {
            if (!(body is JsonObject document))
            {
                return "true";
            }
            var id = Text(document["Id"]);
            if (string.IsNullOrEmpty(id) || id == Guid.Empty.ToString())
            {
                document["Id"] = id = Guid.NewGuid().ToString();
            }
            var group = Group(type);
            var password = group.FirstOrDefault(d => Text(d["Id"]) == id)?["Password"];
            if (password != null && !document.ContainsKey("Password"))
            {
                document["Password"] = password.DeepClone();
            }
            group.RemoveAll(d => Text(d["Id"]) == id);
            group.Add(document);
            return WithoutPassword(document).ToJsonString();
        }

        private string VoteTally(string eventId)
        {
            var tally = new JsonObject();
            foreach (var votes in Group("Vote").Where(v => Text(v["EventId"]) == (eventId ?? "")).GroupBy(v => Text(v["BeverageId"])))
            {
                tally[votes.Key] = votes.Count();
            }
            return tally.ToJsonString();
        }

        private string SignIn(string type, string ownerProperty, string credentials)
        {
            var parts = (credentials ?? "").Split('|');
            var user = parts.Length < 3 ? null : FindUser(type, ownerProperty, parts[0], parts[1], parts[2]);
            if (user == null)
            {
                return "null";
            }
            return WithoutPassword(user).ToJsonString();
        }

        private static JsonObject WithoutPassword(JsonObject document)
        {
            var answer = document.DeepClone().AsObject();
            answer.Remove("Password");
            return answer;
        }

        private bool ChangePassword(string credentials, string newPassword)
        {
            var parts = (credentials ?? "").Split('|');
            var user = parts.Length < 3 ? null : FindUser("User", "CompanyId", parts[0], parts[1], parts[2]);
            if (user != null)
            {
                user["Password"] = newPassword;
            }
            return user != null;
        }

        private JsonObject FindUser(string type, string ownerProperty, string ownerId, string userName, string password)
        {
            return Group(type).FirstOrDefault(u => Text(u[ownerProperty]) == ownerId && Text(u["UserName"]) == userName && Text(u["Password"]) == password);
        }

        private List<JsonObject> Group(string type)
        {
            if (!_documents.TryGetValue(type, out var group))
            {
                _documents[type] = group = new List<JsonObject>();
            }
            return group;
        }

        private static string FromBase64(string value)
        {
            try
            {
                return Encoding.UTF8.GetString(Convert.FromBase64String(WebUtility.UrlDecode(value ?? "")));
            }
            catch (FormatException)
            {
                return null;
            }
        }

        private static string Text(JsonNode node)
        {
            return node is JsonValue value ? value.ToString() : null;
        }
    }
}
