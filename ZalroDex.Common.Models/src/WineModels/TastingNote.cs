/*
 * Records one tasting of a wine, linked by WineId and TasterId, with the taster's name, a
 * professional-review flag, the date, aroma and taste text and an integer rating.
 */
using System;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;

namespace ZalroDex.Common.Models.WineModels
{
    [BsonIgnoreExtraElements]
    public class TastingNote
    {
        /// <summary>
        /// Filled with a new string ObjectId on insert when empty.
        /// </summary>
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public string WineId { get; set; }
        public string TasterId { get; set; }
        public string TasterName { get; set; }
        public bool IsProfessionalReview { get; set; }
        public DateTime TastingDate { get; set; }
        public string Aroma { get; set; }
        public string Taste { get; set; }
        public int Rating { get; set; }
    }
}
