/*
 * MongoDB document for an award-granting organization, embedded whole inside each AwardEvent;
 * stored fields without a matching property are skipped on read.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using System;

namespace ZalroDex.Common.Models.Awards
{
    [BsonIgnoreExtraElements]
    public class AwardOrganization
    {
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public string OrganizationName { get; set; }
        public DateTime DateCreated { get; set; }
        public bool Active { get; set; }
    }
}
