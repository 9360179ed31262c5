/*
 * Stores one web-socket hub's own identifier, kept apart from the generated document Id, together
 * with its public and private IP addresses as plain strings.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;

namespace ZalroDex.Common.Models
{
    [BsonIgnoreExtraElements()]
    public class WebSocketHub
    {
        [BsonId(IdGenerator = typeof (StringObjectIdGenerator))]
        public string Id { get; set; }

        // Hub Id
        public string WebSocketHubId { get; set; }

        // Public IP Address
        public string PublicIPAddress { get; set; }

        // Private IP Address
        public string PrivateIPAddress { get; set; }
    }
}
