/*
 * Holds one hourly bucket of POS API call counts per location as a MongoDB document, with the date
 * and the hour stored separately and CallDateTime joining them again.
 */
using MongoDB.Bson.Serialization.Attributes;
using System;
using ZalroDex.Common;
using MongoDB.Bson.Serialization.IdGenerators;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;


namespace ZalroDex.Common.Models
{
    [BsonIgnoreExtraElements]
    public class PosApiCallStat
    {
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public string CompanyId { get; set; }
        public string CompanyName { get; set; }
        public string LocationId { get; set; }
        public string LocationName { get; set; }
        public string PosName { get; set; }
        public DateTime CallDate { get; set; }
        public int CallHour { get; set; }
        public int CallCount { get; set; }
        public int UnsuccessfulCallCount { get; set; }

        /// <summary>
        /// Computed on read and not stored; a CallDate at midnight with CallHour 14 gives 14:00 on
        /// that date, and a CallHour of 24 rolls into the next day.
        /// </summary>
        [BsonIgnore]
        public DateTime CallDateTime
        {
            get
            {
                return CallDate.AddHours(CallHour);
            }
        }
    }
}
