/*
 * Holds the settings for one Facebook page: its access token and expiry date, id, name, culture
 * and template, flags for wall posts, keg and bottle lists and event posting, and a list of tap
 * group names to hide. Every property carries PrivateApiData, and fields in a stored document that
 * the class lacks are skipped on read.
 */
using ZalroDex.Common.Serialization;
using System;
using System.Collections.Generic;
using MongoDB.Bson.Serialization.Attributes;

namespace ZalroDex.Common.Models.SocialNetworking
{
    [BsonIgnoreExtraElements]
    public class FacebookPage
    {
        public FacebookPage()
        {
            // Starts as an empty list rather than null, so a new instance can take Add calls
            // straight away.
            HiddenTapGroups = new List<string>();
        }

        [PrivateApiData]
        public string PageAccessToken { get; set; }

        [PrivateApiData]
        public DateTime PageAccessTokenExpirationDate { get; set; }

        [PrivateApiData]
        public string PageId { get; set; }

        [PrivateApiData]
        public string PageName { get; set; }

        [PrivateApiData]
        public string PageCulture { get; set; }

        [PrivateApiData]
        public string FacebookPageTemplate { get; set; }

        [PrivateApiData]
        public bool DisplayWallPosts { get; set; }

        [PrivateApiData]
        public bool IntegrateKegList { get; set; }

        [PrivateApiData]
        public bool IntegrateBottleList { get; set; }

        [PrivateApiData]
        public bool PostEvents { get; set; }

        [PrivateApiData]
        public List<string> HiddenTapGroups { get; set; }
    }
}
