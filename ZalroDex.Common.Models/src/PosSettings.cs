/*
 * Holds one location's point-of-sale configuration as a MongoDB document: company and location
 * identity, agent and connection settings, update frequency, a name-length limit, name format
 * strings for taps and bottles, and free-form tap and bottle key-value maps. Every POS field
 * carries PrivateApiData from the project's serialization namespace.
 */
using System.Collections.Generic;
using ZalroDex.Common.Serialization;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using Newtonsoft.Json;

namespace ZalroDex.Common.Models
{
    [BsonIgnoreExtraElements]
    public class PosSettings
    {
        /// <summary>
        /// Creates both dictionaries up front so a new instance never starts with null maps, and a
        /// stored document that lacks those fields leaves them empty.
        /// </summary>
        public PosSettings()
        {
            TapInformation = new Dictionary<string, string>();
            BottleInformation = new Dictionary<string, string>();
        }

        #region Main Data

        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public string CompanyId { get; set; }
        public string CompanyName { get; set; }
        public string LocationId { get; set; }
        public string LocationName { get; set; }

        #endregion

        #region POS Settings

        [PrivateApiData]
        public bool ServerBasedAgent { get; set; }

        [PrivateApiData]
        public string ServerAgentId { get; set; }

        /// <summary>
        /// PosSystem is the only property here whose attribute explicitly sets HideOnMobile to
        /// false.
        /// </summary>
        [PrivateApiData(HideOnMobile = false)]
        public string PosSystem { get; set; }

        [PrivateApiData]
        public string PosItemIdModel { get; set; }

        [PrivateApiData]
        public bool PosCorporateMode { get; set; }

        [PrivateApiData]
        public string PosConnectionString { get; set; }

        [PrivateApiData]
        public int PosUpdateFrequency { get; set; }

        /// <summary>
        /// Nullable, so an absent length limit stays distinct from zero.
        /// </summary>
        [PrivateApiData]
        public int? PosBeverageNameMaxLength { get; set; }

        [PrivateApiData]
        public bool HasSecondPosName { get; set; }

        [PrivateApiData]
        public string PosButtonNameFormat { get; set; }

        [PrivateApiData]
        public string PosShortNameFormat { get; set; }

        [PrivateApiData]
        public string PosReceiptNameFormat { get; set; }

        [PrivateApiData]
        public string PosBottleButtonNameFormat { get; set; }

        [PrivateApiData]
        public string PosBottleShortNameFormat { get; set; }

        [PrivateApiData]
        public string PosBottleReceiptNameFormat { get; set; }

        [PrivateApiData]
        public Dictionary<string, string> TapInformation { get; set; }

        [PrivateApiData]
        public Dictionary<string, string> BottleInformation { get; set; }

        #endregion

    }

}
