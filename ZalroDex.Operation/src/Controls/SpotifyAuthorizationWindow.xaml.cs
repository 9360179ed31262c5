using Microsoft.Web.WebView2.Core;
using System;
using System.Windows;

namespace ZalroDex.Operation.Controls
{
    /// <summary>
    /// Interaction logic for SpotifyAuthorizationWindow.xaml
    /// </summary>
    public partial class SpotifyAuthorizationWindow : Window
    {
        // The redirect address that SpotifyService.GetAuthorizationUri gives Spotify.
        private const string RedirectUrl = "https://server.tapapp.example";
        private readonly Uri _spotifyUri;

        public SpotifyAuthorizationWindow(Uri spotifyUri)
        {
            this.InitializeComponent();
            this.browser.NavigationCompleted += this.Browser_NavigationCompleted;

            this.InitializeAsync();

            this.browser.Source = spotifyUri;
            _spotifyUri = spotifyUri;
        }

        private async void InitializeAsync()
        {
            await browser.EnsureCoreWebView2Async(null);
        }

        private void Browser_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            var parsedUri = this.browser.Source;

            var url = parsedUri.ToString();
            // Matches only when the URL begins with the full scheme and host, not when the
            // callback appears later in the URL.
            if (url.StartsWith(RedirectUrl))
            {
                try
                {
                    // The indexer yields null when the redirect has no code parameter, so DialogResult
                    // is true only when a code is present.
                    this.Code =
                        System.Web.HttpUtility.ParseQueryString(parsedUri.Query)["code"];

                    this.DialogResult = this.Code != null;
                }
                catch (Exception)
                {
                    this.DialogResult = false;
                }

                this.Close();
            }
        }

        public string Code { get; set; }
    }
}
