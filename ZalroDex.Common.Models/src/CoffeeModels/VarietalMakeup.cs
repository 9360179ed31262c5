/*
 * Pairs a varietal name with an optional share, where null means no percentage was given.
 */
namespace ZalroDex.Common.Models.CoffeeModels
{
    using MongoDB.Bson.Serialization.Attributes;

    [BsonIgnoreExtraElements]
    public class VarietalMakeup
    {
        public string Varietal { get; set; }

        public double? Percentage { get; set; }
    }
}
