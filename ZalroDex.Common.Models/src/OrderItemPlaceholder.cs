/*
 * Adds a description and a nullable price and deposit to MenuItemProductDetail, where null means
 * not set.
 */
using MongoDB.Bson.Serialization.Attributes;

namespace ZalroDex.Common.Models
{
    [BsonIgnoreExtraElements]
    public class OrderItemPlaceholder : MenuItemProductDetail
    {
        public string Description { get; set; }
        public double? Price { get; set; }
        public double? Deposit { get; set; }
    }
}
