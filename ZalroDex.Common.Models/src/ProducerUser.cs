/*
 * A producer's user account, linking the user to a producer and to per-location permission roles.
 */
using MongoDB.Bson.Serialization.Attributes;
using System.Collections.Generic;

namespace ZalroDex.Common.Models
{
    [BsonIgnoreExtraElements(true)]
    public class ProducerUser : UserBase
    {
        public string ProducerId { get; set; }
        public List<ProducerUserRole> UserRoles { get; set; }
    }
}
