/*
 * Records one wine production item as a distributor lists it in a catalog. It holds distributor,
 * importer and catalog links, optional whole-number bottle and case prices and PO prices, notes,
 * an availability flag, case and bottle counts as doubles, a location and a do-not-sell-until
 * date. Audit fields record creation, and nullable dates record the last edit and removal.
 */
using System;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;

namespace ZalroDex.Common.Models.WineModels
{
    [BsonIgnoreExtraElements]
    public class WineCatalogItem
    {
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }

        /// <summary>
        /// By default the driver embeds the production item, with its Wine, as a subdocument rather
        /// than storing only an Id.
        /// </summary>
        public WineProductionItem WineProductionItem { get; set; }
        public string DistributorId { get; set; }
        public string Distributor { get; set; }
        public string CatalogId { get; set; }
        public string ImporterId { get; set; }
        public string Importer { get; set; }
        public int? BottlePrice { get; set; }
        public int? CasePrice { get; set; }
        public int? BottlePOPrice { get; set; }
        public int? CasePOPrice { get; set; }
        public string DistributorNotes { get; set; }
        public bool Available { get; set; }
        public DateTime DateCreated { get; set; }
        public string CreatedBy { get; set; }
        public string CreatedById { get; set; }
        public DateTime? LastEdited { get; set; }
        public string EditedBy { get; set; }
        public string EditedById { get; set; }
        public DateTime? DateRemoved { get; set; }
        public string RemovedBy { get; set; }
        public string RemovedById { get; set; }
        public double NbrCases { get; set; }
        public double NbrBottles { get; set; }
        public string Location { get; set; }
        public DateTime DoNotSellUntil { get; set; }
    }
}
