/*
 * Describes one social network check-in: who, their display name and photo, and when; Network is
 * read-only.
 */
using System;

namespace ZalroDex.Common.Models.SocialNetworking
{
    public interface ISocialNetworkCheckin
    {
        string Network { get; }
        string CheckinId { get; set; }
        string UserId { get; set; }
        string DisplayName { get; set; }
        string PhotoUrl { get; set; }
        DateTime CheckInTime { get; set; }
    }
}
