/*
 * Stores one region in a hierarchy, with ParentId linking it to its parent, a free-text Type,
 * name, pronunciation, description, website and an edit lock that carries PrivateApiData.
 */
using ZalroDex.Common.Serialization;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;

namespace ZalroDex.Common.Models.WineModels
{
    [BsonIgnoreExtraElements]
    public class WineRegion
    {
        [BsonId(IdGenerator = typeof (StringObjectIdGenerator))]
        public string Id { get; set; }
        public string ParentId { get; set; }
        public string Name { get; set; }
        public string Pronunciation { get; set; }
        public string Type { get; set; }
        public string Description { get; set; }
        public string Website { get; set; }

        [PrivateApiData]
        public bool LockedForEditing { get; set; }
    }
}
