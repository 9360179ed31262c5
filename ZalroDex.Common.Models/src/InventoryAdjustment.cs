/*
 * Records one change to a beverage's stock as a MongoDB document: who made it, when, the amount
 * and the reason, keyed by company and location.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using System;

namespace ZalroDex.Common.Models
{
    /// <summary>
    /// BsonIgnoreExtraElements lets stored documents that carry fields this class lacks still
    /// deserialize instead of throwing.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class InventoryAdjustment
    {
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public string CompanyId { get; set; }
        public string CompanyName { get; set; }
        public string LocationId { get; set; }
        public string LocationName { get; set; }
        public DateTime AdjustmentDateTime { get; set; }
        public string AdjustedBy { get; set; }
        public string AdjustedById { get; set; }
        public string BeverageId { get; set; }
        public string BeverageName { get; set; }
        /// <summary>
        /// A Guid, unlike the string ids beside it, so an unset value is Guid.Empty rather than
        /// null.
        /// </summary>
        public Guid MenuProductId { get; set; }
        public string MenuItemId { get; set; }
        public double AdjustmentAmount { get; set; }
        public string AdjustmentReason { get; set; }
    }
}
