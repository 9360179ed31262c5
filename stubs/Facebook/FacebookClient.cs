// A stand-in for the outside library Facebook (not served by any registry), holding only the
// members the project calls. It talks plain HTTP to the Graph server at DefaultBaseAddress, so a
// test or a run can point it at this machine: GET base + path (+ access_token), form POST, and the
// answer parsed into JsonObject/JsonArray for `dynamic`.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Facebook
{
    /// <summary>
    /// Client of the Graph server.
    /// </summary>
    public class FacebookClient
    {
        private const string LoginDialogAddress = "https://www.facebook.com/dialog/oauth";
        private static readonly HttpClient Http = new HttpClient();

        /// <summary>
        /// The Graph server every client talks to; a test points it at 127.0.0.1.
        /// </summary>
        public static string DefaultBaseAddress { get; set; } = "https://graph.facebook.com/";

        public string AppId { get; set; }

        public string AppSecret { get; set; }

        /// <summary>
        /// Sent as the access_token query value (GET) or form value (POST) when set.
        /// </summary>
        public string AccessToken { get; set; }

        /// <summary>
        /// The login dialog address: client_id (AppId) and the given parameters as its query.
        /// </summary>
        public Uri GetLoginUrl(IDictionary<string, object> parameters)
        {
            var query = new Dictionary<string, object> { { "client_id", AppId } };
            foreach (var parameter in parameters)
            {
                query[parameter.Key] = parameter.Value;
            }
            return new Uri(LoginDialogAddress + "?" + Encode(query));
        }

        /// <summary>
        /// Reads access_token (or error) from the fragment or query of an OAuth callback address;
        /// false when it carries neither.
        /// </summary>
        public bool TryParseOAuthCallbackUrl(Uri url, out FacebookOAuthResult result)
        {
            result = null;
            var values = new Dictionary<string, string>();
            foreach (var part in (url.Query.TrimStart('?') + "&" + url.Fragment.TrimStart('#')).Split('&'))
            {
                var equals = part.IndexOf('=');
                if (equals > 0)
                {
                    values[Uri.UnescapeDataString(part.Substring(0, equals))] = Uri.UnescapeDataString(part.Substring(equals + 1).Replace('+', ' '));
                }
            }

            string accessToken;
            values.TryGetValue("access_token", out accessToken);
            if (accessToken == null && !values.ContainsKey("error"))
            {
                return false;
            }
            result = new FacebookOAuthResult { AccessToken = accessToken };
            return true;
        }

        /// <summary>
        /// GET base + path; the answer as JsonObject/JsonArray.
        /// </summary>
        public object Get(string path)
        {
            return GetTaskAsync(path).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        public async Task<object> GetTaskAsync(string path)
        {
            var address = DefaultBaseAddress.TrimEnd('/') + "/" + path.TrimStart('/');
            if (!string.IsNullOrEmpty(AccessToken))
            {
                address += (address.Contains("?") ? "&" : "?") + "access_token=" + Uri.EscapeDataString(AccessToken);
            }
            using (var response = await Http.GetAsync(address).ConfigureAwait(false))
            {
                return await ReadAnswer(response).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Form POST of the parameters (and access_token) to base + path; the answer as JsonObject.
        /// </summary>
        public object Post(string path, IDictionary<string, object> parameters)
        {
            var form = new Dictionary<string, object>(parameters);
            if (!string.IsNullOrEmpty(AccessToken))
            {
                form["access_token"] = AccessToken;
            }
            var address = DefaultBaseAddress.TrimEnd('/') + "/" + path.TrimStart('/');
            var content = new StringContent(Encode(form), Encoding.UTF8, "application/x-www-form-urlencoded");
            using (var response = Http.PostAsync(address, content).ConfigureAwait(false).GetAwaiter().GetResult())
            {
                return ReadAnswer(response).ConfigureAwait(false).GetAwaiter().GetResult();
            }
        }

        private static async Task<object> ReadAnswer(HttpResponseMessage response)
        {
            var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (!response.IsSuccessStatusCode && !body.TrimStart().StartsWith("{"))
            {
                response.EnsureSuccessStatusCode();
            }
            var answer = body.Length == 0 ? null : JsonObject.Parse(body);
            var error = (answer as JsonObject)?["error"] as JsonObject;
            if (error != null)
            {
                var message = error["message"] as string;
                if (error["type"] as string == "OAuthException")
                {
                    throw new FacebookOAuthException(message);
                }
                throw new InvalidOperationException(message);
            }
            response.EnsureSuccessStatusCode();
            return answer;
        }

        private static string Encode(IDictionary<string, object> values)
        {
            return string.Join("&", values.Select(v => Uri.EscapeDataString(v.Key) + "=" + Uri.EscapeDataString(Convert.ToString(v.Value) ?? "")));
        }
    }
}
