/*
 * Wraps a Facebook client for one user session. It builds the login URL, takes the access token
 * either directly or from the OAuth redirect, and then loads the user's pages into AvailablePages.
 * Later calls act on a chosen FacebookPage: they swap the shared client's token to that page's
 * token, then read its feed into AvailablePosts or post an event. A page call leaves the page
 * token on the client for whatever runs next. IsAuthenticated turns true once a token is set, and
 * false when parsing or page loading fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZalroDex.Common.Models.SocialNetworking;
using Facebook;
using WPF.MVVMFramework.ViewModelLocator;
using ZalroDex.Services.ServiceInterfaces;
using ZalroDex.Common.Models;

namespace ZalroDex.Services.Services
{
    //Registered as a service with the ViewModelLocator
    [ExportService(ServiceType.MultiInstance, typeof(IFacebookService))]
    public class FacebookService : IFacebookService
    {
        #region Fields

        //Values taken from the ZalroDex App on Facebook
        private const string AppID = "YOUR_FACEBOOK_APP_ID";
        private const string AppSecret = "YOUR_FACEBOOK_APP_SECRET";

        private const string RedirectUrlString = "http://www.brewery-dashboard.example";
        private const string ReturnUrlString = "http://brewery-dashboard.example";

        //Authentication Status
        private bool _isAuthenticated;

        #endregion

        #region Properties

        public FacebookService()
        {
            //Create the client
            _facebookClient = new FacebookClient
            {
                AppId = AppID,
                AppSecret = AppSecret
            };
        }

        public string RedirectUrl
        {
            get { return RedirectUrlString; }
        }
        public  bool IsAuthenticated
        {
            get { return _isAuthenticated; }
        }
        public string ReturnUrl
        {
            get { return ReturnUrlString; }
        }
        private readonly FacebookClient _facebookClient;

        #endregion

        public Uri GetAuthorizationUri()
        {
            // Asking for response_type token makes Facebook return the access token directly in
            // the redirect URL, which GetAccessToken then parses.
            return _facebookClient.GetLoginUrl(new Dictionary<string, object> 
            { 
                { "redirect_uri", RedirectUrlString }, 
                { "response_type", "token" }, 
                { "scope", "manage_pages" }, 
                { "display_type", "popup" }, 
            });
        }

        public void SetAccessToken(string accessToken)
        {
            _facebookClient.AccessToken = accessToken;
            // The flag is raised before SetPages, which may lower it again if the token is
            // rejected.
            _isAuthenticated = true;
            
            // Set Pages
            SetPages();
        }

        public string GetAccessToken(Uri redirectUri)
        {
            FacebookOAuthResult result;
            // Any URL that is not a recognisable OAuth callback falls through to the
            // unauthenticated null return.
            if (_facebookClient.TryParseOAuthCallbackUrl(redirectUri, out result))
            {
                if (result.IsSuccess)
                {
                    var accessToken = result.AccessToken;
                    _facebookClient.AccessToken = accessToken;
                    _isAuthenticated = true;
                    
                    // Set Pages
                    SetPages();

                    return accessToken;
                }

                // The URL was a callback but reported an error, such as a denied login.
                _isAuthenticated = false;
                return null;
            }

            _isAuthenticated = false;
            return null;
        }

        public List<object> AvailablePages { get; set; }
        public List<FacebookPost> AvailablePosts { get; set; }
       

        public void GetWallPosts(FacebookPage facebookPage)
        {
            try
            {
                // The shared client now carries the page token, not the user token.
                _facebookClient.AccessToken = facebookPage.PageAccessToken;

                _facebookClient.GetTaskAsync(facebookPage.PageId + "/feed").ContinueWith(x =>
                {
                    // The continuation only runs if the feed request succeeded. Otherwise Wait
                    // throws an AggregateException, which is swallowed below, and AvailablePosts
                    // keeps its previous value.
                    dynamic x1 = x.Result;
                    var PostInfo = new List<FacebookPost>();
                    foreach (var post in x1.data)
                    {
                        DateTime date = DateTime.Parse(post.created_time);
                        // Keeps only visitor posts from the last seven days. For example, if it is
                        // now the 10th, a post from the 5th is kept and one from the 2nd is
                        // dropped.
                        if (post.from.id != facebookPage.PageId && date > DateTime.Now.AddDays(-7))
                        {
                            FacebookPost postInfo = new FacebookPost()
                            {
                                PostId = post.id,
                                UserId = post.from.id,
                                UserName = post.from.name,
                                Message = post.message,
                                CreatedTime = date
                            };

                            // Makes one blocking picture request per kept post to get the poster's
                            // avatar URL.
                            dynamic getUserAvatar = _facebookClient.Get(postInfo.UserId + "/picture?redirect=false");
                            postInfo.UserAvatarUrl = getUserAvatar.data.url;

                            PostInfo.Add(postInfo);
                        }
                    }
                    AvailablePosts = PostInfo;
                }, TaskContinuationOptions.OnlyOnRanToCompletion).Wait();
            }
            catch (FacebookOAuthException)
            {

            }
            catch (AggregateException)
            {

            }
        }

        public void CreateEditEvent(Event theEvent, FacebookPage facebookPage)
        {
            // Like GetWallPosts, this replaces the client token with the page token.
            _facebookClient.AccessToken = facebookPage.PageAccessToken;

            _facebookClient.Post(facebookPage.PageId + "/events", new Dictionary<string, object>
            {
                { "name", theEvent.EventName }, 
                { "start_time", "token" }, 
                { "end_time", "manage_pages,publish_stream,create_event" }, 
                { "description", theEvent.EventDescription }, 
                { "location", "popup" }, 
                { "location_id", "popup" }, 
            });


        }

        private void SetPages()
        {
            try
            {
                dynamic response = _facebookClient.Get("me");
                AvailablePages = new List<object>();
                // Enumerates element 0 of the accounts response and copies each item into a fresh
                // AvailablePages list.
                foreach (var item in _facebookClient.Get(response.id + "/accounts")[0])
                {
                    AvailablePages.Add(item);
                }
            }
            catch (FacebookOAuthException ex)
            {
                // A rejected token leaves the session unauthenticated, and AvailablePages stays as
                // the empty list created above.
                _isAuthenticated = false;
            }
        }
    }
}
