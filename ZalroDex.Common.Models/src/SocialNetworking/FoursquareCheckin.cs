/*
 * Data holder for one Foursquare check-in, exposed as an ISocialNetworkCheckin with an extra venue
 * id and mayor flag.
 */
using System;

namespace ZalroDex.Common.Models.SocialNetworking
{
    public class FoursquareCheckin : ISocialNetworkCheckin
    {
        public FoursquareCheckin()
        {
            // Network has a private setter, so this value cannot be changed from outside the
            // class.
            Network = "Foursquare";
        }

        public string FoursquareLocationId { get; set; }
        public string Network { get; private set; }
        public string CheckinId { get; set; }
        public string UserId { get; set; }
        public string DisplayName { get; set; }
        public string PhotoUrl { get; set; }
        public DateTime CheckInTime { get; set; }
        public bool IsMayor { get; set; }
    }
}
