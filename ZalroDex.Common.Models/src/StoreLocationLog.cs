/*
 * Records one opening of a store location: when it opened, when last call was announced and when
 * it closed, plus who performed each step. Unknown stored fields are ignored on load, and the Id
 * is generated on insert if empty. TimeClosed and LastCallAnnounced are nullable, so a session can
 * be stored before those steps. MobileAppOperationsEnabled is BsonIgnore, so it is never stored
 * and reads back false.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using System;
using ZalroDex.Common.Serialization;
using Newtonsoft.Json;

namespace ZalroDex.Common.Models
{
    [BsonIgnoreExtraElements()]
    public class StoreLocationLog
    {
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public string CompanyId { get; set; }
        public string LocationId { get; set; }

        public DateTime TimeOpened { get; set; }
        public DateTime? TimeClosed { get; set; }
        public DateTime? LastCallAnnounced { get; set; }
        public int LastCallInMinutes { get; set; }
        public bool PrivateEvent { get; set; }
        public bool AtOccupancy { get; set; }
        [PrivateApiData(HideOnMobile = false)]
        [BsonIgnore]
        public bool MobileAppOperationsEnabled { get; set; }

        // Auto fills on saving the record - no changes from client are possible
        [PrivateApiData()]
        public string LastCalledById { get; set; }
        [PrivateApiData()]
        public string LastCalledBy { get; set; }
        [PrivateApiData()]
        public int MinutesOpen { get; set; }
        [PrivateApiData()]
        public string OpenedById { get; set; }
        [PrivateApiData()]
        public string OpenedBy { get; set; }
        [PrivateApiData()]
        public string ClosedById { get; set; }
        [PrivateApiData()]
        public string ClosedBy { get; set; }

        
    }
}
