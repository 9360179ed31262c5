/*
 * Reads recent Untappd checkins for a venue and resolves Untappd venue ids through one shared
 * WebClient that the constructor creates. GetVenueCheckins stores its arguments and a result list
 * in fields, fetches one page, then calls itself for the next page, so both levels of the
 * recursion fill the same list. A busy client makes GetVenueCheckins return null at once, and
 * repeated busy refusals cause the client to be replaced. Every address goes through
 * ServerAddresses.Apply with ServerAddress before it is used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web;
using ZalroDex.Common.Models.SocialNetworking;
using ZalroDex.Common.Utilities;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using log4net.Config;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Services.Services
{
    [ExportService(ServiceType.ApplicationService, typeof(IUntappdService))]
    public class UntappdService : IUntappdService
    {
        #region Properties
        /// <summary>
        /// Counts calls turned away because the client was busy. It is reset only when the client
        /// is replaced, never on a successful request.
        /// </summary>
        private int _webErrorCount = 0;
        /// <summary>
        /// Sent as client_id in the authorization URL. It is also sent with ApiClientSecret in
        /// checkin requests made without an access token.
        /// </summary>
        private const string ApiKey = "YOUR_UNTAPPD_CLIENT_ID";
        private const string ApiClientSecret = "YOUR_UNTAPPD_CLIENT_SECRET";
        /// <summary>
        /// _accessToken, _venueId and _offset carry the current request into the recursive call for
        /// the next page, and each call to GetVenueCheckins overwrites them.
        /// </summary>
        private string _accessToken;
        /// <summary>
        /// Shared by both request methods; GetVenueCheckins swaps it for a new instance after
        /// repeated busy refusals.
        /// </summary>
        private WebClient _hereNowClient;
        private string _venueId;
        private int _offset;
        /// <summary>
        /// Accumulates checkins across pages and is replaced with an empty list only when a page is
        /// fetched at offset 0.
        /// </summary>
        private IList<UntappdCheckin> _untappdUsers;

        /// <summary>
        /// When set (e.g. "http://127.0.0.1:5000/"), takes the place of the scheme, host and port of
        /// every address this service uses; null keeps them as written.
        /// </summary>
        public static string ServerAddress { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// log4net is configured from a file resolved against the current directory, so Log writes
        /// as that file specifies. UTF-8 encoding makes the client decode response bodies as UTF-8.
        /// </summary>
        public UntappdService()
        {
            XmlConfigurator.Configure(new FileInfo("ZalroDex.exe.log4net"));
            _hereNowClient = new CustomWebClient
            {
                Encoding = System.Text.Encoding.UTF8
            };
        }

        #endregion

        #region Methods

        public Uri GetAuthorizationUri()
        {
            // response_type=token asks for the access token to come back on the redirect itself
            // rather than through a code exchange.
            var url = string.Format("https://untappd.com/oauth/authenticate/?client_id={0}&response_type=token&redirect_url=http://server.example", ApiKey);
            return new Uri(ServerAddresses.Apply(ServerAddress, url));
        }

        public async Task<IEnumerable<UntappdCheckin>> GetVenueCheckins(string accessToken, string venueId, int offset = 0)
        {
            _accessToken = accessToken;
            _venueId = venueId;
            _offset = offset;

            // WebClient runs one request at a time, so while a download is still running the call
            // returns null instead of waiting. Example: starting from a count of 0, the sixth busy
            // call raises it to 6. That exceeds 5, so a fresh client is created and the count goes
            // back to 0, yet that call still returns null.
            if (_hereNowClient.IsBusy)
            {
                Log.Debug("Untappd web client was busy");
                _webErrorCount++;

                if (_webErrorCount > 5)
                {
                    _hereNowClient = new CustomWebClient
                    {
                        Encoding = System.Text.Encoding.UTF8
                    };

                    _webErrorCount = 0;
                }
                return null;
            }

            string url;

            // With a user token the request is made as that user; otherwise the client id and
            // secret authenticate it.
            if (!string.IsNullOrEmpty(accessToken))
            {
                url = string.Format("https://api.untappd.com/v4/venue/checkins/{0}?access_token={1}", venueId, accessToken);
            }
            else
            {
                url = string.Format("https://api.untappd.com/v4/venue/checkins/{0}?client_id={1}&client_secret={2}", venueId, ApiKey, ApiClientSecret);
            }

            // Offset 0 adds no parameter, so the first page comes from the API's default start.
            if (_offset > 0)
            {
                url = url + "&offset=" + _offset;
            }

            try
            {
                // The body must hold response.checkins.items. A failed request or a missing node
                // throws, and the catch below only logs it.
                var untappdCheckinResult = await _hereNowClient.DownloadStringTaskAsync(new Uri(ServerAddresses.Apply(ServerAddress, url)));
                JObject jsonObject = JObject.Parse(untappdCheckinResult);
                JToken utResponse = jsonObject["response"];
                JToken utCheckins = utResponse["checkins"];
                JArray utItems = (JArray)utCheckins["items"];

                // Only offset 0 starts a fresh list; any other offset appends to the list left by
                // the previous call.
                if (_offset == 0) _untappdUsers = new List<UntappdCheckin>();

                foreach (JToken checkin in utItems)
                {
                    JToken user = checkin["user"];
                    JToken beer = checkin["beer"];

                    // These explicit casts throw if uid or checkin_id is absent or not numeric,
                    // which ends the whole page through the catch.
                    var uid = (int)user["uid"];
                    var userName = (string)user["user_name"];
                    var userAvatar = (string)user["user_avatar"];
                    var beerName = (string)beer["beer_name"];
                    var checkinId = (int)checkin["checkin_id"];
                    // created_at is parsed with the current culture and passed through
                    // ToLocalTime, so the age check below compares it against DateTime.Now.
                    var checkinDate = DateTime.Parse((string)checkin["created_at"]).ToLocalTime();

                    var untappdCheckin = new UntappdCheckin
                    {
                        UserId = uid.ToString(System.Globalization.CultureInfo.InvariantCulture),
                        CheckInTime = checkinDate,
                        CurrentBeer = beerName,
                        PhotoUrl = userAvatar,
                        DisplayName = userName,
                        CheckinId = checkinId.ToString(System.Globalization.CultureInfo.InvariantCulture)
                    };

                    // A checkin is kept only if it is at most four hours old and its user has no
                    // entry yet, so each user appears once, with the first checkin seen. Example:
                    // if two recent checkins by uid 7 arrive with the 9:00 one listed before the
                    // 8:30 one, only the 9:00 entry is kept.
                    if (untappdCheckin.CheckInTime >= DateTime.Now.AddHours(-4) && _untappdUsers.All(u => u.UserId != uid.ToString(System.Globalization.CultureInfo.InvariantCulture)))
                        _untappdUsers.Add(untappdCheckin);
                }

                // Offsets advance by 25 per page. Starting at 0, the call fetches offset 0 and
                // then 25, and stops once _offset reaches 50. A call starting at 25 or more
                // fetches a single page, for example 30 becomes 55 and returns.
                _offset += 25;

                if (_offset < 50)
                {
                    // The inner call's return value is discarded; its items are already in
                    // _untappdUsers, which this call returns after leaving the try.
                    await GetVenueCheckins(_accessToken, _venueId, _offset);
                }
                else
                {
                    return _untappdUsers;
                }
            }
            catch (Exception ex)
            {
                // After a failure, the list is returned as it stands. That may be a partly filled
                // list, a list from an earlier call, or null if no list exists yet.
                Log.Error("Untappd had an error getting checkins", ex);
            }
            return _untappdUsers;
        }

        /// <summary>
        /// Posts a checkin tied to the Foursquare venue, then looks up that Foursquare id and reads
        /// the Untappd venue_id of the first match. Returns an empty string if either request or
        /// the parsing fails.
        /// </summary>
        public string GenerateUntappdId(string accessToken, string foursquarev2Id, double latitude, double longitude)
        {
            var untappdId = "";

            // check in at the given venue
            string url = string.Format("https://api.untappd.com/v4/checkin/add?access_token={0}", accessToken);
            // The form body carries a fixed GMT offset, time zone and bid value alongside the
            // Foursquare id and the URL-encoded coordinates, which are formatted with the current
            // culture.
            string data = string.Format("gmt_offset={0}&timezone={1}&bid={2}&foursquare_id={3}&geolat={4}&geolng={5}",
                                         HttpUtility.UrlEncode("-8"), "PDT", 29293, foursquarev2Id,
                                         HttpUtility.UrlEncode(latitude.ToString()), HttpUtility.UrlEncode(longitude.ToString()));
            try
            {
                // Marks the POST body as form data.
                _hereNowClient.Headers.Add(HttpRequestHeader.ContentType, "application/x-www-form-urlencoded");
                // UploadString and DownloadString block until they finish, unlike the task-based
                // download in GetVenueCheckins.
                _hereNowClient.UploadString(ServerAddresses.Apply(ServerAddress, url), "POST", data);

                // find the venueId for the checked in venue
                url = string.Format("https://api.untappd.com/v4/venue/foursquare_lookup/{0}?access_token={1}",
                                  foursquarev2Id, accessToken);
                var json = _hereNowClient.DownloadString(ServerAddresses.Apply(ServerAddress, url));
                JObject jsonObject = JObject.Parse(json);
                JToken utResponse = jsonObject["response"];
                JToken utVenue = utResponse["venue"];
                JArray utItems = (JArray)utVenue["items"];
                // Only the first item is read, and an empty array throws here, leaving the result
                // as an empty string.
                untappdId = (string)utItems[0]["venue_id"];
            }
            catch (Exception ex)
            {
                // Errors go to the console rather than to Log, and the method carries on to return
                // whatever id it has.
                Console.WriteLine(ex.Message);
            }

            return untappdId;
        }

        /// <summary>
        /// A single class-wide logger used by GetVenueCheckins, writing as the constructor's
        /// log4net file configures it.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(UntappdService));


        #endregion
    }
}
