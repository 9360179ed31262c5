/*
 * Stores a named coffee region with a parent Id, type, description, website and an edit-lock flag,
 * and skips unknown stored fields on read.
 */
using System;
using ZalroDex.Common.Serialization;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using Newtonsoft.Json;

namespace ZalroDex.Common.Models.CoffeeModels
{
    [BsonIgnoreExtraElements]
    public class CoffeeRegion
    {
        /// <summary>
        /// Left empty, the Id is filled with a generated ObjectId string when inserted.
        /// </summary>
        [BsonId (IdGenerator = typeof (StringObjectIdGenerator))]
        public string Id { get; set; }
        public string ParentId { get; set; }

        public string Name { get; set; }
        public string Pronunciation { get; set; }
        
        public string Type { get; set; }
        public string Description { get; set; }
        public string Website { get; set; }
        
        [PrivateApiData]
        public bool LockedForEditing { get; set; }
    }
}
