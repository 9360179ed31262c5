using System;
using System.Collections.Generic;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using Newtonsoft.Json;

namespace ZalroDex.Common.Models
{
    /// <summary>
    /// An order to one distributor; OrderStatus is e.g. "Pending".
    /// </summary>
    [BsonIgnoreExtraElements]
    public class Order
    {
        public Order()
        {
            OrderItems = new List<OrderItem>();
        }

        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public string CompanyId { get; set; }
        public string CompanyName { get; set; }
        public string LocationId { get; set; }
        public string LocationName { get; set; }
        public string DistributorId { get; set; }
        public string DistributorName { get; set; }
        public string OrderStatus { get; set; }
        public DateTime CreatedDate { get; set; }
        public string CreatedBy { get; set; }
        public string CreatedById { get; set; }
        public DateTime? ExpectedDate { get; set; }
        public List<OrderItem> OrderItems { get; set; }
    }

    /// <summary>
    /// One line of an order: a product (a keg, a placeholder, a keg deposit, ...) with its
    /// quantity and price; credits count against the order.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class OrderItem
    {
        public Guid OrderItemId { get; set; }
        public string ItemType { get; set; }
        [JsonProperty(TypeNameHandling = TypeNameHandling.Auto)]
        public MenuItemProductDetail MenuItemProductDetail { get; set; }
        public int QuantityOrdered { get; set; }
        public double Price { get; set; }
        public double Deposit { get; set; }
        public bool IsCredit { get; set; }
    }
}
