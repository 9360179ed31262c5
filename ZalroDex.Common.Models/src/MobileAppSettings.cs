/*
 * Stored settings for one company location's mobile app. They cover a theme and flags that hide or
 * show pricing, keg levels, bottles, events and tap groups. They also hold ordering and payment
 * switches and display options that menu designs also carry. It only holds data: unknown stored
 * fields are skipped on read, and an empty Id gets a generated ObjectId string.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using System.Collections.Generic;

namespace ZalroDex.Common.Models
{
    [BsonIgnoreExtraElements]
    public class MobileAppSettings
    {
        /// <summary>
        /// HiddenTapGroups starts empty, so a new record can collect tap groups without a null
        /// check.
        /// </summary>
        public MobileAppSettings()
        {
            HiddenTapGroups = new List<string>();
        }

        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public string CompanyId { get; set; }
        public string CompanyName { get; set; }
        public string LocationId { get; set; }
        public string LocationName { get; set; }

        public string Theme { get; set; }
        public bool HideOnDeck { get; set; }
        public bool HidePricing { get; set; }
        public bool HideKegLevels { get; set; }
        public bool HideEmptyKegs { get; set; }
        public bool ShowBottleInventory { get; set; }
        public bool ShowBottlesOnTapList { get; set; }
        public bool HideNegativeBottleInventory { get; set; }
        public List<string> HiddenTapGroups {  get; set; }
        public bool HideHappyHours { get; set; }
        public bool HidePriceChangingEvents { get; set; }
        public bool HideOtherEvents { get; set; }
        public bool DisplayEvents { get; set; }

        public bool AllowCustomerOrdering { get; set; }
        public bool AcceptPayments { get; set; }

        public string ItemDisplayOrder { get; set; }

        public int NewTapFadeOutHours { get; set; }
        public bool ShowHappyHourCountdown { get; set; }
        public int HappyHourCountdownLength { get; set; }
        public string MenuLogoUrl { get; set; }

        public bool HasPopoverHelpers {  get; set; }

        /// <summary>
        /// A free-form string; this type gives it no structure.
        /// </summary>
        public string LocationSpecificData { get; set; }
    }
}
