/*
 * Holds a grain's name and varietal, with a generated string ObjectId and unknown stored fields
 * skipped.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;

namespace ZalroDex.Common.Models.Ingredients
{
    [BsonIgnoreExtraElements]
    public class Grain
    {
        [BsonId (IdGenerator = typeof (StringObjectIdGenerator))]
        public string Id { get; set; }

        public string GrainName { get; set; }

        public string GrainVarietal { get; set; }
    }
}
