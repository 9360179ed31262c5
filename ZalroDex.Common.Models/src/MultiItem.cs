/*
 * Stores a multi-item as a MongoDB document: a name, a point-of-sale id, a price and three flags,
 * with lists of tap-or-menu ids and POS modifier ids, plus the shared audit fields.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using ZalroDex.Common.Serialization;
using System;
using System.Collections.Generic;

namespace ZalroDex.Common.Models
{
    [BsonIgnoreExtraElements]
    public class MultiItem
    {
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public string CompanyId { get; set; }
        public string CompanyName { get; set; }
        public string LocationId { get; set; }
        public String LocationName { get; set; }
        public string MultiItemName { get; set; }
        public string PosId { get; set; }
        public double Price { get; set; }
        public bool TapBased { get; set; }
        public bool FixedItems { get; set; }
        public bool PriceBasedOnIndividualItems { get; set; }
        /// <summary>
        /// A string reference held alongside Price; nothing in this class relates the two.
        /// </summary>
        public string ItemPriceId { get; set; }
        /// <summary>
        /// Unlike MaintenanceRecord, no constructor sets these lists, so they are null on a new
        /// object until assigned.
        /// </summary>
        public List<string> TapOrMenuIds { get; set; }
        public List<string> PosModifierIds { get; set; }      
        #region Standarad fields.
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
        #endregion
    }
}
