/*
 * A storage place at a company location, with flags for usability and default keg storage plus a
 * temperature sensor reading; equality and hashing are keyed on Id.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using System;

namespace ZalroDex.Common.Models
{
    [BsonIgnoreExtraElements(true)]
    public class StorageLocation : BaseStorageLocation
    {
        public string CompanyId { get; set; }
        public string CompanyName { get; set; }
        public string LocationId { get; set; }
        public string LocationName { get; set; }
        public bool IsUsable { get; set; }
        public bool DefaultKegLocation { get; set; }

        public string TemperatureSensorId { get; set; }
        public double Temperature { get; set; }
        /// <summary>
        /// Two StorageLocations are equal only when the argument's Id is non-null and matches this
        /// Id; any other type falls back to base equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is StorageLocation)
            {
                StorageLocation al = (StorageLocation)obj;
                return al.Id != null && al.Id.Equals(this.Id);
            }

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // A null Id hashes to -1, and other Ids use the string hash, so equal Ids give equal
            // hashes.
            if (this.Id == null) return -1;
            return this.Id.GetHashCode();
        }
    }
}
