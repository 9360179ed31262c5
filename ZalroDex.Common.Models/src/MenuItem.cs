using System;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using Newtonsoft.Json;

namespace ZalroDex.Common.Models
{
    /// <summary>
    /// One item of a menu: where it is shown (MenuItemDisplayDetail, e.g. a Tap) and what is
    /// served (MenuItemProductDetail, e.g. a Keg). Both keep their concrete type in JSON.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class MenuItem
    {
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        [JsonProperty(TypeNameHandling = TypeNameHandling.Auto)]
        public MenuItemProductDetail MenuItemProductDetail { get; set; }
        [JsonProperty(TypeNameHandling = TypeNameHandling.Auto)]
        public MenuItemDisplayDetail MenuItemDisplayDetail { get; set; }
        public bool Active { get; set; }
        public DateTime DatePutOn { get; set; }
        public string PutOnBy { get; set; }
        public string PutOnById { get; set; }
        public DateTime DatePulledOff { get; set; }
        public string PulledOffBy { get; set; }
        public string PulledOffById { get; set; }
        public DateTime LastUpdate { get; set; }
        public DateTime LastRefreshDateTime { get; set; }
        public string Notes { get; set; }
        public int QuantityInStock { get; set; }
        public int TapNextVoteTally { get; set; }
        public bool NeedAddToPos { get; set; }
        public bool NeedAddToMeauringSystem { get; set; }
    }

    /// <summary>
    /// Where a menu item is shown. ItemType is "Tap", "KegQueue", "BottleDisplay" or "BottleQueue".
    /// </summary>
    [BsonKnownTypes(typeof(Tap))]
    [BsonIgnoreExtraElements]
    public class MenuItemDisplayDetail
    {
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public string ItemType { get; set; }
        public string CompanyId { get; set; }
        public string CompanyName { get; set; }
        public string LocationId { get; set; }
        public string LocationName { get; set; }
        public string DisplayGroup { get; set; }
        public string DisplayName { get; set; }
        public int? DisplayOrder { get; set; }
        public bool NotInUse { get; set; }
        public StorageLocation StorageLocation { get; set; }
        public double Temperature { get; set; }
    }
}
