/*
 * Logs one scheduled instance of an Event. It holds go-active and go-inactive dates, activation,
 * deactivation and cancel flags, and the menu beverage ids it covers. It also keeps created and
 * modified audit fields and a flag for a pending POS update.
 */
using System;
using System.Collections.Generic;
using ZalroDex.Common.Serialization;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;

namespace ZalroDex.Common.Models
{
    [BsonIgnoreExtraElements]
    public class EventLog
    {
        public EventLog()
        {
            // Starts the beverage id list empty, so a new log can be added to without a null
            // check.
            AssociatedMenuItemBeverageIds = new List<string>();
        }


        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }

        public Event Event { get; set; }

        public DateTime GoActiveDate { get; set; }

        public DateTime GoInactiveDate { get; set; }

        [PrivateApiData]
        public DateTime CreatedDate { get; set; }

        [PrivateApiData]
        public string CreatedBy { get; set; }

        [PrivateApiData]
        public DateTime? ModifiedDate { get; set; }

        [PrivateApiData]
        public string ModifiedBy { get; set; }

        public string EventInstanceName { get; set; }

        public bool Activated { get; set; }

        public DateTime? ActivatedDate { get; set; }

        public bool DeActivated { get; set; }

        /// <summary>
        /// Unlike ActivatedDate this is not nullable, so an event that was never deactivated holds
        /// DateTime.MinValue here unless it is set.
        /// </summary>
        public DateTime DeactivatedDate { get; set; }

        public bool Canceled { get; set; }

        public bool BeverageListIsExclusionary { get; set; }

        public List<string> AssociatedMenuItemBeverageIds { get; set; }

        [PrivateApiData]
        public bool NeedToUpdatePOS { get; set; }
    }
}
