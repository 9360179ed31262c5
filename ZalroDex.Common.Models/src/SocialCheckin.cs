using System;

namespace ZalroDex.Common.Models
{
    /// <summary>
    /// A check-in or post shown on the menu; SocialNetwork is "Twitter", "Instagram",
    /// "Foursquare" or "Untappd".
    /// </summary>
    public class SocialCheckin
    {
        public string SocialNetwork { get; set; }
        public string UserName { get; set; }
        public DateTime CheckInTime { get; set; }
    }

    /// <summary>
    /// The song the store is playing.
    /// </summary>
    public class SpotifyNowPlaying
    {
        public string SongName { get; set; }
    }
}
