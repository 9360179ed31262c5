/*
 * MongoDB document recording one award given to one beverage: the whole Award is embedded, while
 * the beverage is kept only as an id plus its name.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using System;

namespace ZalroDex.Common.Models.Awards
{
    [BsonIgnoreExtraElements]
    public class AwardInstance
    {
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public Award Award { get; set; }
        public string BeverageId { get; set; }
        public string BeverageName { get; set; }
        public string RankingName { get; set; }
        public int RankOrder { get; set; }
        public DateTime DateAwarded { get; set; }
        public int Year { get; set; }

    }
}
