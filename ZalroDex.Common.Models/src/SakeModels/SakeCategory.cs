/*
 * Represents a sake category as a standalone MongoDB document with a string Id, a display name and
 * audit fields. The audit fields carry the PrivateApiData attribute from the project's
 * serialization code. Equality and hash use Id only.
 */
using System;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;

namespace ZalroDex.Common.Models.SakeModels
{
    [BsonIgnoreExtraElements]
    public class SakeCategory
    {
        /// <summary>
        /// StringObjectIdGenerator makes the driver assign a new ObjectId, stored in its string
        /// form, when the Id is empty on insert.
        /// </summary>
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public string CategoryName { get; set; }

        #region private api data

        [Serialization.PrivateApiData]
        public DateTime DateAdded { get; set; }
        [Serialization.PrivateApiData]
        public string AddedById { get; set; }
        [Serialization.PrivateApiData]
        public string AddedBy { get; set; }
        [Serialization.PrivateApiData]
        public DateTime DateUpdated { get; set; }
        [Serialization.PrivateApiData]
        public string UpdatedById { get; set; }
        [Serialization.PrivateApiData]
        public string UpdatedBy { get; set; }
        [Serialization.PrivateApiData]
        public bool LockedForEditing { get; set; }

        #endregion

        /// <summary>
        /// This class has no base type, so an argument that is not a SakeCategory falls to
        /// object.Equals, which is reference equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is SakeCategory ingredient ? ingredient.Id != null && ingredient.Id.Equals(Id) : base.Equals(obj);
        }

        /// <summary>
        /// A null Id hashes to -1.
        /// </summary>
        public override int GetHashCode()
        {
            return Id == null ? -1 : Id.GetHashCode();
        }
    }
}
