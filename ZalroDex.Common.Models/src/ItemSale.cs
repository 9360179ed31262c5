using System;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;

namespace ZalroDex.Common.Models
{
    /// <summary>
    /// One sale of one pour or item; Size is in ounces.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class ItemSale
    {
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public DateTime DateSold { get; set; }
        public double Size { get; set; }
        public string DisplaySize { get; set; }
        public double Price { get; set; }
        public bool Voided { get; set; }
    }
}
