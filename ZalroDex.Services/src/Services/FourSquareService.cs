/*
 * Reads who is checked in at a venue from the Foursquare API and turns each entry into a
 * FoursquareCheckin, and runs the Foursquare OAuth steps: it builds the sign-in address and trades
 * a code for an access token. Every outgoing address passes through ServerAddresses.Apply with the
 * static ServerAddress, so one setting redirects all calls. Venue lookups reuse the single client
 * made in the constructor. The token exchange makes a fresh client per call and hands the token
 * back through a callback once the download completes. A failed venue lookup is logged and yields
 * the entries parsed so far instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Web;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.SocialNetworking;
using ZalroDex.Common.netfx.System;
using ZalroDex.Common.Utilities;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using log4net.Config;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Services.Services
{
    [ExportService(ServiceType.Layout, typeof(IFourSquareService))]
    public class FourSquareService : IFourSquareService
    {
        private const string ClientId = "YOUR_FOURSQUARE_CLIENT_ID";
        private const string ClientSecret = "YOUR_FOURSQUARE_CLIENT_SECRET";
        private const string UrlBase = "https://api.foursquare.com/v2/";
        private const string VenueUrl = "https://api.foursquare.com/v2/venues";
        private const string ApiDate = "20130805";
        private WebClient _foursquareClient;
        private readonly WebClient _hereNowclient;
        private static readonly ILog Log = LogManager.GetLogger(typeof(FourSquareService));

        /// <summary>
        /// When set (e.g. "http://127.0.0.1:5000/"), takes the place of the scheme, host and port of
        /// every address this service uses; null keeps them as written.
        /// </summary>
        public static string ServerAddress { get; set; }

        private Uri GetVenueDetailsUri(string authorizationToken, string vid)
        {
            // The format arguments are out of order on purpose: {3} is the token and {4} is
            // ApiDate, so the query reads v=ApiDate&oauth_token=token on the path
            // venues/{vid}/herenow.
            var uri = new Uri(ServerAddresses.Apply(ServerAddress, string.Format("{0}/{1}/{2}?v={4}&oauth_token={3}", VenueUrl, vid, "herenow", authorizationToken, ApiDate)));
            return uri;
        }

        public FourSquareService()
        {
            // Loads log4net settings from a file named relative to the working directory, and does
            // so again on every construction.
            XmlConfigurator.Configure(new FileInfo("ZalroDex.exe.log4net"));
            _hereNowclient = new CustomWebClient();
        }

        public async Task<IEnumerable<FoursquareCheckin>> GetVenueDetails(string venueId, string authorizationToken)
        {
            var fsUsers = new List<FoursquareCheckin>();
            try
            {
                // With no token, the client id is sent in its place as oauth_token.
                var json = await _hereNowclient.DownloadStringTaskAsync(GetVenueDetailsUri(authorizationToken ?? ClientId, venueId));
                var jsonObject = JObject.Parse(json);
                // The expected shape is response.hereNow.items[]. A missing key gives null, and
                // indexing into it throws into the catch below.
                var fsResults = (JObject)jsonObject["response"];

                var fsHereNow = (JObject)fsResults["hereNow"];
                var fsItems = (JArray)fsHereNow["items"];
                foreach (var checkin in fsItems)
                {
                    var checkinId = (string)checkin["id"];
                    var createdAt = (long)checkin["createdAt"];
                    var user = checkin["user"];
                    // Int32.Parse throws on an id that isn't digits or doesn't fit in an int; that
                    // ends the loop, keeping earlier checkins and dropping the rest.
                    var id = Int32.Parse((string)user["id"]);
                    var firstName = (string)user["firstName"];
                    var lastName = (string)user["lastName"];
                    var photo = (JObject)user["photo"];
                    var prefix = (string)photo["prefix"];
                    var suffix = (string)photo["suffix"];
                    // Prefix "p/" and suffix "/s.jpg" give "p/100x100/s.jpg".
                    var photoUrl = prefix + "100x100" + suffix;
                    var mayorfield = checkin["isMayor"];
                    // A missing isMayor field counts as false.
                    bool isMayor = mayorfield != null && (bool)mayorfield;
                    // "First" and "Last" give "First L."; a null or empty last name leaves just
                    // "First".
                    string displayName = firstName + (string.IsNullOrEmpty(lastName) ? "" : " " + lastName.Substring(0, 1) + ".");

                    var foursquareCheckin = new FoursquareCheckin
                    {
                        CheckinId = checkinId,
                        CheckInTime = createdAt.ToDateTimeFromEpoch().ToLocalTime(),
                        UserId = id.ToString(CultureInfo.InvariantCulture),
                        PhotoUrl = photoUrl,
                        IsMayor = isMayor,
                        DisplayName = displayName
                    };

                    fsUsers.Add(foursquareCheckin);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Foursquare had an error getting check ins", ex);
            }
            return fsUsers;
        }

        public Uri GetAuthorizationUri()
        {
            // response_type=token asks for the token directly in the redirect, and the redirect
            // address is URL-encoded so its ':' and '/' survive inside the query.
            return new Uri(ServerAddresses.Apply(ServerAddress, string.Format("https://foursquare.com/oauth2/authenticate?client_id={0}&response_type=token&redirect_uri={1}", ClientId, HttpUtility.UrlEncode("http://server.tapapp.example"))));
        }

        public void GetAuthorizationToken(string code, Action<string> callback)
        {
            // The code is inserted without encoding, so it must already be safe to place in a
            // query string.
            var requestUri =
                new Uri(ServerAddresses.Apply(ServerAddress,
                    string.Format(
                        "https://foursquare.com/oauth2/access_token?client_id={0}&client_secret={1}&grant_type=authorization_code&redirect_uri=YOUR_REGISTERED_REDIRECT_URI&code={2}",
                        ClientId, ClientSecret, code)));

            // Each call replaces the field with a new client. A pending earlier request still
            // completes and reaches its own callback, because the callback travels as UserState
            // rather than in a field.
            _foursquareClient = new WebClient();
            _foursquareClient.DownloadStringCompleted += FoursquareClientDownloadStringCompleted;
            _foursquareClient.DownloadStringAsync(requestUri, callback);
        }

        private void FoursquareClientDownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // Recovers the callback passed as the user state in GetAuthorizationToken.
            var callback = (Action<string>)e.UserState;
            // The callback runs only on success; on an error nothing is called, so the caller gets
            // no signal.
            if (e.Error == null)
            {
                var json = JObject.Parse(e.Result);
                // If the response has no access_token, the callback receives null.
                var accessToken = (string)json["access_token"];
                callback.Invoke(accessToken);
            }
        }
    }
}
