/*
 * Names one grape in a wine's blend, with a nullable percentage share.
 */
using MongoDB.Bson.Serialization.Attributes;

namespace ZalroDex.Common.Models.WineModels
{
    [BsonIgnoreExtraElements]
    public class VarietalMakeup
    {
        public string Varietal { get; set; }
        public double? Percentage { get; set; }
    }
}
