/*
 * Holds one stored activity-history record: what was done (Action, NewItem and its product Guid),
 * where (company and location ids with their names), when, by whom and through which program.
 * BsonIgnoreExtraElements lets documents with fields not declared here still load.
 */
using System;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;

namespace ZalroDex.Common.Models
{
    /// <summary>
    /// One line of the activity history, e.g. a keg taken off the queue.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class ActivityEntry
    {
        /// <summary>
        /// StringObjectIdGenerator gives an empty Id a new MongoDB ObjectId, stored and exposed as
        /// its string form.
        /// </summary>
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public string CompanyId { get; set; }
        public string CompanyName { get; set; }
        public string LocationId { get; set; }
        public string LocationName { get; set; }
        public DateTime ActivityDateTime { get; set; }
        public string Action { get; set; }
        public string NewItem { get; set; }
        public Guid NewItemProductId { get; set; }
        public string PerformedBy { get; set; }
        public string PerformedById { get; set; }
        public string ProgramUsed { get; set; }
    }
}
