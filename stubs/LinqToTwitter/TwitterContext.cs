// A stand-in for the outside library LinqToTwitter (not served by any registry), holding only the
// members the project calls. It talks plain HTTP to DefaultBaseAddress, so a test or a run can
// point it at this machine: GET 1.1/search/tweets.json?q=... and POST 1.1/statuses/update.json.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace LinqToTwitter
{
    /// <summary>
    /// The requests a user makes with an authorizer's credentials.
    /// </summary>
    public class TwitterContext : IDisposable
    {
        private readonly PinAuthorizer _authorizer;
        private readonly HttpClient _http;

        /// <summary>
        /// The Twitter server every context and authorizer talks to; a test points it at 127.0.0.1.
        /// </summary>
        public static string DefaultBaseAddress { get; set; } = "https://api.twitter.com/";

        public TwitterContext(PinAuthorizer authorizer)
        {
            _authorizer = authorizer;
            _http = authorizer.CreateHttpClient();
            Search = new SearchQuery(this);
        }

        /// <summary>
        /// Searches, asked with a query whose where clause names Type and Query; each run of the
        /// query makes one GET 1.1/search/tweets.json?q=Query and gives one Search.
        /// </summary>
        public IQueryable<Search> Search { get; private set; }

        /// <summary>
        /// POST 1.1/statuses/update.json with the form value status.
        /// </summary>
        public async Task TweetAsync(string status)
        {
            using (var request = _authorizer.CreateRequest(HttpMethod.Post, "1.1/statuses/update.json"))
            {
                request.Content = new FormUrlEncodedContent(new Dictionary<string, string> { { "status", status } });
                using (var response = await _http.SendAsync(request).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                }
            }
        }

        internal List<Search> RunSearch(SearchType type, string query)
        {
            using (var request = _authorizer.CreateRequest(HttpMethod.Get, "1.1/search/tweets.json?q=" + Uri.EscapeDataString(query)))
            using (var response = _http.SendAsync(request).ConfigureAwait(false).GetAwaiter().GetResult())
            {
                response.EnsureSuccessStatusCode();
                var answer = JObject.Parse(response.Content.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult());
                var statuses = (answer["statuses"] as JArray ?? new JArray()).Select(s => new Status()).ToList();
                return new List<Search> { new Search { Type = type, Query = query, Statuses = statuses } };
            }
        }

        public void Dispose()
        {
            _http.Dispose();
        }
    }
}
