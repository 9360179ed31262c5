/*
 * Holds a Twitter account's handle together with its access credentials, account culture, and
 * tweet format strings for keg changes, bottles and event announcements. It also carries flags for
 * taps and bottles. Every member except TwitterHandle carries PrivateApiData.
 */
using ZalroDex.Common.Serialization;

namespace ZalroDex.Common.Models.SocialNetworking
{
    public class TwitterAccount
    {
        public string TwitterHandle { get; set; }

        [PrivateApiData] // don't return security information in API responses
        public string TwitterAccessToken { get; set; }

        [PrivateApiData] // don't return security information in API responses
        public string TwitterAccessSecret { get; set; }

        [PrivateApiData]
        public string TwitterAccountCulture { get; set; }

        [PrivateApiData]
        public string KegReplaceTweetFormat { get; set; }

        [PrivateApiData]
        public string KegPutOnTweetFormat { get; set; }

        [PrivateApiData]
        public string BottlePutOnTweetFormat { get; set; }

        [PrivateApiData]
        public string EventAnnouncementTweetFormat { get; set; }

        [PrivateApiData]
        public bool ForTaps { get; set; }

        [PrivateApiData]
        public bool ForBottles { get; set; }
    }
}
