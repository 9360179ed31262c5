/*
 * Contract for Facebook access: it builds an authorization URI, reads an access token from a
 * redirect URI or sets one directly, and holds pages and posts in settable lists. GetWallPosts and
 * CreateEditEvent return void and work against a given page.
 */
using System;
using System.Collections.Generic;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.SocialNetworking;

namespace ZalroDex.Services.ServiceInterfaces
{
    public interface IFacebookService
    {
        string RedirectUrl { get; }
        bool IsAuthenticated { get; }
        string ReturnUrl { get; }
        Uri GetAuthorizationUri();
        void SetAccessToken(string accessToken);
        string GetAccessToken(Uri redirectUri);
        List<object> AvailablePages { get; set; }
        List<FacebookPost> AvailablePosts { get; set; }
        void GetWallPosts(FacebookPage facebookPage);
        void CreateEditEvent(Event theEvent, FacebookPage facebookPage);
    }
}
