/*
 * MongoDB document for an award given at an AwardEvent, which is stored embedded, together with
 * its allowed ranking labels and image URLs.
 */
using MongoDB.Bson.Serialization.Attributes;
using System.Collections.Generic;
using MongoDB.Bson.Serialization.IdGenerators;
using System;

namespace ZalroDex.Common.Models.Awards
{
    [BsonIgnoreExtraElements]
    public class Award
    {
        /// <summary>
        /// Stored as _id; a null Id gets a new ObjectId string on insert.
        /// </summary>
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public string AwardName { get; set; }
        public AwardEvent AwardEvent { get; set; }
        public DateTime DateCreated { get; set; }
        public List<string> AvailableRankings { get; set; }
        public List<string> AwardImageUrls { get; set; }
        public bool Active { get; set; }
    }
}
