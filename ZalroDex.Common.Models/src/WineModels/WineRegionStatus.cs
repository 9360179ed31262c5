/*
 * Rates a region for one year with an integer score and extra key-value notes.
 */
using System.Collections.Generic;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.Options;

namespace ZalroDex.Common.Models.WineModels
{
    [BsonIgnoreExtraElements]
    public class WineRegionStatus
    {
        public int Year { get; set; }
        public int Rating { get; set; }

        /// <summary>
        /// Saved as a BSON subdocument with one field per key instead of an array of pairs.
        /// </summary>
        [BsonDictionaryOptions(DictionaryRepresentation.Document)]
        public Dictionary<string, string> AdditionalInformation { get; set; }
    }

}
