/*
 * Builds the Spotify authorization address, which asks for a code with playback-state read scopes
 * and forces the consent dialog. It also exposes the client id and secret, so other code can
 * complete the exchange.
 */
using System;
using System.ComponentModel.Composition;
using System.Web;
using ZalroDex.Common.Models;
using ZalroDex.Services.ServiceInterfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Services.Services
{
    [ExportService(ServiceType.Layout, typeof(ISpotifyService))]
    public class SpotifyService : ISpotifyService
    {
        private const string CLIENT_ID = "YOUR_SPOTIFY_CLIENT_ID";
        private const string CLIENT_SECRET = "YOUR_SPOTIFY_CLIENT_SECRET";
        private const string SPOTIFY_URL = "https://api.spotify.com/v1";
        private const string SPOTIFY_AUTHORIZATION_URL = "https://accounts.spotify.com/authorize/?client_id={0}&response_type=code&redirect_uri={1}&scope={2}&show_dialog=true";

        /// <summary>
        /// When set (e.g. "http://127.0.0.1:5000/"), takes the place of the scheme, host and port of
        /// every address this service uses; null keeps them as written.
        /// </summary>
        public static string ServerAddress { get; set; }

        public Uri GetAuthorizationUri()
        {
            // The redirect and scope list are URL-encoded, so the space between scopes becomes
            // '+', e.g. "a b" turns into "a+b".
            var uri = new Uri(ServerAddresses.Apply(ServerAddress, string.Format(SPOTIFY_AUTHORIZATION_URL, CLIENT_ID,
                HttpUtility.UrlEncode("https://server.tapapp.example"),
                HttpUtility.UrlEncode("user-read-playback-state user-read-currently-playing"))));
            return uri;
        }

        /// <summary>
        /// Returns the same constant that fills client_id in the authorization address.
        /// </summary>
        public string ClientId
        {
            get { return CLIENT_ID; }
        }

        public string ClientSecret
        {
            get { return CLIENT_SECRET; }
        }
    }
}
