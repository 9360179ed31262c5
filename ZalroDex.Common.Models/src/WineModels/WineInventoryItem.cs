/*
 * Tracks one restaurant's stock of a wine production item: description, category and menu flag, a
 * warning level and the current count as doubles, distributor, pairing, stemware, decanting and
 * cellar location, whole-number wholesale and retail prices and the serving portions sold.
 * ReplacedWineId and ReplacedWineName point to another wine. Audit fields record creation, last
 * edit and deletion, and the last two dates are nullable.
 */
using System;
using System.Collections.Generic;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;

namespace ZalroDex.Common.Models.WineModels
{
    [BsonIgnoreExtraElements]
    public class WineInventoryItem
    {
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public string RestaurantId { get; set; }
        public WineProductionItem WineProductionItem { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public bool OnMenu { get; set; }
        public double InventoryWarningLevel { get; set; }
        public string Distributor { get; set; }
        public string DistributorId { get; set; }
        public string SuggestedMenuPairing { get; set; }
        public string SuggestedStemware { get; set; }
        public bool NeedsDecanting { get; set; }
        public string CellarLocation { get; set; }
        public int WholesalePrice { get; set; }
        public int RetailPrice { get; set; }
        public double InventoryCount { get; set; }
        /// <summary>
        /// No constructor sets ServingPortions, so it is null on a new instance until assigned.
        /// </summary>
        public List<ServingPortion> ServingPortions { get; set; }
        public string ReplacedWineId { get; set; }
        public string ReplacedWineName { get; set; }
        public DateTime LastUpdated { get; set; }
        public DateTime DateAdded { get; set; }
        public string CreatedBy { get; set; }
        public string CreatedById { get; set; }
        public DateTime? LastEdited { get; set; }
        public string EditedBy { get; set; }
        public string EditedById { get; set; }
        public DateTime? DateDeleted { get; set; }
        public string RemovedBy { get; set; }
        public string RemovedById { get; set; }
    }
}
