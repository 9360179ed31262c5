/*
 * Shared product fields of a menu item. BsonKnownTypes lets the Mongo driver load each listed
 * subclass, such as Keg, as its own class, and unknown stored fields are skipped on load. Keg
 * reads TimeOn and PercentFull to estimate its remaining time.
 */
using System;
using System.Collections.Generic;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using ZalroDex.Common.Serialization;

namespace ZalroDex.Common.Models
{
    /// <summary>
    /// The product side of a menu item (a keg, a bottle supply, ...). The consumption figures that
    /// reports read on every product sit here; the kinds that have no such figures leave them 0.
    /// </summary>
    [BsonKnownTypes(typeof(Keg), typeof(KegDeposit), typeof(BottleSupply), typeof(PlantShipment), typeof(OrderItemPlaceholder))]
    [BsonIgnoreExtraElements]
    public class MenuItemProductDetail
    {
        public Guid Id { get; set; }
        /// <summary>
        /// With TypeNameHandling.Auto, Json.NET writes a type name whenever the value is a subclass
        /// of Beverage, so the concrete kind survives a round trip.
        /// </summary>
        [JsonProperty(TypeNameHandling = TypeNameHandling.Auto)]
        public Beverage Beverage { get; set; }
        public string BeverageType { get; set; }
        public string BeverageCategory { get; set; }
        public string FullBeverageName { get; set; }
        public string BeverageNameWithVintage { get; set; }
        public string FullProducerList { get; set; }
        public string FullStyleName { get; set; }
        public string OverrideableFullStyleName { get; set; }
        public int Year { get; set; }
        /// <summary>
        /// No constructor sets this list or the two price lists, so all three stay null on a new
        /// object until assigned.
        /// </summary>
        public List<string> ReplacesBeverageIds { get; set; }
        public string FromDistributorId { get; set; }
        public string FromDistributor { get; set; }
        [PrivateApiData]
        public List<ItemPrice> Prices { get; set; }
        [PrivateApiData]
        public List<ItemPrice> EventPrices { get; set; }
        public bool EventPricesActive { get; set; }
        public bool EventItem { get; set; }
        public string EventId { get; set; }
        public string EventName { get; set; }
        public bool DoNotUse { get; set; }
        public string Notes { get; set; }

        /// <summary>
        /// Minutes on tap.
        /// </summary>
        public double TimeOn { get; set; }
        [PrivateApiData]
        public double GeneratedIncome { get; set; }
        [PrivateApiData]
        public double? KegPrice { get; set; }
        public double? PercentConsumedBySamples { get; set; }
        /// <summary>
        /// Keg.EstimatedKegLeftDuration computes TimeOn / (1 - PercentFull) * PercentFull, so
        /// TimeOn 90 with PercentFull 0.5 leaves 90 minutes.
        /// </summary>
        public double PercentFull { get; set; }
    }
}
