/*
 * Holds a company record as a MongoDB document; HasIssue and IssueSeverity are left out of storage
 * and exist only on the in-memory object.
 */
using System;
using ZalroDex.Common.Serialization;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;

namespace ZalroDex.Common.Models
{
    [BsonIgnoreExtraElements]
    public class Company
    {
        /// <summary>
        /// When Id is null or empty on insert, the driver fills it with a new ObjectId written as a
        /// string.
        /// </summary>
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }

        public string CompanyName { get; set; }

        public bool HasMultipleLocations { get; set; } 

        public bool HasMultipleFranchises { get; set; }  

		public bool Deactivated { get; set; }

        public DateTime DateCreated { get; set; }

        [PrivateApiData]
		public DateTime? DateDeactivated { get; set; }

		[BsonIgnore]
        public IssueLevel HasIssue { get; set; }

		[PrivateApiData]
		[BsonIgnore]
		public int IssueSeverity { get; set; }
	}
}
