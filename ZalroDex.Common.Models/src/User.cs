/*
 * Extends UserBase with a user's company, franchise memberships, per-location roles, approved and
 * rejected change counts, and operations version, OS and date. The constructor gives
 * FranchiseMemberships an empty list, but UserRoles is null unless set or loaded. OperationsDate
 * is read back with DateTimeKind Unspecified.
 */
using System;
using System.Collections.Generic;
using MongoDB.Bson.Serialization.Attributes;

namespace ZalroDex.Common.Models
{
    [BsonIgnoreExtraElements()]
    public class User : UserBase
    {
        public User()
        {
            FranchiseMemberships = new List<string>();
        }

        public long MobileUserId { get; set; }

        public string CompanyId { get; set; }
        public List<string> FranchiseMemberships { get; set; }
        public List<UserRole> UserRoles { get; set; }
        public int ChangesApproved { get; set; }
        public int ChangesRejected { get; set; }
        public DateTime? LastSubmissionDate { get; set; }
        public string OperationsVersion { get; set; }
        public string OperatingSystem { get; set; }
        [BsonDateTimeOptions(Kind = DateTimeKind.Unspecified)]
        public DateTime OperationsDate { get; set; }
    }
}
