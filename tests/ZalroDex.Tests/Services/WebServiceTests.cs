/*
 * Tests each web-backed service by pointing its static ServerAddress at a LocalListener, whose
 * handler maps the request URL to a canned body shaped like the API reply. Each test then checks
 * the parsed result and the exact requests that were sent. ServerAddress is static and shared, so
 * Dispose resets every one of them after each test. The Services collection keeps these tests from
 * running in parallel with others that touch the same statics. The last test needs no listener and
 * compares the authorization URIs built from fixed client settings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using ZalroDex.Services.Services;

namespace ZalroDex.Tests.Services
{
    /// <summary>
    /// The services that read an outside web API, each pointed at a LocalListener that answers in
    /// the shape the service parses.
    /// </summary>
    [Collection("Services")]
    public class WebServiceTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test and disposes it afterward, so nulling all six
        /// addresses here undoes whatever address a test set, whether the test passed or failed.
        /// </summary>
        public void Dispose()
        {
            CalagatorService.ServerAddress = null;
            CelsiusService.ServerAddress = null;
            FourSquareService.ServerAddress = null;
            GoogleCalendarService.ServerAddress = null;
            InstagramService.ServerAddress = null;
            UntappdService.ServerAddress = null;
        }

        /// <summary>
        /// Converts a DateTime to Unix seconds as invariant-culture text. DateTime.Now values are
        /// Local, so DateTimeOffset applies the machine's offset before the conversion.
        /// </summary>
        private static string Epoch(DateTime time)
        {
            return new DateTimeOffset(time).ToUnixTimeSeconds().ToString(CultureInfo.InvariantCulture);
        }

        [Fact]
        public void Calagator_lists_the_titles_of_todays_events_and_nothing_when_the_feed_is_unreachable()
        {
            // Builds an Atom entry whose HTML-escaped content carries the start time in an abbr
            // dtstart title. The test relies on the service reading that time to pick today's
            // events.
            string Entry(string title, DateTime start) =>
                $"<entry><title>{title}</title><content type=\"html\">&lt;abbr class=\"dtstart\" title=\"{start:yyyy-MM-ddTHH:mm:ss}\"&gt;{start}&lt;/abbr&gt;</content></entry>";
            // One entry starts at noon today and one a week ago, so the expected single title
            // "Trivia Night" shows that the older entry is filtered out.
            var feed = "<feed xmlns=\"http://www.w3.org/2005/Atom\">" + Entry("Trivia Night", DateTime.Today.AddHours(12))
                + Entry("Last Week's Show", DateTime.Today.AddDays(-7)) + "</feed>";
            var service = new CalagatorService();
            List<string> events;
            using (var calagator = new LocalListener(_ => feed))
            {
                CalagatorService.ServerAddress = calagator.Address;
                // The argument does not reach the URL: the request asserted next has a fixed query
                // whatever value is passed.
                events = service.FindApplicableEvents("ignored");
                Assert.Equal("/events/search.atom?query=Example+Pub", calagator.Requests.Single().Url);
            }

            Assert.Equal(new[] { "Trivia Night" }, events);
            // The listener is disposed by this point, so this call reaches nothing and must return
            // an empty list rather than throw.
            Assert.Empty(service.FindApplicableEvents("ignored"));
        }

        [Fact]
        public async Task Celsius_calls_back_each_queued_sensor_in_Fahrenheit()
        {
            // Sensor s1 reads 4 °C and any other id reads 10 °C, told apart by the id at the end
            // of the URL.
            using (var celsius = new LocalListener(url => url.EndsWith("id=s1") ? "{\"data\":[{\"temperature\":4}]}" : "{\"data\":[{\"temperature\":10}]}"))
            {
                CelsiusService.ServerAddress = celsius.Address;
                var service = new CelsiusService();
                var readings = new List<(string, double)>();

                service.GetTemperature("pub", "s1", (sensor, fahrenheit) => readings.Add((sensor, fahrenheit)));
                service.GetTemperature("pub", "s2", (sensor, fahrenheit) => readings.Add((sensor, fahrenheit)));

                // The callbacks are not awaited directly, so the test waits for the list to reach
                // two readings. The indexed checks then require them to arrive in the order the
                // calls were made.
                await LocalListener.Eventually(() => readings.Count == 2);
                Assert.Equal("s1", readings[0].Item1);
                // 4 × 9/5 + 32 = 39.2, compared to six decimal places because double arithmetic
                // need not land exactly on 39.2. 10 °C gives exactly 50.
                Assert.Equal(39.2, readings[0].Item2, 6);
                Assert.Equal(("s2", 50.0), readings[1]);
                Assert.Equal("/api/v1/public/latest?username=pub&id=s1", celsius.Requests[0].Url);
            }
        }

        [Fact]
        public async Task FourSquare_reads_the_venues_checkins_and_the_token_for_a_code()
        {
            var hereNow = "{\"response\":{\"hereNow\":{\"items\":[{\"id\":\"c1\",\"createdAt\":" + Epoch(DateTime.Now)
                + ",\"isMayor\":true,\"user\":{\"id\":\"42\",\"firstName\":\"Ann\",\"lastName\":\"Lee\",\"photo\":{\"prefix\":\"http://photos/\",\"suffix\":\"/ann.jpg\"}}}]}}}";
            // Paths under /v2/ get the here-now check-in list, and any other path, such as the
            // token exchange, gets an access_token body.
            using (var foursquare = new LocalListener(url => url.StartsWith("/v2/") ? hereNow : "{\"access_token\":\"token1\"}"))
            {
                FourSquareService.ServerAddress = foursquare.Address;
                var service = new FourSquareService();

                var checkin = Assert.Single(await service.GetVenueDetails("venue1", "tok"));
                var token = new TaskCompletionSource<string>();
                service.GetAuthorizationToken("code1", token.SetResult);

                // WaitAsync limits the wait to ten seconds, so a callback that never fires fails
                // the test instead of hanging it.
                Assert.Equal("token1", await token.Task.WaitAsync(TimeSpan.FromSeconds(10)));
                Assert.Equal(("42", "Ann L.", "http://photos/100x100/ann.jpg", true), (checkin.UserId, checkin.DisplayName, checkin.PhotoUrl, checkin.IsMayor));
                Assert.Equal("/v2/venues/venue1/herenow?v=20130805&oauth_token=tok", foursquare.Requests[0].Url);
                Assert.EndsWith("&code=code1", foursquare.Requests[1].Url);
            }
        }

        [Fact]
        public void GoogleCalendar_trades_the_code_for_a_refresh_token()
        {
            using (var google = new LocalListener(_ => "{\"access_token\":\"a\",\"refresh_token\":\"refresh1\"}"))
            {
                GoogleCalendarService.ServerAddress = google.Address;

                // The slash in the code must arrive escaped as %2f in the form body, as the
                // StartsWith check below requires.
                var refreshToken = new GoogleCalendarService().GetRefreshToken("code/1");

                Assert.Equal("refresh1", refreshToken);
                var request = google.Requests.Single();
                Assert.Equal(("POST", "/o/oauth2/token"), (request.Method, request.Url));
                // Only the start and end of the form body are pinned, so the client values between
                // them are left unchecked.
                Assert.StartsWith("code=code%2f1&client_id=", request.Body);
                Assert.EndsWith("&redirect_uri=urn%3aietf%3awg%3aoauth%3a2.0%3aoob&grant_type=authorization_code", request.Body);
            }
        }

        [Fact]
        public async Task Instagram_reads_the_last_weeks_photos_and_the_location_id()
        {
            // m1 is an hour old and has a caption. m2 is eight days old, with a null caption and
            // an empty profile picture. Only m1 is expected back.
            var media = "{\"data\":["
                + "{\"id\":\"m1\",\"created_time\":\"" + Epoch(DateTime.Now.AddHours(-1)) + "\",\"images\":{\"low_resolution\":{\"url\":\"http://img/1\"}},\"caption\":{\"text\":\"Cheers\"},\"user\":{\"username\":\"ann\",\"id\":\"7\",\"profile_picture\":\"http://img/ann\"}},"
                + "{\"id\":\"m2\",\"created_time\":\"" + Epoch(DateTime.Now.AddDays(-8)) + "\",\"images\":{\"low_resolution\":{\"url\":\"http://img/2\"}},\"caption\":null,\"user\":{\"username\":\"bob\",\"id\":\"8\",\"profile_picture\":\"\"}}]}";
            using (var instagram = new LocalListener(url => url.Contains("/search") ? "{\"data\":[{\"id\":\"loc1\"}]}" : media))
            {
                InstagramService.ServerAddress = instagram.Address;
                var service = new InstagramService();

                var post = Assert.Single(await service.GetVenuePhotos("venue1", "tok"));
                var instagramId = await service.GetInstagramId("fb1", "tok");

                // The display name is the username with an @ prepended.
                Assert.Equal(("m1", "@ann", "Cheers", "http://img/1"), (post.CheckinId, post.DisplayName, post.Caption, post.PhotoUrl));
                Assert.Equal("loc1", instagramId);
                Assert.Equal("/v1/locations/venue1/media/recent?access_token=tok", instagram.Requests[0].Url);
                Assert.Equal("/v1/locations/search?facebook_places_id=fb1&access_token=tok", instagram.Requests[1].Url);
            }
        }

        [Fact]
        public async Task Untappd_reads_two_pages_of_recent_checkins_one_per_user_and_generates_the_venue_id()
        {
            // created_at is written in UTC with the RFC 1123 "r" format.
            string Checkin(int user, int id, DateTime time) =>
                $"{{\"checkin_id\":{id},\"created_at\":\"{time.ToUniversalTime():r}\",\"user\":{{\"uid\":{user},\"user_name\":\"user{user}\",\"user_avatar\":\"http://a/{user}\"}},\"beer\":{{\"beer_name\":\"Beer {id}\"}}}}";
            string Page(params string[] checkins) => "{\"response\":{\"checkins\":{\"items\":[" + string.Join(",", checkins) + "]}}}";
            var now = DateTime.Now;
            // URLs with offset=25 get page two, and foursquare_lookup gets venue id 77. Every
            // other URL, including the first page and the check-in add, gets page one.
            using (var untappd = new LocalListener(url =>
                url.Contains("offset=25") ? Page(Checkin(2, 3, now.AddHours(-5)), Checkin(3, 4, now))
                : url.Contains("foursquare_lookup") ? "{\"response\":{\"venue\":{\"items\":[{\"venue_id\":77}]}}}"
                : Page(Checkin(1, 1, now), Checkin(1, 2, now.AddMinutes(-5)))))
            {
                UntappdService.ServerAddress = untappd.Address;
                var service = new UntappdService();

                var checkins = (await service.GetVenueCheckins("tok", "venue9")).ToList();
                var untappdId = service.GenerateUntappdId("tok", "fsq1", 45.5, -122.5);

                // User 1 appears twice on page one and only check-in 1, the newer, remains. User
                // 2's check-in from five hours ago is absent while user 3's current one stays,
                // leaving users 1 and 3.
                Assert.Equal(new[] { ("1", "Beer 1"), ("3", "Beer 4") }, checkins.Select(c => (c.UserId, c.CurrentBeer)));
                Assert.Equal("77", untappdId);
                // The order shows the checkins call fetching a second page at offset 25. It also
                // shows GenerateUntappdId posting a check-in add before looking up the venue by
                // its foursquare id.
                Assert.Equal(new[]
                {
                    "/v4/venue/checkins/venue9?access_token=tok", "/v4/venue/checkins/venue9?access_token=tok&offset=25",
                    "/v4/checkin/add?access_token=tok", "/v4/venue/foursquare_lookup/fsq1?access_token=tok"
                }, untappd.Requests.Select(r => r.Url));
                // String concatenation formats the two doubles with the current culture, so the
                // expected body uses whatever decimal separator the test machine has.
                Assert.Equal("gmt_offset=-8&timezone=PDT&bid=29293&foursquare_id=fsq1&geolat=" + 45.5 + "&geolng=" + (-122.5), untappd.Requests[2].Body);
            }
        }

        [Fact]
        public void Authorization_uris_name_the_client_and_where_to_return()
        {
            // Each URI is compared through OriginalString, so its exact escaping is part of what
            // is checked. This covers lowercase escapes such as %3a in some URIs and unescaped
            // redirects in others.
            Assert.Equal("https://accounts.spotify.com/authorize/?client_id=YOUR_SPOTIFY_CLIENT_ID&response_type=code&redirect_uri=https%3a%2f%2fserver.tapapp.example&scope=user-read-playback-state+user-read-currently-playing&show_dialog=true",
                new SpotifyService().GetAuthorizationUri().OriginalString);
            Assert.Equal("https://foursquare.com/oauth2/authenticate?client_id=YOUR_FOURSQUARE_CLIENT_ID&response_type=token&redirect_uri=http%3a%2f%2fserver.tapapp.example",
                new FourSquareService().GetAuthorizationUri().OriginalString);
            Assert.Equal("https://untappd.com/oauth/authenticate/?client_id=YOUR_UNTAPPD_CLIENT_ID&response_type=token&redirect_url=http://server.example",
                new UntappdService().GetAuthorizationUri().OriginalString);
            Assert.Equal("https://instagram.com/oauth/authorize/?client_id=YOUR_INSTAGRAM_CLIENT_ID&redirect_uri=http://www.tapapp.example&response_type=token&scope=basic+public_content",
                new InstagramService().GetAuthenticationUrl().OriginalString);
            Assert.Equal("https://accounts.google.com/o/oauth2/auth?scope=https%3A%2F%2Fwww.googleapis.com%2Fauth%2Fcalendar&redirect_uri=urn:ietf:wg:oauth:2.0:oob&response_type=code&client_id=YOUR_GOOGLE_CLIENT_ID",
                new GoogleCalendarService().GetAuthorizationUri().OriginalString);
            // Only the prefix and the scope of this URI are pinned, and the rest of its query is
            // left unchecked.
            var facebook = new FacebookService().GetAuthorizationUri().OriginalString;
            Assert.StartsWith("https://www.facebook.com/dialog/oauth?client_id=YOUR_FACEBOOK_APP_ID&", facebook);
            Assert.Contains("&scope=manage_pages", facebook);
        }
    }
}
