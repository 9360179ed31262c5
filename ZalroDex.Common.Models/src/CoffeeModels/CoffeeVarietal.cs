/*
 * Describes a coffee varietal with names, a description and audit fields recording who added or
 * updated it and when. Equality and hashing compare Id only, and stored fields with no matching
 * property are skipped on read.
 */
using System;
using ZalroDex.Common.Serialization;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using Newtonsoft.Json;

namespace ZalroDex.Common.Models.CoffeeModels
{
    [BsonIgnoreExtraElements]
    public class CoffeeVarietal
    {
        /// <summary>
        /// An empty Id on insert is replaced by a newly generated ObjectId string.
        /// </summary>
        [BsonId (IdGenerator = typeof (StringObjectIdGenerator))]
        public string Id { get; set; }

        public string Name { get; set; }

        public string Pronunciation { get; set; }

        public string LatinName { get; set; }

        public string Description { get; set; }

        [PrivateApiData]
        public bool LockedForEditing { get; set; }

        /// <summary>
        /// Backing field with no extra logic; an unset value stays DateTime.MinValue.
        /// </summary>
        private DateTime mDateAdded;

        [PrivateApiData]
        public DateTime DateAdded
        {
            get { return mDateAdded; }
            set { mDateAdded = value; }
        }

        [PrivateApiData]
        public string AddedById { get; set; }

        [PrivateApiData]
        public string AddedBy { get; set; }

        /// <summary>
        /// Holds DateUpdated; it stays DateTime.MinValue until assigned.
        /// </summary>
        private DateTime mDateUpdated;

        [PrivateApiData]
        public DateTime DateUpdated
        {
            get { return mDateUpdated; }
            set { mDateUpdated = value; }
        }

        [PrivateApiData]
        public string UpdatedById { get; set; }

        [PrivateApiData]
        public string UpdatedBy { get; set; }

        /// <summary>
        /// Two varietals match only on a non-null, equal Id. For a non-varietal, object.Equals
        /// applies, which here is reference equality.
        /// </summary>
        public override bool Equals (object obj)
        {
            if (obj is CoffeeVarietal)
            {
                var varietal = (CoffeeVarietal)obj;
                return varietal.Id != null && varietal.Id.Equals(Id);
            }
            
            return base.Equals(obj        );
        }

        /// <summary>
        /// -1 stands in as the hash when Id is null, which keeps it consistent with Equals.
        /// </summary>
        public override int GetHashCode ()
        {
            return Id?.GetHashCode() ?? -1;
        }
    }
}
