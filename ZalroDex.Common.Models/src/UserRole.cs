using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using ZalroDex.Common.Serialization;
using Newtonsoft.Json;

namespace ZalroDex.Common.Models
{
    /// <summary>
    /// Holds one user's permissions for a single location and is embedded in User.UserRoles.
    /// </summary>
    [BsonIgnoreExtraElements()]
    public class UserRole
    {
        /// <summary>
        /// An empty restriction list is created rather than left as null, so callers can add to it
        /// directly; code reading this list must decide what an empty list means.
        /// </summary>
        public UserRole()
        {
            TapGroupRestrictions = new List<string>();
        }

        public string LocationId { get; set; }
        public string LocationName { get; set; }

        // Permissions
        // Recommended they don't look at reports, sales, or management pages

        public bool CanOpenBar { get; set; }
        public bool CanCloseBar { get; set; }
        public bool CanAddRemoveKeg { get; set; }
        public bool CanAdjustKegLevels { get; set; }
        public bool CanAddRemoveBottle { get; set; }
        public bool CanMaintainKegQueue { get; set; }
        public bool CanEditBeverages { get; set; }
        
        public bool CanEditPricing { get; set; }
        public bool CanEditPosInfo { get; set; }
        public bool CanOverrideCanNotTap { get; set; }  // "Trumps CanNotTap from OverrideOldMetrics"

        public bool CanOverrideProductReplacementOrder { get; set; } // Jump kegs to the top of the queue
        public bool CanMaintainBottleQueue { get; set; }
        public bool CanManageOrders { get; set; }
        public bool CanReceiveOrders { get; set; }
        public bool CanManageDistributors { get; set; }
        public bool CanUndoMistakes { get; set; }
        public bool CanMaintainSettings { get; set; } // May need to break up further in to Sales/Guest Beverage Management, POS settings, and Corporate management
        public bool CanManageMultiItems { get; set; }
        public bool CanManageSales { get; set; }
        public bool CanMaintainEvents { get; set; }
        public bool CanManageBarMaintenance { get; set; }

        public bool CanViewReports { get; set; }

        public bool CanMaintainTwitterFeed { get; set; }
        public bool CanManageAdImages { get; set; }

        public bool CanPrintMenu { get; set; }
        public bool CanDesignPrintMenus { get; set; }

        public bool CanDesignWebSite { get; set; }     
        public bool CanPublishWebSite { get; set; }

        // Corporate - Add Franchise Permissions
        public bool CanManageUsers { get; set; }  // Maniplulate User Lists and Role Entries
        public bool CanReadPrivateNotices { get; set; }  // Read Notes like reports issuse, or failed logins

        public bool CanManagePaymentInfo { get; set; }
        public List<string> TapGroupRestrictions { get; set; }
        /// <summary>
        /// Besides idle time out, nothing shown ties this flag to the Can... flags; it does not
        /// grant any of them.
        /// </summary>
        public bool IsManager { get; set; }      // This affects Idle time out

        // Just tracking history
        public DateTime DateAdded { get; set; }
        public string AddedById { get; set; }
        public string AddedBy { get; set; }
    }
}
