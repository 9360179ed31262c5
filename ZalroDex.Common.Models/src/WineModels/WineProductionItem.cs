/*
 * Describes one bottling of a wine: the embedded Wine, size, container and closure, bottling and
 * release dates, an optional count per case, a UPC and an availability flag. It has its own
 * generated string Id, separate from the wine's Id.
 */
using System;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;

namespace ZalroDex.Common.Models.WineModels
{
    [BsonIgnoreExtraElements]
    public class WineProductionItem
    {
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }

        public Wine Wine { get; set; }
        public int Size { get; set; }
        public string Container { get; set; }
        public string Closure { get; set; }
        public DateTime BottleDate { get; set; }
        public DateTime ReleaseDate { get; set; }
        public int? NumberInCase { get; set; }
        public string UPC { get; set; }
        public bool Available { get; set; }
    }
}
