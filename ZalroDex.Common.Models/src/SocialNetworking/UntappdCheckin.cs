/*
 * Data holder for one Untappd check-in, exposed as an ISocialNetworkCheckin with the checked-in
 * beer as a string; the constructor fixes Network to "Untappd" behind a private setter.
 */
using System;

namespace ZalroDex.Common.Models.SocialNetworking
{
    public class UntappdCheckin : ISocialNetworkCheckin
    {
        public UntappdCheckin()
        {
            Network = "Untappd";
        }

        public string Network { get; private set; }
        public string CheckinId { get; set; }
        public string UserId { get; set; }
        public string DisplayName { get; set; }
        public string PhotoUrl { get; set; }
        public DateTime CheckInTime { get; set; }
        public string CurrentBeer { get; set; }
    }
}
