/*
 * MongoDB document for a named award event, holding its AwardOrganization as an embedded
 * subdocument rather than an id reference, plus a creation date and an active flag.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using System;

namespace ZalroDex.Common.Models.Awards
{
    [BsonIgnoreExtraElements]
    public class AwardEvent
    {
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public AwardOrganization Organization { get; set; }
        public string EventName { get; set; }
        public DateTime DateCreated { get; set; }
        public bool Active { get; set; }
    }
}
