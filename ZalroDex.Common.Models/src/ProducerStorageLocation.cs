using MongoDB.Bson.Serialization.Attributes;

namespace ZalroDex.Common.Models
{
    /// <summary>
    /// A storage location that belongs to a producer.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class ProducerStorageLocation : BaseStorageLocation
    {
    }
}
