/*
 * Grants one producer user a set of yes-or-no permissions at a single location, and records who
 * added the grant and when; fields in the stored document that are not declared here are skipped
 * when it is read back.
 */
using System;
using MongoDB.Bson.Serialization.Attributes;

namespace ZalroDex.Common.Models
{
    [BsonIgnoreExtraElements(true)]
    public class ProducerUserRole
    {
        public string LocationId { get; set; }
        public string LocationName { get; set; }

        public bool CanAddEditBeverage { get; set; }
        public bool CanDeleteBeverage { get; set; }
        public bool CanEditStyles { get; set; }
        public bool CanLockBeverage { get; set; }
        public bool CanDeactivateBeverage { get; set; }
        public bool CanEditProfile { get; set; }

        public bool CanManageUsers { get; set; }

        public DateTime DateAdded { get; set; }
        public string AddedById { get; set; }
        public string AddedBy { get; set; }
    }

}
