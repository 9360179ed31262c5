/*
 * Describes one beverage type a location offers, whether on tap and/or in bottles, with its
 * display order; it is embedded in StoreLocation.SupportedBeverageTypes.
 */
using MongoDB.Bson.Serialization.Attributes;

namespace ZalroDex.Common.Models
{
    [BsonIgnoreExtraElements()]
    public class SupportedBeverageType
    {
        public string BeverageType { get; set; }

        public bool OnTap { get; set; }
        public bool InBottles { get; set; }
        public int DisplayOrder { get; set; }
        public bool NoGuestProducers { get; set; }
    }
}
