/*
 * Holds the stored settings and status record of one Android menu device: its company and
 * location, when it was turned on and last reported in, its version, OS and network addresses, its
 * clock reading and its monthly usage counters. BsonIgnoreExtraElements(true) also lets extra
 * fields through on the types nested in it.
 */
using System;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;

namespace ZalroDex.Common.Models
{
    /// <summary>
    /// The settings record of a menu running on Android; the same status fields as MenuSettings.
    /// </summary>
    [BsonIgnoreExtraElements(true)]
    public class AndroidMenuSettings
    {
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public string CompanyId { get; set; }
        public string CompanyName { get; set; }
        public string LocationId { get; set; }
        public string LocationName { get; set; }
        public DateTime DateTurnedOn { get; set; }
        public DateTime LastPhoneHome { get; set; }
        public string MenuVersion { get; set; }
        public string OperatingSystem { get; set; }
        public string MenuIPAddress { get; set; }
        public string MenuMACAddress { get; set; }
        /// <summary>
        /// When read back, MenuDate gets DateTimeKind.Unspecified instead of the driver's default
        /// UTC kind, so the value is not marked as UTC.
        /// </summary>
        [BsonDateTimeOptions(Kind = DateTimeKind.Unspecified)]
        public DateTime MenuDate { get; set; }
        /// <summary>
        /// A long holds byte counts past int's limit of 2,147,483,647; the access counter beside it
        /// is an int.
        /// </summary>
        public long MonthlyBytesTransferred { get; set; }
        public int MonthlyApiAccesses { get; set; }
    }
}
