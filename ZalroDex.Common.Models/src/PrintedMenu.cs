/*
 * Describes a printed menu layout for a company location as a MongoDB document. It carries the
 * design template, filter and sort settings, optional event pricing and the beverage types the
 * menu supports, plus audit fields for who added and last updated it.
 */
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;
using ZalroDex.Common.Serialization;
using ZalroDex.Common;
using MongoDB.Bson.Serialization.IdGenerators;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;


namespace ZalroDex.Common.Models
{
    [BsonIgnoreExtraElements]
    public class PrintedMenu
    {
        /// <summary>
        /// When Id is null or empty on insert, the driver's StringObjectIdGenerator fills it with a
        /// new ObjectId in string form.
        /// </summary>
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public string CompanyId { get; set; }
        public string CompanyName { get; set; }
        public string LocationId { get; set; }
        public string LocationName { get; set; }
        public string PrintedMenuName { get; set; }
        public string SampleImageUrl { get; set; }
        public string MenuDesignTemplate { get; set; }
        public bool IsTemplate { get; set; }
        public string SortOrder { get; set; }
        public string ContainerType { get; set; }
        public string DisplayGroupFilter { get; set; }
        public bool UseEventPricing { get; set; }
        public string EventName { get; set; }
        public string EventId { get; set; }
        public List<SupportedBeverageType> SupportedBeverageTypes { get; set; }
        /// <summary>
        /// All six audit fields from here to the end carry the PrivateApiData attribute, unlike the
        /// menu settings above.
        /// </summary>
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
    }
}
