/*
 * A reduced region record with only Id, ParentId and Name, the same hierarchy fields that
 * WineRegion stores.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;

namespace ZalroDex.Common.Models.WineModels
{
    [BsonIgnoreExtraElements]
    public class WineRegionSummary
    {
        [BsonId(IdGenerator = typeof (StringObjectIdGenerator))]
        public string Id { get; set; }
        public string ParentId { get; set; }
        public string Name { get; set; }
    }
}
