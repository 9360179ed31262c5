/*
 * Wraps the Google OAuth token flow for calendar access. The consent page uses the calendar scope
 * and the out-of-band redirect, so the user copies the shown code back into the app.
 * GetRefreshToken trades that code for a long-lived refresh token once. GetAccessToken later
 * trades the refresh token for an access token. Both exchanges are synchronous form POSTs to the
 * same token endpoint, routed through ServerAddresses.Apply with the static ServerAddress. Errors
 * from either exchange reach the caller as exceptions.
 */
using System;
using System.ComponentModel.Composition;
using System.Net;
using System.Web;
using ZalroDex.Common.Models;
using ZalroDex.Services.ServiceInterfaces;
using Newtonsoft.Json.Linq;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Services.Services
{
    [ExportService(ServiceType.Layout, typeof(IGoogleCalendarService))]
    public class GoogleCalendarService : IGoogleCalendarService
    {
        private const string ClientId = "YOUR_GOOGLE_CLIENT_ID";
        private const string ClientSecret = "YOUR_GOOGLE_CLIENT_SECRET";
        /// <summary>
        /// The scope is already percent-encoded here, and the out-of-band redirect value must match
        /// the one sent in GetRefreshToken or the code exchange is refused.
        /// </summary>
        private const string AuthorizationUrl = "https://accounts.google.com/o/oauth2/auth?scope=https%3A%2F%2Fwww.googleapis.com%2Fauth%2Fcalendar&redirect_uri=urn:ietf:wg:oauth:2.0:oob&response_type=code&client_id={0}";
        private const string AuthorizationResponseUrl = "https://accounts.google.com/o/oauth2/token";
        private const string UrlBase = "https://www.googleapis.com/calendar/v3/calendars/{0}/events";
        private const string CalendarListUrl = "https://www.googleapis.com/calendar/v3/users/me/calendarList";

        /// <summary>
        /// When set (e.g. "http://127.0.0.1:5000/"), takes the place of the scheme, host and port of
        /// every address this service uses; null keeps them as written.
        /// </summary>
        public static string ServerAddress { get; set; }

        public Uri GetAuthorizationUri()
        {
            var uri = new Uri(ServerAddresses.Apply(ServerAddress, string.Format(AuthorizationUrl, ClientId)));
            return uri;
        }

        /// <summary>
        /// Blocks the calling thread for the whole round trip; a new WebClient is made per call.
        /// </summary>
        private string GetAccessToken(string refreshToken)
        {
            WebClient wc = new WebClient();
            // Without this header the token endpoint would not read the body as form fields.
            wc.Headers.Add(HttpRequestHeader.ContentType, "application/x-www-form-urlencoded");

            // Each value is URL-encoded so characters in tokens survive the form body; for example
            // "1/ab+c" becomes "1%2fab%2bc".
            string response1 = String.Format("client_id={0}&" +
                         "client_secret={1}&" +
                         "refresh_token={2}&" +
                         "grant_type=refresh_token",
                         HttpUtility.UrlEncode(ClientId),
                         HttpUtility.UrlEncode(ClientSecret),
                         HttpUtility.UrlEncode(refreshToken));

            var uri = new Uri(ServerAddresses.Apply(ServerAddress, AuthorizationResponseUrl));
            try
            {
                // UploadString throws a WebException on a non-success status, which leaves through
                // the catch.
                var result = wc.UploadString(uri, "POST", response1);
                var json = JObject.Parse(result);
                // Yields null if the response has no access_token.
                return (string)json["access_token"];
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Meant to be called once per authorization code, since a code can be exchanged only once.
        /// The redirect_uri repeats the out-of-band value used in the consent address.
        /// </summary>
        public string GetRefreshToken(string authorizationCode)
        {
            WebClient wc = new WebClient();
            wc.Headers.Add(HttpRequestHeader.ContentType, "application/x-www-form-urlencoded");
            
            string response = String.Format("code={0}&" +
                                     "client_id={1}&" +
                                     "client_secret={2}&" +
                                     "redirect_uri={3}&" +
                                     "grant_type=authorization_code",
                                HttpUtility.UrlEncode(authorizationCode),
                                HttpUtility.UrlEncode(ClientId),
                                HttpUtility.UrlEncode(ClientSecret),
                                HttpUtility.UrlEncode("urn:ietf:wg:oauth:2.0:oob"));

            var uri = new Uri(ServerAddresses.Apply(ServerAddress, AuthorizationResponseUrl));
            try
            {
                var result = wc.UploadString(uri, "POST", response);
                var json = JObject.Parse(result);
                // Yields null when the response carries no refresh_token.
                return (string)json["refresh_token"];
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public string GetCalendarId(string refreshToken)
        {
            var accessToken = GetAccessToken(refreshToken);
            var wc = new WebClient();
            wc.Headers.Add(HttpRequestHeader.ContentType, "application/x-www-form-urlencoded");
            string result = null;
            return result;
        }

        public void PostEvent(string refreshToken, string calendarId, Event barEvent)
        {
        }
    }
}
