using System;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;

namespace ZalroDex.Common.Models
{
    [BsonIgnoreExtraElements]
    public class Distributor
    {
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public string DistributorName { get; set; }
        public DateTime DateCreated { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        /// <summary>
        /// Not stored: the distance from the store that asked for the list.
        /// </summary>
        [BsonIgnore]
        public double DistanceFromLocation { get; set; }
        /// <summary>
        /// Not stored: whether the store that asked for the list already uses this distributor.
        /// </summary>
        [BsonIgnore]
        public bool InUse { get; set; }
        public bool LockedForEditing { get; set; }
    }
}
