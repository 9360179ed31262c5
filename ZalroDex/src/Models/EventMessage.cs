using System;

namespace ZalroDex.Models
{
    /// <summary>
    /// What an event tile shows of one event: its name, picture and start.
    /// </summary>
    public class EventMessage
    {
        public string EventName { get; set; }
        public string EventImageUrl { get; set; }
        public DateTime StartDateTime { get; set; }

        /// <summary>
        /// Set for all-day events and events going on now, whose start time is not shown.
        /// </summary>
        public bool HideStartTime { get; set; }
    }
}
