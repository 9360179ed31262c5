/*
 * Names a container and gives its size as a whole number.
 */
using MongoDB.Bson.Serialization.Attributes;

namespace ZalroDex.Common.Models.WineModels
{
    [BsonIgnoreExtraElements]
    public class ServingContainer
    {
        public string Name { get; set; }
        public int Size { get; set; }
    }
}
