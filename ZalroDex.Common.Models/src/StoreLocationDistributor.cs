/*
 * Models how a store location relates to beverage distributors and producers, as MongoDB
 * documents. It covers a distributor-side storage location whose identity rests on Id, a store's
 * opening hours for one day, and the location's distributor account with contacts, delivery days
 * and keg and tap-handle deposit tracking. It also holds a flat record linking a beverage type to
 * its producer and distributor.
 */
using System;
using System.Collections.Generic;
using ZalroDex.Common;
using MongoDB.Bson.Serialization.IdGenerators;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Attributes;

namespace ZalroDex.Common.Models
{
    /// <summary>
    /// Id is not declared here and comes from BaseStorageLocation; this subclass adds the
    /// distributor and store location it belongs to.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class DistributorStorageLocation : BaseStorageLocation
    {
        public string DistributorId { get; set; }
        public string DistributorName { get; set; }
        public string LocationId { get; set; }
        public string LocationName { get; set; }

        /// <summary>
        /// Two DistributorStorageLocation objects are equal only when the other's Id is non-null
        /// and matches this Id, so instances whose Id is null never match. Any other type falls
        /// back to base.Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is DistributorStorageLocation)
            {
                var otherLocation = (DistributorStorageLocation)obj;
                return otherLocation.Id != null && otherLocation.Id.Equals(this.Id);
            }
            return base.Equals(obj);
        }

        /// <summary>
        /// Hashes by Id to match Equals; every instance with a null Id hashes to -1.
        /// </summary>
        public override int GetHashCode()
        {
            if(Id == null)
            {
                return -1;
            }
            return Id.GetHashCode();
        }
    }

    /// <summary>
    /// One day's opening, closing and last-call times for a store, kept as strings with no parsing
    /// here.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class StoreHours
    {
        public string DayOfWeek { get; set; }
        public string TimeOpen { get; set; }
        public string TimeClose { get; set; }
        public string TimeLastCall { get; set; }
        public bool ClosedAllDay { get; set; }
    }

    [BsonIgnoreExtraElements]
    public class StoreLocationDistributor
    {
        /// <summary>
        /// Starts the delivery-day list and three of the four keg and tap-handle dictionaries
        /// empty; TapHandlesToReturnList stays null until assigned or read from a document.
        /// </summary>
        public StoreLocationDistributor()
        {
            DeliveryDays = new List<System.DayOfWeek>();
            KegDepositsOwedList = new Dictionary<string, int>();
            KegShellsToReturnList = new Dictionary<string, bool>();
            ReturnedKegList = new Dictionary<string, MenuItemProductDetail>();
        }

        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public string CompanyId { get; set; }
        public string CompanyName { get; set; }
        public string LocationId { get; set; }
        public string LocationName { get; set; }

        public string CustomerNumber { get; set; }
        public bool SelfDistributingProducer { get; set; }
        public string BeverageProducerId { get; set; }
        public Distributor Distributor { get; set; }
        public string ContactName { get; set; }
        public string ContactPhoneNumber { get; set; }
        public string ContactEmail { get; set; }
        public bool GenerateEmail { get; set; }
        public bool NotifyOnAlmostEmptyKegs { get; set; }
        public double AlmostEmptyThreshold { get; set; }
        public List<System.DayOfWeek> DeliveryDays { get; set; }
        public int KegDepositsOwed { get; set; }
        public Dictionary<string, int> KegDepositsOwedList { get; set; }
        public Dictionary<string, bool> KegShellsToReturnList { get; set; }
        public Dictionary<string, bool> TapHandlesToReturnList { get; set; }
        public Dictionary<string, MenuItemProductDetail> ReturnedKegList { get; set; }
        public double KegDepositFee { get; set; }
        public double TapHandleDepositFee { get; set; }
    }

    /// <summary>
    /// Flat link from a store location and beverage type to one producer and the distributor that
    /// carries it, holding each name beside its id.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class StoreLocationProducerDistributor
    {
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public string CompanyId { get; set; }
        public string CompanyName { get; set; }
        public string LocationId { get; set; }
        public string LocationName { get; set; }
        public string BeverageType { get; set; }

        public string BeverageProducer { get; set; }
        public string BeverageProducerId { get; set; }
        public bool SelfDistributing { get; set; }
        public string Distributor { get; set; }
        public string DistributorId { get; set; }
    }
}
