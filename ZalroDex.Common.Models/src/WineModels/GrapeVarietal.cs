/*
 * Stores one grape variety document with its name, pronunciation, Latin name and description. An
 * edit lock and the audit fields for who added and last updated it carry PrivateApiData. Equality
 * and hashing use only Id.
 */
using ZalroDex.Common.Serialization;
using System;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;

namespace ZalroDex.Common.Models.WineModels
{
    [BsonIgnoreExtraElements]
    public class GrapeVarietal
    {
        /// <summary>
        /// When Id is null or empty at insert, the MongoDB driver fills it with a new ObjectId
        /// written as a string.
        /// </summary>
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public string Name { get; set; }
        public string Pronunciation { get; set; }
        public string LatinName { get; set; }
        public string Description { get; set; }

        [PrivateApiData]
        public bool LockedForEditing { get; set; }
        [PrivateApiData]
        public DateTime DateAdded { get; set; }
        [PrivateApiData]
        public string AddedById { get; set; }
        [PrivateApiData]
        public string AddedBy { get; set; }
        [PrivateApiData]
        public DateTime DateUpdated { get; set; }
        [PrivateApiData]
        public string UpdatedById { get; set; }
        [PrivateApiData]
        public string UpdatedBy { get; set; }

        public override bool Equals(object obj)
        {
            if (obj is GrapeVarietal)
            {
                var item = (GrapeVarietal)obj;
                // Ids are compared as strings; a null Id on the other item gives false.
                return item.Id != null && item.Id.Equals(Id);
            }
            else
                return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // A null Id maps to -1, so unsaved instances can still go into hash sets, though they
            // all share one hash value.
            if (Id == null)
                return -1;
            else
                return Id.GetHashCode();
        }
    }
}
