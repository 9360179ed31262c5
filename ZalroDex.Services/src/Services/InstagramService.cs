/*
 * Reads recent photos posted at an Instagram location and keeps those from the last seven days as
 * InstagramPost items. It also looks up the Instagram location ids that match a Facebook places
 * id, and builds the sign-in address. Both download methods share one UTF-8 client made in the
 * constructor, so their calls must not overlap; WebClient refuses a second request while one is
 * pending. GetVenuePhotos logs failures and returns what it parsed so far. GetInstagramId lets
 * errors reach the caller. Every address passes through ServerAddresses.Apply with the static
 * ServerAddress.
 */
using System;
using System.Collections.Generic;
using log4net;
using log4net.Config;
using System.ComponentModel.Composition;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.SocialNetworking;
using ZalroDex.Common.netfx.System;
using ZalroDex.Common.Utilities;
using ZalroDex.Services.ServiceInterfaces;
using Newtonsoft.Json.Linq;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Services.Services
{
    [ExportService(ServiceType.Layout, typeof(IInstagramService))]
    public class InstagramService : IInstagramService
    {
        /// <summary>
        /// UTF-8 decoding keeps non-ASCII captions and usernames intact.
        /// </summary>
        private readonly WebClient _recentPhotosClient;
        
        private readonly string _clientId = "YOUR_INSTAGRAM_CLIENT_ID";
        private readonly string _clientSecret = "YOUR_INSTAGRAM_CLIENT_SECRET";
        /// <summary>
        /// Used when no access token is available; it authenticates with the client id alone.
        /// </summary>
        private readonly string _backupurl = "https://api.instagram.com/v1/locations/{0}/media/recent?client_id={1}";
        private readonly string _url = "https://api.instagram.com/v1/locations/{0}/media/recent?access_token={1}";
        /// <summary>
        /// response_type=token returns the token in the redirect, and the two scopes are joined by
        /// '+'.
        /// </summary>
        private readonly string _authenticationUrl = "https://instagram.com/oauth/authorize/?client_id={0}&redirect_uri=http://www.tapapp.example&response_type=token&scope=basic+public_content";
        
        private static readonly ILog Log = LogManager.GetLogger(typeof(InstagramService));

        /// <summary>
        /// When set (e.g. "http://127.0.0.1:5000/"), takes the place of the scheme, host and port of
        /// every address this service uses; null keeps them as written.
        /// </summary>
        public static string ServerAddress { get; set; }
        public InstagramService()
        {
            XmlConfigurator.Configure(new FileInfo("ZalroDex.exe.log4net"));
            _recentPhotosClient = new CustomWebClient {Encoding = Encoding.UTF8};
        }

        public Uri GetAuthenticationUrl()
        {
            return new Uri(ServerAddresses.Apply(ServerAddress, string.Format(_authenticationUrl, _clientId)));
        }

        public async Task<IEnumerable<InstagramPost>> GetVenuePhotos(string venueId, string accessToken)
        {
            var instagramPosts = new List<InstagramPost>();
            try
            {
                // A null or empty token falls back to the client-id address.
                var uriString = (!String.IsNullOrEmpty(accessToken))
                    ? string.Format(_url, venueId, accessToken)
                    : string.Format(_backupurl, venueId, _clientId);
                var json =
                    await _recentPhotosClient.DownloadStringTaskAsync(new Uri(ServerAddresses.Apply(ServerAddress, uriString)));
                var jsonObject = JObject.Parse(json);
                // Expects a top-level "data" array; if it is absent, the foreach throws into the
                // outer catch.
                var instagramData = (JArray)jsonObject["data"];

                foreach (var photo in instagramData)
                {
                    var images = (JObject)photo["images"];
                    var lowResolution = (JObject)images["low_resolution"];
                    var photoUrl = (string)lowResolution["url"];
                    var checkinId = (string)photo["id"];

                    // created_time arrives as a string of digits. A non-numeric value throws here
                    // and ends the loop with the posts gathered so far.
                    var createdAt = Int64.Parse((string)photo["created_time"]);
                    string captionText;
                    // A missing or null caption makes the cast or index throw. This inner catch
                    // turns that into an empty caption so the post is still kept.
                    try
                    {
                        var caption = (JObject)photo["caption"];
                        captionText = (string)caption["text"];
                    }
                    catch (Exception)
                    {
                        captionText = "";
                    }

                    var user = (JObject)photo["user"];
                    var displayName = (string)user["username"];
                    var userId = (string)user["id"];
                    var userAvatarUrl = (string)user["profile_picture"];
                    var checkInTime = createdAt.ToDateTimeFromEpoch().ToLocalTime();

                    // Only posts newer than seven days before now are kept. If now is day 10 at
                    // noon, a post from day 3 at 13:00 is kept and one from day 3 at 11:00 is
                    // dropped.
                    if (checkInTime > DateTime.Now.AddDays(-7))
                    {
                        var instagramPost = new InstagramPost
                        {
                            CheckinId = checkinId,
                            CheckInTime = checkInTime,
                            Caption = captionText,
                            UserId = userId,
                            UserAvatarUrl = userAvatarUrl,
                            PhotoUrl = photoUrl,
                            DisplayName = "@" + displayName
                        };
                        instagramPosts.Add(instagramPost);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("Instagram had an error getting photos", ex);
            }
            return instagramPosts;
        }

        public async Task<string> GetInstagramId(string facebookId, string accessToken)
        {
            var instagramId = string.Empty;
            // Neither value is URL-encoded, so both must already be safe in a query string.
            var uriString = string.Format("https://api.instagram.com/v1/locations/search?facebook_places_id={0}&access_token={1}", facebookId, accessToken);
            var json =
                await _recentPhotosClient.DownloadStringTaskAsync(new Uri(ServerAddresses.Apply(ServerAddress, uriString)));
            var jsonObject = JObject.Parse(json);
            var instagramData = (JArray)jsonObject["data"];

            foreach (var location in instagramData)
            {
                // Every location's id is taken; later ids are separated by a comma, so
                // three matches give "id,id,id".
                instagramId = instagramId + ((string.IsNullOrEmpty(instagramId)) ? "" : ",") + (string)location["id"];
            }
            // Returns an empty string when no location matches.
            return instagramId;
        }
    }
}
