/*
 * Tests FacebookService and TwitterService by pointing the static DefaultBaseAddress of
 * FacebookClient and TwitterContext at a LocalListener. The listener picks a JSON answer by URL
 * prefix. The fields capture the original addresses when the test object is built, and Dispose
 * puts them back. Assertions cover both the parsed results and the exact request paths and bodies.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Facebook;
using LinqToTwitter;
using Xunit;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.SocialNetworking;
using ZalroDex.Services.Services;

namespace ZalroDex.Tests.Services
{
    /// <summary>
    /// FacebookService and TwitterService through the Facebook and LinqToTwitter stand-ins, pointed
    /// at a LocalListener.
    /// </summary>
    [Collection("Services")]
    public class SocialServiceTests : IDisposable
    {
        /// <summary>
        /// These are read before any test changes the addresses, so Dispose can restore them.
        /// </summary>
        private readonly string _facebookAddress = FacebookClient.DefaultBaseAddress;
        private readonly string _twitterAddress = TwitterContext.DefaultBaseAddress;

        public void Dispose()
        {
            FacebookClient.DefaultBaseAddress = _facebookAddress;
            TwitterContext.DefaultBaseAddress = _twitterAddress;
        }

        [Fact]
        public void Facebook_GetAccessToken_signs_in_with_the_token_of_the_redirect_and_lists_the_pages()
        {
            // /me answers user id u1, and any other path answers one page, p1, with its own token.
            using (var graph = new LocalListener(url => url.StartsWith("/me") ? "{\"id\":\"u1\"}" : "{\"data\":[{\"id\":\"p1\",\"name\":\"Pub Page\",\"access_token\":\"pt\"}]}"))
            {
                FacebookClient.DefaultBaseAddress = graph.Address;
                var service = new FacebookService();

                // The token comes from the redirect's fragment. The refused redirect returns null
                // and adds no request, since only two URLs are expected.
                var token = service.GetAccessToken(new Uri("http://www.brewery-dashboard.example/#access_token=tok1&expires_in=60"));
                var refused = new FacebookService().GetAccessToken(new Uri("http://www.brewery-dashboard.example/?error=access_denied"));

                Assert.Equal("tok1", token);
                Assert.True(service.IsAuthenticated);
                Assert.Equal("p1", (string)((dynamic)Assert.Single(service.AvailablePages)).id);
                // The accounts request uses the user id from the /me answer.
                Assert.Equal(new[] { "/me?access_token=tok1", "/u1/accounts?access_token=tok1" }, graph.Requests.Select(r => r.Url));
                Assert.Null(refused);
            }
        }

        [Fact]
        public async Task Facebook_GetWallPosts_keeps_the_last_weeks_posts_of_others_with_their_avatars()
        {
            // Builds one feed entry as JSON, with the time written without a zone.
            string Post(string id, string from, DateTime time) =>
                $"{{\"id\":\"{id}\",\"created_time\":\"{time:yyyy-MM-ddTHH:mm:ss}\",\"message\":\"Hi {id}\",\"from\":{{\"id\":\"{from}\",\"name\":\"Name {from}\"}}}}";
            // post1 is by u2 and two hours old, post2 is by the page itself, and post3 is by u3
            // and eight days old.
            var feed = "{\"data\":[" + Post("post1", "u2", DateTime.Now.AddHours(-2)) + "," + Post("post2", "p1", DateTime.Now) + ","
                + Post("post3", "u3", DateTime.Now.AddDays(-8)) + "]}";
            // The feed path gets the feed, and every other path gets an avatar answer.
            using (var graph = new LocalListener(url => url.StartsWith("/p1/feed") ? feed : "{\"data\":{\"url\":\"http://avatar/u2\"}}"))
            {
                FacebookClient.DefaultBaseAddress = graph.Address;
                var service = new FacebookService();

                service.GetWallPosts(new FacebookPage { PageId = "p1", PageAccessToken = "pt" });

                // GetWallPosts returns before AvailablePosts is set, so the test polls.
                await LocalListener.Eventually(() => service.AvailablePosts != null);
                // Only post1 remains, because the page's own post and the eight-day-old post are
                // dropped.
                var post = Assert.Single(service.AvailablePosts);
                Assert.Equal(("post1", "u2", "Name u2", "Hi post1", "http://avatar/u2"), (post.PostId, post.UserId, post.UserName, post.Message, post.UserAvatarUrl));
                // The second request fetches u2's avatar using the page token.
                Assert.Equal("/u2/picture?redirect=false&access_token=pt", graph.Requests[1].Url);
            }
        }

        [Fact]
        public void Facebook_CreateEditEvent_posts_the_event_to_the_page()
        {
            using (var graph = new LocalListener(_ => "{\"id\":\"event1\"}"))
            {
                FacebookClient.DefaultBaseAddress = graph.Address;

                // One POST to the page's events path must carry a form body with spaces encoded as
                // %20, name first and access_token last.
                new FacebookService().CreateEditEvent(new Event { EventName = "Tap Takeover", EventDescription = "Ten new kegs" }, new FacebookPage { PageId = "p1", PageAccessToken = "pt" });

                var request = graph.Requests.Single();
                Assert.Equal(("POST", "/p1/events"), (request.Method, request.Url));
                Assert.StartsWith("name=Tap%20Takeover&", request.Body);
                Assert.Contains("&description=Ten%20new%20kegs&", request.Body);
                Assert.EndsWith("&access_token=pt", request.Body);
            }
        }

        [Fact]
        public async Task Twitter_searches_and_tweets_to_the_customer_and_the_shared_account()
        {
            // The search path answers two statuses, and other paths answer "{}".
            using (var twitter = new LocalListener(url => url.StartsWith("/1.1/search") ? "{\"statuses\":[{\"id\":1},{\"id\":2}]}" : "{}"))
            {
                TwitterContext.DefaultBaseAddress = twitter.Address;
                var service = new TwitterService();

                var statuses = await service.SearchTwitter("token", "secret", "pale ale");
                // SendTweet posts twice: the plain text, then the text prefixed with the name and
                // handle.
                await service.SendTweet("token", "secret", "Now pouring", "Example Pub", "@examplepub");
                // With status 500, the search yields an empty list instead of throwing.
                twitter.Status = 500;
                var failed = await service.SearchTwitter("token", "secret", "pale ale");

                Assert.Equal(2, statuses.Count);
                Assert.Empty(failed);
                // The search query encodes the space as %20.
                Assert.Equal("/1.1/search/tweets.json?q=pale%20ale", twitter.Requests[0].Url);
                // Each POST body is read after "status=" and URL-decoded before comparing.
                Assert.Equal(new[] { "Now pouring", "Example Pub (@examplepub): Now pouring" },
                    twitter.Requests.Where(r => r.Method == "POST").Select(r => WebUtility.UrlDecode(r.Body.Substring("status=".Length))));
            }
        }
    }
}
