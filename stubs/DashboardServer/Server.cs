// Stand-in for the product's dashboard backend, which can't be had. It serves the routes that
// ZalroDex.Services.Services.DashboardService calls, on 127.0.0.1 only, and keeps everything in memory.
//
// Rules:
// - A path is [/DashboardServer]/v3|v4/{Dashboard|DashboardAdmin|ProducerAdmin|SystemAdmin}/Type/value/...;
//   every prefix answers alike. Each segment is URL-decoded ('+' is a space); of the query string only
//   searchCriteria is read.
// - Documents are JSON objects kept as sent (their "$type" names included), grouped by Type, the first
//   segment after the prefix. seed.json beside this assembly fills the groups at start:
//   { "Type": [ {document}, ... ], ... }. A document may hold more than the client's model (an ItemSale
//   its CompanyId, LocationId, ItemType and MenuItemProductId).
// - POST Type: the body is stored under Type, replacing the document with the same "Id" (a body without
//   an Id gets a new Guid) and keeping the stored properties that the body lacks ("Password" among
//   them). A producer's ProducerName becomes its typed name (CideryName, BreweryName, ...) when the
//   body has one. A product (MenuItemProductDetail) without its names gets them from its Beverage:
//   FullBeverageName and BeverageNameWithVintage (with its Year when set) from BeverageName,
//   FullProducerList, FullStyleName and OverrideableFullStyleName. An InventoryAdjustment adds its AdjustmentAmount to the Inventory of the product of
//   the MenuItem named by its MenuItemId. An Event replaces its EventLog entries with one for each
//   date of the shared model's Event.GetRecurringEventDates (the venue's StoreHours), inactive at the
//   event's stop time (or closing) after it, the next day when that is not later. A MenuStatus sets
//   the LastPhoneHome of the MenuSetting with its Id. A body that is not an object (e.g. the list of
//   MenuDesignScheduleLog) is accepted and not kept. The answer is the stored document.
// - GET Type/v1/v2/...: the documents of Type of which every value v equals, ignoring case, a top-level
//   property value, or a key or value of a top-level object property (an object value stands for its
//   Id). When the last two of three or more values are a range (epoch seconds or yyyy-MM-dd), they
//   select the documents with a top-level date inside it, and the others match as before. A
//   searchCriteria keeps the documents with a text that contains it, ignoring case. Type falls back to
//   its singular (Events -> Event, Breweries -> Brewery) when nothing is stored under the name itself.
//   The answer is the list of matches, except for the types in SingleDocumentTypes, which answer the
//   last match or null. An Event is answered with IsCurrent: true until the day of its EventStopDate,
//   or when it recurs its EndByDate (recurring without one, always).
// - Reads under another name (StoredAs): StoreMenuSettings the MenuSetting documents; MenuTemplates,
//   PrintedMenuTemplates and WebsiteTemplates those of MenuSetting, PrintedMenu and Website with
//   IsTemplate; MenuDisplayItems Tap; MenuItemAnalytics, Products (beverage id as a value) and Search
//   MenuItem; FindStoreLocation StoreLocation; RegionKegLevelAccuracy/{regionId} the KegLevelAccuracy
//   documents of the region's IncludedLocations; CheckForIssues the StoreLocations with a HasIssue.
// - MenuItems/{c}/{l}/{type} lists only Active items; MenuItemsToReturn/{c}/{l} the venue's items
//   taken off (not Active) whose keg shell is not ShellReturnedToDistributor. Distributor and
//   FindStoreLocation do not match their path values (a distributor has no venue; the store search
//   looks through every venue).
// - Reads by menu id answer from the menu's venue (its MenuSetting's CompanyId and LocationId):
//   MenuPageImagesForMenu, AdImageLogForMenu and MenuDisplayAssets/{menuId} the venue's documents;
//   EventLogForMenu/{menuId}/upcoming|current the EventLog entries of the venue's Events that go
//   active later, or are active now (answered with Activated: true, as the backend marks them);
//   MenuItemsForMenu/{menuId}/True the venue's Active items, /False the items saved since the menu
//   last asked; MenuItemsForMenu/{menuId}/{type}/{showEmpty} the Active
//   items of that type and, with showEmpty True, an item with no product for each tap in use that holds
//   none. AppRefresh/Menu/{menuId} answers a NeedsRefreshList: whether the venue's items (MenuItem,
//   Tap), events (Event, EventLog, MenuPageImage) or ads (AdImage, AdImageLog) were saved since the
//   menu last asked, and the NeedsLayoutRefresh flag of its MenuSetting, which the answer clears.
// - Text reads answer a JSON string or null: WhatsNew the Text of the last WhatsNew document;
//   ApplicationUpdate/{program}/{version} the Text (a download link) of the newest ApplicationUpdate
//   document of that Program whose Version is above the asked one ('-' or '.' between numbers).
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
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ZalroDex.Common.Models;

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
            "MenuSettings", "StoreLocation", "StoreLocationLogs", "SpotifyNowPlaying", "Event", "Agent"
        };
        private static readonly Dictionary<string, string> StoredAs = new Dictionary<string, string>
        {
            { "StoreMenuSettings", "MenuSetting" }, { "MenuTemplates", "MenuSetting" }, { "PrintedMenuTemplates", "PrintedMenu" },
            { "WebsiteTemplates", "Website" }, { "MenuDisplayItems", "Tap" }, { "MenuItemsToReturn", "MenuItem" },
            { "MenuItemAnalytics", "MenuItem" }, { "Products", "MenuItem" }, { "Search", "MenuItem" },
            { "FindStoreLocation", "StoreLocation" }, { "CheckForIssues", "StoreLocation" }, { "EventLogForMenu", "EventLog" },
            { "MenuPageImagesForMenu", "MenuPageImage" }, { "AdImageLogForMenu", "AdImageLog" },
            { "MenuDisplayAssets", "MenuDisplayAsset" }, { "RegionKegLevelAccuracy", "KegLevelAccuracy" }
        };

        private readonly Dictionary<string, List<JsonObject>> _documents = new Dictionary<string, List<JsonObject>>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<JsonObject, long> _savedAt = new Dictionary<JsonObject, long>(ReferenceEqualityComparer.Instance);
        private readonly Dictionary<string, long> _asked = new Dictionary<string, long>();
        private long _saves;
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
                    return Find(type, values, request.QueryString["searchCriteria"]);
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

        private string Find(string type, List<string> values, string search)
        {
            var range = Range(values);
            if (range != null)
            {
                values = values.Take(values.Count - 2).ToList();
            }
            var name = StoredAs.TryGetValue(type, out var stored) ? stored : type;
            if (!_documents.ContainsKey(name))
            {
                name = name.EndsWith("ies") ? name.Substring(0, name.Length - 3) + "y" : name.TrimEnd('s');
            }
            IEnumerable<JsonObject> matches;
            switch (type)
            {
                case "AppRefresh":
                    return Refresh(values.LastOrDefault());
                case "WhatsNew":
                    return TextOf(Group(type).LastOrDefault());
                case "ApplicationUpdate":
                    return TextOf(Matching(type, values.Take(1).ToList()).Where(d => Release(Text(d["Version"])) > Release(values.LastOrDefault()))
                        .OrderBy(d => Release(Text(d["Version"]))).LastOrDefault());
                case "MenuItems":
                    matches = Matching(name, values).Where(Active);
                    break;
                case "MenuItemsToReturn":
                    matches = Matching(name, values).Where(d => !Active(d) && Text(d["MenuItemProductDetail"]?["ShellReturnedToDistributor"]) == "false");
                    break;
                case "MenuItemsForMenu":
                    matches = MenuItemsForMenu(values);
                    break;
                case "EventLogForMenu":
                    var now = DateTimeOffset.Now;
                    var upcoming = values.LastOrDefault() == "upcoming";
                    matches = EventLogs(MenuVenue(values[0])).Where(d => upcoming
                        ? Date(d["GoActiveDate"]) > now
                        : Date(d["GoActiveDate"]) <= now && Date(d["GoInactiveDate"]) > now).ToList();
                    if (!upcoming)
                    {
                        foreach (var current in matches)
                        {
                            current["Activated"] = true;
                        }
                    }
                    break;
                case "MenuPageImagesForMenu":
                case "AdImageLogForMenu":
                case "MenuDisplayAssets":
                    matches = Matching(name, MenuVenue(values.FirstOrDefault()));
                    break;
                case "RegionKegLevelAccuracy":
                    var region = Group("ReportRegion").LastOrDefault(r => Text(r["Id"]) == values.FirstOrDefault());
                    var locations = Items(region?["IncludedLocations"]).Select(Text).ToList();
                    matches = Group(name).Where(d => Values(d).Any(locations.Contains));
                    break;
                case "Distributor":
                case "FindStoreLocation":
                    // A distributor has no venue; a store search looks through every venue.
                    matches = Group(name);
                    break;
                case "MenuTemplates":
                case "PrintedMenuTemplates":
                case "WebsiteTemplates":
                    matches = Group(name).Where(d => Text(d["IsTemplate"]) == "true");
                    break;
                case "CheckForIssues":
                    matches = Group(name).Where(d => (Text(d["HasIssue"]) ?? "0") != "0");
                    break;
                default:
                    matches = Matching(name, values);
                    break;
            }
            if (range != null)
            {
                matches = matches.Where(d => d.Any(p => Date(p.Value) >= range.Item1 && Date(p.Value) <= range.Item2));
            }
            if (search != null)
            {
                matches = matches.Where(d => Mentions(d, search));
            }
            var answers = matches.Select(d => Answer(name, d)).ToList();
            if (SingleDocumentTypes.Contains(type))
            {
                return answers.LastOrDefault()?.ToJsonString() ?? "null";
            }
            return new JsonArray(answers.ToArray()).ToJsonString();
        }

        /// <summary>
        /// The documents of type of which every value is one of their Values (none for no values list).
        /// </summary>
        private IEnumerable<JsonObject> Matching(string type, List<string> values)
        {
            if (values == null)
            {
                return Enumerable.Empty<JsonObject>();
            }
            return Group(type).Where(d => values.All(v => Values(d).Contains(v, StringComparer.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// What a path value can match: each top-level value of the document, and each key and value
        /// of a top-level object, where an object value stands for its Id.
        /// </summary>
        private static IEnumerable<string> Values(JsonObject document)
        {
            foreach (var property in document)
            {
                yield return Text(property.Value);
                if (property.Value is JsonObject inner)
                {
                    foreach (var member in inner)
                    {
                        yield return member.Key;
                        yield return Text(member.Value is JsonObject value ? value["Id"] : member.Value);
                    }
                }
            }
        }

        /// <summary>
        /// The company and location ids of the menu (its MenuSetting), or null.
        /// </summary>
        private List<string> MenuVenue(string menuId)
        {
            var menu = Menu(menuId);
            return menu == null ? null : new List<string> { Text(menu["CompanyId"]), Text(menu["LocationId"]) };
        }

        private JsonObject Menu(string menuId)
        {
            return Group("MenuSetting").LastOrDefault(m => Text(m["Id"]) == menuId);
        }

        /// <summary>
        /// MenuItemsForMenu/{menuId}/{all}: True answers the venue's active items, False those saved since
        /// the menu last asked. MenuItemsForMenu/{menuId}/{type}/{showEmpty}: the active items of that
        /// type, and with showEmpty an item without product for each tap in use that holds none.
        /// </summary>
        private IEnumerable<JsonObject> MenuItemsForMenu(List<string> values)
        {
            var venue = MenuVenue(values[0]);
            if (values.Count == 2)
            {
                var since = Asked("MenuItemsForMenu/" + values[0]);
                return Matching("MenuItem", venue).Where(d => values[1] == "True" ? Active(d) : SavedSince(d, since));
            }
            var slot = venue?.Append(values[1]).ToList();
            var items = Matching("MenuItem", slot).Where(Active).ToList();
            if (values.LastOrDefault() == "True")
            {
                items.AddRange(Matching("Tap", slot)
                    .Where(tap => Text(tap["NotInUse"]) != "true" && items.All(i => Text(i["MenuItemDisplayDetail"]?["Id"]) != Text(tap["Id"])))
                    .Select(tap => new JsonObject { ["Id"] = Text(tap["Id"]), ["MenuItemDisplayDetail"] = tap.DeepClone(), ["Active"] = true }));
            }
            return items;
        }

        /// <summary>
        /// The stored EventLog entries of the venue's events.
        /// </summary>
        private IEnumerable<JsonObject> EventLogs(List<string> venue)
        {
            var events = Matching("Event", venue).Select(e => Text(e["Id"])).ToList();
            return Group("EventLog").Where(d => events.Contains(Text(d["Event"]?["Id"])));
        }

        /// <summary>
        /// AppRefresh/Menu/{menuId}: which of the venue's items, events (page images load with them)
        /// and ads were saved since the menu last asked, and the layout flag of the menu's MenuSetting,
        /// which the answer clears.
        /// </summary>
        private string Refresh(string menuId)
        {
            var venue = MenuVenue(menuId);
            var since = Asked("AppRefresh/" + menuId);
            bool Saved(params string[] types) => types.Any(t => (t == "EventLog" ? EventLogs(venue) : Matching(t, venue)).Any(d => SavedSince(d, since)));
            var items = Saved("MenuItem", "Tap");
            var menu = Menu(menuId);
            var layout = Text(menu?["NeedsLayoutRefresh"]) == "true";
            if (layout)
            {
                menu["NeedsLayoutRefresh"] = false;
            }
            return new JsonObject
            {
                ["NeedsLayoutRefresh"] = layout,
                ["NeedsCurrentItemsRefresh"] = items,
                ["NeedsUpcomingItemsRefresh"] = items,
                ["NeedsEventRefresh"] = Saved("Event", "EventLog", "MenuPageImage"),
                ["NeedsAdImageRefresh"] = Saved("AdImage", "AdImageLog")
            }.ToJsonString();
        }

        /// <summary>
        /// The save count when key last asked (0 the first time); from now on it is the current one.
        /// </summary>
        private long Asked(string key)
        {
            _asked.TryGetValue(key, out var since);
            _asked[key] = _saves;
            return since;
        }

        private bool SavedSince(JsonObject document, long since)
        {
            return _savedAt.TryGetValue(document, out var saved) && saved > since;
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
            var stored = group.FirstOrDefault(d => Text(d["Id"]) == id);
            if (stored != null)
            {
                foreach (var property in stored.Where(p => !document.ContainsKey(p.Key)).ToList())
                {
                    document[property.Key] = property.Value?.DeepClone();
                }
            }
            var typedName = Text(document[type + "Name"]);
            if (document.ContainsKey("ProducerName") && !string.IsNullOrEmpty(typedName))
            {
                document["ProducerName"] = typedName;
            }
            if (document["MenuItemProductDetail"] is JsonObject detail && detail["Beverage"] is JsonObject beverage)
            {
                var name = Text(beverage["BeverageName"]);
                var year = (int?)detail["Year"] ?? 0;
                Fill(detail, "FullBeverageName", name);
                Fill(detail, "BeverageNameWithVintage", year > 0 ? $"{name} {year}" : name);
                Fill(detail, "FullProducerList", Text(beverage["FullProducerList"]));
                Fill(detail, "FullStyleName", Text(beverage["FullStyleName"]));
                Fill(detail, "OverrideableFullStyleName", Text(beverage["FullStyleName"]));
            }
            var logs = type == "Event" ? EventDates(document) : new List<JsonObject>();
            group.RemoveAll(d => Text(d["Id"]) == id);
            group.Add(document);
            _savedAt[document] = ++_saves;
            if (type == "Event")
            {
                Group("EventLog").RemoveAll(d => Text(d["Event"]?["Id"]) == id);
                foreach (var log in logs)
                {
                    Group("EventLog").Add(log);
                    _savedAt[log] = ++_saves;
                }
            }
            var menu = type == "MenuStatus" ? Menu(id) : null;
            if (menu != null)
            {
                menu["LastPhoneHome"] = document["LastPhoneHome"]?.DeepClone();
            }
            var item = type == "InventoryAdjustment" ? Group("MenuItem").FirstOrDefault(d => Text(d["Id"]) == Text(document["MenuItemId"])) : null;
            if (item?["MenuItemProductDetail"] is JsonObject product)
            {
                product["Inventory"] = ((double?)product["Inventory"] ?? 0) + ((double?)document["AdjustmentAmount"] ?? 0);
                _savedAt[item] = ++_saves;
            }
            return WithoutPassword(document).ToJsonString();
        }

        /// <summary>
        /// An EventLog entry for each date the shared model gives the event with its venue's hours:
        /// active at that date, inactive at the event's stop time (or closing) after it.
        /// </summary>
        private List<JsonObject> EventDates(JsonObject document)
        {
            var theEvent = JsonConvert.DeserializeObject<Event>(document.ToJsonString());
            var venue = Group("StoreLocation").LastOrDefault(l => theEvent.Locations?.ContainsKey(Text(l["LocationId"]) ?? "") == true);
            var hours = venue?["StoreHours"] == null ? null : JsonConvert.DeserializeObject<List<StoreHours>>(venue["StoreHours"].ToJsonString());
            var logs = new List<JsonObject>();
            foreach (var date in theEvent.GetRecurringEventDates(hours))
            {
                var day = hours?[((int)date.ToLocalTime().DayOfWeek + 6) % 7];
                var start = DateTime.Parse(theEvent.UseOpeningForStartTime ? day.TimeOpen : theEvent.EventStartTimeString).TimeOfDay;
                var length = DateTime.Parse(theEvent.UseClosingForStopTime ? day.TimeClose : theEvent.EventStopTimeString).TimeOfDay - start;
                logs.Add(new JsonObject
                {
                    ["Id"] = Guid.NewGuid().ToString(),
                    ["Event"] = document.DeepClone(),
                    ["EventInstanceName"] = theEvent.EventName,
                    ["GoActiveDate"] = date.ToString("o"),
                    ["GoInactiveDate"] = date.Add(length > TimeSpan.Zero ? length : length.Add(TimeSpan.FromDays(1))).ToString("o"),
                    ["BeverageListIsExclusionary"] = theEvent.BeverageListIsExclusionary,
                    ["AssociatedMenuItemBeverageIds"] = document["AssociatedMenuItemBeverageIds"]?.DeepClone()
                });
            }
            return logs;
        }

        /// <summary>
        /// Sets the property to value where it is missing or empty.
        /// </summary>
        private static void Fill(JsonObject document, string property, string value)
        {
            if (string.IsNullOrEmpty(Text(document[property])))
            {
                document[property] = value;
            }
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

        /// <summary>
        /// The last two of three or more path values as a date range (epoch seconds or yyyy-MM-dd), or null.
        /// </summary>
        private static Tuple<DateTimeOffset, DateTimeOffset> Range(List<string> values)
        {
            var ends = values.Skip(values.Count - 2).Select(v => long.TryParse(v, out var seconds) ? DateTimeOffset.FromUnixTimeSeconds(seconds)
                : DateTime.TryParseExact(v, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var day) ? new DateTimeOffset(day) : (DateTimeOffset?)null).ToList();
            return values.Count >= 3 && ends.All(e => e != null) ? Tuple.Create(ends[0].Value, ends[1].Value) : null;
        }

        /// <summary>
        /// A date as JSON.NET writes it (no offset: local), or null.
        /// </summary>
        private static DateTimeOffset? Date(JsonNode node)
        {
            var text = node is JsonValue value && value.TryGetValue(out string s) ? s : "";
            return text.Length >= 10 && text[4] == '-' && DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out var date)
                ? date : (DateTimeOffset?)null;
        }

        private static bool Active(JsonObject document)
        {
            return Text(document["Active"]) == "true";
        }

        /// <summary>
        /// A release number written with '.' or '-' ("1-2-0-0").
        /// </summary>
        private static Version Release(string version)
        {
            return Version.TryParse((version ?? "").Replace('-', '.'), out var release) ? release : new Version();
        }

        /// <summary>
        /// The document's Text as a JSON string, or null.
        /// </summary>
        private static string TextOf(JsonObject document)
        {
            return document?["Text"]?.ToJsonString() ?? "null";
        }

        /// <summary>
        /// The elements of a list, kept as sent ({ "$values": [...] }) or plain.
        /// </summary>
        private static IEnumerable<JsonNode> Items(JsonNode list)
        {
            return (list is JsonObject wrapped ? wrapped["$values"] : list) as JsonArray ?? new JsonArray();
        }

        /// <summary>
        /// Whether a text of the document (its "$type" names aside) contains text, ignoring case.
        /// </summary>
        private static bool Mentions(JsonNode node, string text)
        {
            switch (node)
            {
                case JsonObject document:
                    return document.Any(p => p.Key != "$type" && Mentions(p.Value, text));
                case JsonArray list:
                    return list.Any(i => Mentions(i, text));
                default:
                    return Text(node)?.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
            }
        }

        /// <summary>
        /// The answer for a stored document: without its password; an Event with IsCurrent.
        /// </summary>
        private static JsonObject Answer(string type, JsonObject document)
        {
            var answer = WithoutPassword(document);
            if (type == "Event")
            {
                answer["IsCurrent"] = IsCurrent(answer);
            }
            return answer;
        }

        /// <summary>
        /// An event is current until the day it stops: its EventStopDate, or when it recurs its
        /// EndByDate (recurring to no date or for a number of times, it stays current).
        /// </summary>
        private static bool IsCurrent(JsonObject document)
        {
            var recurring = Text(document["Recurring"]) == "true";
            if (recurring && Text(document["RecurrenceRange"]) != "EndByDate")
            {
                return true;
            }
            var end = Date(document[recurring ? "EndByDate" : "EventStopDate"]);
            return end != null && end.Value.LocalDateTime.Date >= DateTime.Today;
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
