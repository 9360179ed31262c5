/*
 * Holds a yeast name under a generated string ObjectId, skipping unknown stored fields on read.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;

namespace ZalroDex.Common.Models.Ingredients
{
    [BsonIgnoreExtraElements]
    public class Yeast
    {
        [BsonId (IdGenerator = typeof (StringObjectIdGenerator))]
        public string Id { get; set; }

        public string YeastName { get; set; }
    }
}
