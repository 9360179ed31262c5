/*
 * Records a loss of beverage from a keg as a MongoDB document, with amount, reason, time and a
 * string reference to a maintenance record, plus the audit fields the other models share.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using ZalroDex.Common.Serialization;
using System;

namespace ZalroDex.Common.Models
{
    [BsonIgnoreExtraElements]
    public class KegLossEvent
    {
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public string CompanyId { get; set; }
        public string CompanyName { get; set; }
        public string LocationId { get; set; }
        public string LocationName { get; set; }
        public string BeverageId { get; set; }
        /// <summary>
        /// A Guid, so an unset value is stored as Guid.Empty rather than null.
        /// </summary>
        public Guid MenuItemProductId { get; set; }
        /// <summary>
        /// A plain string with no type link to MaintenanceRecord, so nothing here checks that it
        /// matches a stored record.
        /// </summary>
        public string AssociatedMaintenanceRecord { get; set; }
        public string LossReason { get; set; }
        public DateTime LossDateTime { get; set; }
        /// <summary>
        /// A double whose unit this class does not state.
        /// </summary>
        public double LossAmount { get; set; }
        #region Standarad fields.
        /// <summary>
        /// These audit fields carry PrivateApiData, as in the other models.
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
        #endregion
    }
}
