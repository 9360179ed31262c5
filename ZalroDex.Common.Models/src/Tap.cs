/*
 * Extends MenuItemDisplayDetail with one tap's physical set-up: beverage and tap type, rotation
 * and measuring flags, a parent tap link, line dimensions, gas mix, pressure and cleaning
 * intervals.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using ZalroDex.Common.Serialization;
using Newtonsoft.Json;

namespace ZalroDex.Common.Models
{
    [BsonIgnoreExtraElements()]
    public class Tap : MenuItemDisplayDetail
    {
        /// <summary>
        /// The acid and alkaline intervals default to 90 and 14, also on loads that lack those
        /// fields. A stored null overrides these defaults, and no unit is fixed for them here.
        /// </summary>
        public Tap()
        {
            AcidCleanSchedule = 90;
            AlkalineCleanSchedule = 14;
        }

        public string BeverageType { get; set; }

        public string TapType { get; set; }

        // Controls
        public bool NonRotating { get; set; }
        public bool HasMeasuringSystem { get; set; }
        public string ParentTapId { get; set; }

        public string Material { get; set; }
        public double? LineDrop { get; set; }
        public double? LineLength { get; set; } // Lenght of the line the beer comes out of
        public double? LineDiameter { get; set; }
        public double? CO2Mix { get; set; }
        public double? NitroMix { get; set; }
        public double? PSI { get; set; }

        // Cleaning Schedules for Hot Water and Acid Solution
        [PrivateApiData()]
        public int? AcidCleanSchedule { get; set; }
        [PrivateApiData()]
        public int? AlkalineCleanSchedule { get; set; }
        [PrivateApiData()]
        public int? AdditionalCleanerCleanSchedule { get; set; }
    }
}
