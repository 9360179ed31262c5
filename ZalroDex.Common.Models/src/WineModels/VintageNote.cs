/*
 * Holds a note on one vintage year for a wine producer, linked by WineProducerId, with its own
 * generated string Id.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;

namespace ZalroDex.Common.Models.WineModels
{
    [BsonIgnoreExtraElements]
    public class VintageNote
    {
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public string WineProducerId { get; set; }
        public int Vintage { get; set; }
        public string Note { get; set; }
    }
}
