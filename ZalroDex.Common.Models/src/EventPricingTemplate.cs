/*
 * Stores a company's reusable event pricing template. It has a name, a formula string, a list of
 * item prices, the locations it applies to and a global flag, plus who last changed it and when.
 * Nothing here parses the formula or applies the prices.
 */
using System;
using System.Collections.Generic;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;

namespace ZalroDex.Common.Models
{
    /// <summary>
    /// A reusable pricing formula and price list for events; Locations maps location ids to names.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class EventPricingTemplate
    {
        /// <summary>
        /// Starts both collections empty, so code filling a new template can add to them without a
        /// null check.
        /// </summary>
        public EventPricingTemplate()
        {
            Locations = new Dictionary<string, string>();
            Prices = new List<ItemPrice>();
        }

        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public string CompanyId { get; set; }
        /// <summary>
        /// Keys are location ids and values are their names, so each location can appear at most
        /// once.
        /// </summary>
        public Dictionary<string, string> Locations { get; set; }
        public bool IsGlobal { get; set; }
        public string EventPricingTemplateName { get; set; }
        public string EventPricingFormula { get; set; }
        public List<ItemPrice> Prices { get; set; }
        public DateTime LastUpdated { get; set; }
        public string UpdatedByName { get; set; }
    }
}
