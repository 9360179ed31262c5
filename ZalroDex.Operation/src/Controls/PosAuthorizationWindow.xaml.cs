/*
 * Hosts a WebView2 browser that walks the user through a POS provider's sign-in page and watches
 * each finished navigation for the redirect address. Once a URL for the current POS type matches,
 * it copies the needed query parameters into Token, MerchantId or RealmId, sets DialogResult true
 * and closes. The POS type string picks both the URL test and which parameters are read.
 */
using Microsoft.Web.WebView2.Core;
using System;
using System.Collections.Specialized;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace ZalroDex.Operation.Controls
{
    /// <summary>
    /// Interaction logic for PosAuthorizationWindow.xaml
    /// </summary>
    public partial class PosAuthorizationWindow : Window
    {
        /// <summary>
        /// This has no scheme, so the Clover and QuickBooks checks match it
        /// anywhere in the URL.
        /// </summary>
        private const string RedirectUrl = "callback.example";

        /// <summary>
        /// Compared with exact, case-sensitive strings such as "Clover" or "Square"; any other
        /// value never ends the dialog.
        /// </summary>
        private string _posType;
        private Uri _posUri;

        /// <summary>
        /// Errors here are shown in a message box and the window is still created. The part of
        /// InitializeAsync that runs after its first await is outside this try block.
        /// </summary>
        public PosAuthorizationWindow(Uri posUri, string posType)
        {
            try
            {
                _posType = posType;
                _posUri = posUri;

                this.InitializeComponent();
                this.browser.NavigationCompleted += this.Browser_NavigationCompleted;

                InitializeAsync();

            }
            catch (Exception ex)
            {
                MessageBox.Show("Error opening POS Auth Window:" + ex.Message, "POS Authorization", MessageBoxButton.OK, MessageBoxImage.Error);
            }
           
        }

        /// <summary>
        /// Keeps the browser profile in a folder under the common application data directory. The
        /// start page is set only after the core is ready, so navigation happens after setup.
        /// </summary>
        private async void InitializeAsync()
        {
            string configDirName = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            @"SelnoNia\Operations\WebViewData");
            var environment = await CoreWebView2Environment.CreateAsync(null, configDirName);
            await browser.EnsureCoreWebView2Async(environment);
            browser.Source = _posUri;
        }

        /// <summary>
        /// Runs after every navigation, so it also fires on the provider's own pages and must
        /// ignore those. Missing query parameters come back as null.
        /// </summary>
        private void Browser_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            var parsedUri = browser.Source;
            var url = parsedUri.ToString();
            NameValueCollection queryParams = System.Web.HttpUtility.ParseQueryString(parsedUri.Query);

            if (_posType == "Clover")
            {
                if (url.IndexOf(RedirectUrl) == 8)
                {
                    this.MerchantId = queryParams["merchant_id"];
                    this.Token = queryParams["access_token"];
                    this.DialogResult = true;

                    this.Close();
                }
            }
            if(_posType == "Revel")
            {
                // Builds the prefix from the URL's own scheme, so both http and https forms of the
                // redirect match.
                if (url.StartsWith(parsedUri.Scheme + Uri.SchemeDelimiter + RedirectUrl))
                {
                    this.MerchantId = queryParams["merchant_id"];
                    this.Token = queryParams["access_token"];
                    this.DialogResult = true;

                    this.Close();
                }
            }
            if (_posType == "Square")
            {
                if (url.StartsWith(parsedUri.Scheme + Uri.SchemeDelimiter + RedirectUrl))
                {
                    this.Token = queryParams["code"];
                    this.DialogResult = true;

                    this.Close();
                }
            }

            if (_posType == "Rezku")
            {
                if (url.StartsWith(parsedUri.Scheme + Uri.SchemeDelimiter + RedirectUrl))
                {
                    this.Token = queryParams["code"];
                    this.DialogResult = true;

                    this.Close();
                }
            }

            if (_posType == "Ready2Order")
            {
                // Matches only the https form of the redirect address.
                if (url.StartsWith("https://callback.example"))
                {
                    this.Token = queryParams["token"];
                    this.DialogResult = true;

                    this.Close();
                }
            }

            if (_posType == "Lightspeed")
            {
                if (url.StartsWith("https://callback.example"))
                {
                    this.Token = queryParams["code"];
                    this.DialogResult = true;

                    this.Close();
                }
            }

            if (_posType == "QuickBooks")
            {
                // Pages on an intuit.com host are skipped, so a provider URL that only mentions
                // the redirect address in its query is not taken as the callback.
                if (!url.Contains(".intuit.com"))
                {
                    if (url.Contains(RedirectUrl))
                    {
                        this.RealmId = queryParams["realmId"];
                        this.Token = queryParams["code"];
                        this.DialogResult = true;

                        this.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Holds access_token for Clover and Revel, token for Ready2Order and code for the other
        /// types. MerchantId is set only for Clover and Revel, and RealmId only for QuickBooks.
        /// </summary>
        public string Token { get; set; }
        public string MerchantId { get; set; }
        public string RealmId { get; set; }
    }
}
