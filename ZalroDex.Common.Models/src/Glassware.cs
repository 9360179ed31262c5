/*
 * Stores a named glassware type as a MongoDB document whose string Id is generated as an ObjectId
 * on insert.
 */
using MongoDB.Bson.Serialization.IdGenerators;
using MongoDB.Bson.Serialization.Attributes;

namespace ZalroDex.Common.Models
{
    [BsonIgnoreExtraElements]
    public class Glassware
    {
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }

        public string Name { get; set; }
    }
}
