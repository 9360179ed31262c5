/*
 * Records one maintenance visit as a MongoDB document: which taps were cleaned, the cleaner used,
 * flush and pump details, coupler and faucet cleaning, and gas bottle counts, plus the shared
 * audit fields.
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
    public class MaintenanceRecord
    {
        /// <summary>
        /// Starting TapsCleaned as an empty list lets callers add to it without a null check. A
        /// stored document missing the field keeps this empty list after deserialization.
        /// </summary>
        public MaintenanceRecord()
        {
            TapsCleaned = new List<string>();
        }
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public string CompanyId { get; set; }
        public string CompanyName { get; set; }
        public string LocationId { get; set; }
        public string LocationName { get; set; }
        public DateTime MaintenanceDate { get; set; }
        public List<string> TapsCleaned { get; set; }
        public string CleanerUsed { get; set; }
        public bool FlushedWithWater { get; set; }
        /// <summary>
        /// A whole number whose unit this class does not state.
        /// </summary>
        public int PumpDuration { get; set; }
        public bool CouplerCleaned { get; set; }
        public bool FaucetCleaned { get; set; }
        /// <summary>
        /// The bottle counts are plain ints, so zero is also the value when nothing was set.
        /// </summary>
        public int CO2Bottles { get; set; }
        public int N2OBottles { get; set; }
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
