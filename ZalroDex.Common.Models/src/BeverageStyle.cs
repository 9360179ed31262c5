using System;
using System.Collections.Generic;
using System.Globalization;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using ZalroDex.Common.Serialization;

namespace ZalroDex.Common.Models
{
    /// <summary>
    /// Base of the styles of every beverage type. A new style has no parents yet, never a null
    /// list.
    /// </summary>
    [BsonIgnoreExtraElements]
    public abstract class BeverageStyle
    {
        protected BeverageStyle()
        {
            ParentIds = new List<string>();
        }

        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public string StyleName { get; set; }
        public List<string> ParentIds { get; set; }
        /// <summary>
        /// The style's colour as 0xRRGGBB.
        /// </summary>
        public int Color { get; set; }
        public Dictionary<string, string> CultureSpecificStyleNames { get; set; }
        public double? RecommendedCO2ContentLow { get; set; }
        public double? RecommendedCO2ContentHigh { get; set; }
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
        [PrivateApiData]
        public bool LockedForEditing { get; set; }

        /// <summary>
        /// An "en-US" UI culture, a null map or a missing key give StyleName, else the map entry.
        /// </summary>
        [BsonIgnore]
        public string CultureAwareStyleName
        {
            get
            {
                var culture = CultureInfo.CurrentUICulture.Name;
                return (culture == "en-US" || CultureSpecificStyleNames == null || !CultureSpecificStyleNames.ContainsKey(culture))
                    ? StyleName
                    : CultureSpecificStyleNames[culture];
            }
        }
    }
}
