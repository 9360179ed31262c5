// A stand-in for the outside library LinqToTwitter (not served by any registry), holding only the
// members the project calls. It makes the PIN (out-of-band) authorization exchange as plain HTTP
// requests to TwitterContext.DefaultBaseAddress; requests carry the consumer key and token in an
// "Authorization: OAuth" header without an OAuth signature.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace LinqToTwitter
{
    /// <summary>
    /// Authorizes a user by PIN and signs requests with the credential store's keys.
    /// </summary>
    public class PinAuthorizer
    {
        private string _requestToken;

        public ICredentialStore CredentialStore { get; set; }

        /// <summary>
        /// Asks for gzip/deflate answers and decompresses them.
        /// </summary>
        public bool SupportsCompression { get; set; }

        /// <summary>
        /// Called with the authorize page address where the user gets the PIN.
        /// </summary>
        public Action<string> GoToTwitterAuthorization { get; set; }

        /// <summary>
        /// Makes the authorize page ask for the sign-in again.
        /// </summary>
        public bool ForceLogin { get; set; }

        /// <summary>
        /// Gets a request token (POST oauth/request_token) and opens the authorize page for it.
        /// </summary>
        public async Task BeginAuthorizeAsync()
        {
            var answer = await PostFormAsync("oauth/request_token", new Dictionary<string, string> { { "oauth_callback", "oob" } }).ConfigureAwait(false);
            _requestToken = answer["oauth_token"];
            GoToTwitterAuthorization(TwitterContext.DefaultBaseAddress.TrimEnd('/') + "/oauth/authorize?oauth_token="
                + Uri.EscapeDataString(_requestToken) + (ForceLogin ? "&force_login=true" : ""));
        }

        /// <summary>
        /// Exchanges the request token and the PIN for the user's token and secret
        /// (POST oauth/access_token) and puts them in the credential store.
        /// </summary>
        public async Task CompleteAuthorizeAsync(string pin)
        {
            var answer = await PostFormAsync("oauth/access_token", new Dictionary<string, string>
            {
                { "oauth_token", _requestToken },
                { "oauth_verifier", pin }
            }).ConfigureAwait(false);
            CredentialStore.OAuthToken = answer["oauth_token"];
            CredentialStore.OAuthTokenSecret = answer["oauth_token_secret"];
        }

        internal HttpClient CreateHttpClient()
        {
            var handler = new HttpClientHandler
            {
                AutomaticDecompression = SupportsCompression ? DecompressionMethods.GZip | DecompressionMethods.Deflate : DecompressionMethods.None
            };
            return new HttpClient(handler);
        }

        /// <summary>
        /// A request to base + path with the "Authorization: OAuth" header.
        /// </summary>
        internal HttpRequestMessage CreateRequest(HttpMethod method, string path)
        {
            var request = new HttpRequestMessage(method, TwitterContext.DefaultBaseAddress.TrimEnd('/') + "/" + path);
            var values = new Dictionary<string, string>
            {
                { "oauth_consumer_key", CredentialStore.ConsumerKey },
                { "oauth_token", CredentialStore.OAuthToken }
            };
            request.Headers.TryAddWithoutValidation("Authorization", "OAuth " + string.Join(", ",
                values.Where(v => v.Value != null).Select(v => v.Key + "=\"" + Uri.EscapeDataString(v.Value) + "\"")));
            return request;
        }

        private async Task<Dictionary<string, string>> PostFormAsync(string path, Dictionary<string, string> form)
        {
            using (var http = CreateHttpClient())
            using (var request = CreateRequest(HttpMethod.Post, path))
            {
                request.Content = new FormUrlEncodedContent(form);
                using (var response = await http.SendAsync(request).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                    var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    return body.Split('&')
                        .Select(part => part.Split(new[] { '=' }, 2))
                        .Where(pair => pair.Length == 2)
                        .ToDictionary(pair => Uri.UnescapeDataString(pair[0]), pair => Uri.UnescapeDataString(pair[1]));
                }
            }
        }
    }
}
