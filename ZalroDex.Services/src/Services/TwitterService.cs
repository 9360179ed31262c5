/*
 * Authorizes a Twitter user by PIN, posts tweets and runs searches, all through LinqToTwitter's
 * PinAuthorizer with an in-memory credential store seeded with the application's consumer key
 * pair. SendTweet and SearchTwitter take an OAuth token and secret, the pair Authorize's store
 * holds after a successful PIN exchange, and build a fresh authorizer on each call, so no state is
 * kept between calls beyond the constants. SendTweet posts to the caller's account and then to a
 * fixed shared account. Errors in Authorize and SendTweet are caught without logging, while
 * SearchTwitter logs them and returns an empty list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ZalroDex.Services.ServiceInterfaces;
using LinqToTwitter;
using WPF.MVVMFramework.ViewModelLocator;
using log4net;
using log4net.Config;

namespace ZalroDex.Services.Services
{
    [ExportService(ServiceType.Layout, typeof(ITwitterService))]
    public class TwitterService : ITwitterService
    {
        /// <summary>
        /// The consumer key and secret identify the application and go into every credential store
        /// built here.
        /// </summary>
        private const string ConsumerKey = "YOUR_TWITTER_CONSUMER_KEY";
        private const string ConsumerSecret = "YOUR_TWITTER_CONSUMER_SECRET";
        /// <summary>
        /// Token pair for the shared account that SendTweet posts to after the customer's own post.
        /// </summary>
        private const string DpToken = "YOUR_TWITTER_ACCESS_TOKEN";
        private const string DpSecret = "YOUR_TWITTER_ACCESS_TOKEN_SECRET";
        private static readonly ILog Log = LogManager.GetLogger(typeof(TwitterService));

        /// <summary>
        /// The log4net settings file is found by a relative path, so it resolves against the
        /// current working directory.
        /// </summary>
        public TwitterService()
        {
            XmlConfigurator.Configure(new FileInfo("ZalroDex.exe.log4net"));    
        }

        public ICredentialStore Authorize(Func<string> getPinFunction)
        {
            // ForceLogin asks Twitter to show the sign-in page even when a session exists, and
            // GoToTwitterAuthorization opens the authorization link with Process.Start.
            var auth = new PinAuthorizer
            {
                CredentialStore = new InMemoryCredentialStore
                {
                    ConsumerKey = ConsumerKey,
                    ConsumerSecret = ConsumerSecret
                },
                SupportsCompression = true,
                GoToTwitterAuthorization = pageLink => Process.Start(pageLink),
                ForceLogin = true
            };

            try
            {
                // Authorization is begun and waited on before the PIN is requested.
                var beginAuthTask = Task.Run(() => auth.BeginAuthorizeAsync());
                beginAuthTask.Wait();
                // getPinFunction runs on the calling thread and blocks until it returns the PIN
                // the user read from the page; a null or empty PIN skips completion.
                var pinNumber = getPinFunction.Invoke();
                if (!String.IsNullOrEmpty(pinNumber))
                {
                    // CompleteAuthorizeAsync exchanges the PIN for the user's token and secret,
                    // which land in auth.CredentialStore and are polled for below.
                    var completeAuthTask = Task.Run(() => auth.CompleteAuthorizeAsync(pinNumber));
                    completeAuthTask.Wait();

                    // This is how you access credentials after a successful auth.
                    var startTime = DateTime.Now;
                    string oauthToken;
                    // Busy-waits up to 15 seconds for the token secret to appear.
                    while ((oauthToken = auth.CredentialStore.OAuthTokenSecret) == null && DateTime.Now < startTime.AddSeconds(15))
                    { }

                    if (oauthToken == null)
                    {
                        // Blanks the token when no secret arrived, so callers can see
                        // authorization did not finish.
                        auth.CredentialStore.OAuthToken = "";
                    }
                }
            }
            catch (Exception ex)
            {
            }
            // Returned even after a failure or empty PIN, holding only the consumer keys.
            return auth.CredentialStore;
        }

        /// <summary>
        /// The customer post and the shared-account post run one after the other, each in its own
        /// try, so a failure in one leaves the other unaffected and the method still completes
        /// normally.
        /// </summary>
        public async Task SendTweet(string token, string secret, string message, string companyName, 
            string companyTwitterName)
        {
            // Forces TLS 1.2 for every connection in the process, not just this request.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
            // No GoToTwitterAuthorization is set because no PIN flow runs here; the caller's
            // stored token pair is used directly.
            var auth = new PinAuthorizer
            {
                CredentialStore = new InMemoryCredentialStore
                {
                    ConsumerKey = ConsumerKey,
                    ConsumerSecret = ConsumerSecret,
                    OAuthTokenSecret = secret,
                    OAuthToken = token
                },
                SupportsCompression = true,
            };

            // Send tweet to customer Twitter account
            try
            {
                // Errors posting to the customer account are swallowed so the shared-account post
                // still runs.
                using (var twitterCtx = new TwitterContext(auth))
                {
                    await twitterCtx.TweetAsync(message);
                }
            }
            catch (Exception ex)
            {
            }

            // Send tweet to the shared Twitter account
            var dpAuth = new PinAuthorizer
            {
                CredentialStore = new InMemoryCredentialStore
                {
                    ConsumerKey = ConsumerKey,
                    ConsumerSecret = ConsumerSecret,
                    OAuthToken = DpToken,
                    OAuthTokenSecret = DpSecret
                },
                SupportsCompression = true,
            };

            try
            {
                using (var dpTwitterCtx = new TwitterContext(dpAuth))
                {
                    // The shared-account post is prefixed, e.g. "Pub (@pub): message".
                    await dpTwitterCtx.TweetAsync(companyName + " (" + companyTwitterName + "): " + message);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// The search runs on a thread-pool task started by StartNew, which blocks on the query and
        /// returns its list as the task result.
        /// </summary>
        public Task<List<Status>> SearchTwitter(string token, string secret, string query)
        {
            return Task<List<Status>>.Factory.StartNew(() =>
            {
                // The same process-wide TLS 1.2 setting as in SendTweet, applied on the worker
                // thread before the request is made.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                try
                {
                    var auth = new PinAuthorizer
                    {
                        CredentialStore = new InMemoryCredentialStore
                        {
                            ConsumerKey = ConsumerKey,
                            ConsumerSecret = ConsumerSecret,
                            OAuthToken = token,
                            OAuthTokenSecret = secret
                        },
                        SupportsCompression = true
                    };
                    // The LINQ query is only sent to Twitter when FirstOrDefault runs, so it has
                    // to run inside this using block while the context is still open.
                    using (var twitterCtx = new TwitterContext(auth))
                    {
                        // Only the first search result page is read; no match gives an empty list.
                        var srch =
                            (from search in twitterCtx.Search
                                where search.Type == SearchType.Search &&
                                      search.Query == query
                                select search)
                                .FirstOrDefault();
                        return srch != null ? srch.Statuses : new List<Status>();
                    }
                }
                catch (Exception ex)
                {
                    // Logging here and returning an empty list means a failed search looks the
                    // same to the caller as a search with no matches.
                    Log.Error("Twitter had an error getting tweets", ex);
                    return new List<Status>();
                }
            });
        }
    }
}
