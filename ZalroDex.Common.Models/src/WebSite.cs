/*
 * Stores one web site page or page template of a company location, with its name and who added and
 * last updated it, and when.
 */
using System;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;

namespace ZalroDex.Common.Models
{
    /// <summary>
    /// A page of the store's web site, or a page template.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class WebSite
    {
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public string CompanyId { get; set; }
        public string LocationId { get; set; }
        public string SiteName { get; set; }
        /// <summary>
        /// One class stores both template and non-template pages; this flag is the only field here
        /// that tells them apart.
        /// </summary>
        public bool IsTemplate { get; set; }
        public DateTime DateAdded { get; set; }
        public string AddedBy { get; set; }
        public DateTime DateUpdated { get; set; }
        public string UpdatedBy { get; set; }
    }
}
