/*
 * Logs one use of an operations screen: which screen, who performed it, when, and for which
 * company and location.
 */
using System;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.IdGenerators;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace ZalroDex.Common.Models {
    [BsonIgnoreExtraElements]
    public class OperationsScreenLogEntry {
        /// <summary>
        /// Filled with a string ObjectId on insert when left empty.
        /// </summary>
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public string CompanyId { get; set; }
        public string LocationId { get; set; }
        public DateTime LogDateTime { get; set; }
        public string PerformedBy { get; set; }
        public string ScreenName { get; set; }
    }
}
