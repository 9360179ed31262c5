/*
 * Stores one scheduled activation window for an ad image as a MongoDB document. It embeds a full
 * AdImage as a sub-document alongside go-active and go-inactive dates, and flags for whether it
 * was activated, deactivated or canceled.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using System;

namespace ZalroDex.Common.Models
{
    [BsonIgnoreExtraElements]
    public class AdImageLog
    {
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public AdImage AdImage { get; set; }
        public DateTime GoActiveDate { get; set; }
        public DateTime GoInactiveDate { get; set; }
        public DateTime CreatedDate { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }
        public string ModifiedBy { get; set; }
        public bool Activated { get; set; }
        /// <summary>
        /// Each flag pairs with a nullable date, which stays null until that step is recorded.
        /// </summary>
        public DateTime? ActivatedDate { get; set; }
        public bool DeActivated { get; set; }
        public DateTime? DeactivatedDate { get; set; }
        public bool Canceled { get; set; }
    }
   
}
