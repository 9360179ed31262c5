/*
 * Captures a snapshot of one menu. It holds the menu's company and location, its monthly byte and
 * API counters, and six refresh flags. It also keeps the DateTurnedOn and LastPhoneHome times,
 * version, and machine and network details. The two copying constructors build the snapshot from
 * either a MenuSettings or an AndroidMenuSettings and copy the same fields from each.
 * NeedsRefreshList carries five of the refresh flags on their own.
 */
using ZalroDex.Common.ModelInterfaces;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using System;

namespace ZalroDex.Common.Models
{
    [BsonIgnoreExtraElements]

    public class MenuStatus : IDpApplication
    {
        /// <summary>
        /// There is no BsonId attribute here; the driver's conventions map a property named Id to
        /// the document's _id.
        /// </summary>
        public string Id { get; set; }

        public string CompanyId { get; set; }

        public string CompanyName { get; set; }

        public string LocationId { get; set; }

        public string LocationName { get; set; }

        public long MonthlyBytesTransferred { get; set; }

        public int MonthlyApiAccesses { get; set; }

        /// <summary>
        /// Neither copying constructor sets the six Needs flags, so a status built from settings
        /// has them all false until they are set.
        /// </summary>
        public bool NeedsLayoutRefresh { get; set; }

        public bool NeedsCurrentItemsRefresh { get; set; }

        public bool NeedsUpcomingItemsRefresh { get; set; }

        public bool NeedsEventRefresh { get; set; }

        public bool NeedsAdImageRefresh { get; set; }

        public bool NeedsSocialRefresh { get; set; }

        public DateTime DateTurnedOn { get; set; }

        public DateTime LastPhoneHome { get; set; }

        public string MenuVersion { get; set; }

        public string ComputerManufacturer { get; set; }

        public string ComputerModel { get; set; }

        public string OperatingSystem { get; set; }

        public string IPAddress { get; set; }

        public string MACAddress { get; set; }

        /// <summary>
        /// On reading, MenuDate comes back with DateTimeKind.Unspecified instead of the driver's
        /// default kind.
        /// </summary>
        [BsonDateTimeOptions(Kind = DateTimeKind.Unspecified)]
        public DateTime MenuDate { get; set; }

        /// <summary>
        /// Declaring other constructors removes the implicit parameterless one, so this one keeps
        /// creating an empty instance possible, for example during deserialization.
        /// </summary>
        public MenuStatus()
        {
        }

        /// <summary>
        /// Copies identity, usage counters, timestamps, version, operating system and network
        /// addresses from the settings; ComputerManufacturer and ComputerModel stay null.
        /// </summary>
        public MenuStatus(MenuSettings menuSettings)
        {            
            Id = menuSettings.Id;
            CompanyId = menuSettings.CompanyId;
            CompanyName = menuSettings.CompanyName;
            LocationId = menuSettings.LocationId;
            LocationName = menuSettings.LocationName;
            MonthlyBytesTransferred = menuSettings.MonthlyBytesTransferred;
            MonthlyApiAccesses = menuSettings.MonthlyApiAccesses;
            LastPhoneHome = menuSettings.LastPhoneHome;
            DateTurnedOn = menuSettings.DateTurnedOn;
            MenuVersion = menuSettings.MenuVersion;
            MenuDate = menuSettings.MenuDate;
            OperatingSystem = menuSettings.OperatingSystem;
            // The settings name these MenuIPAddress and MenuMACAddress.
            IPAddress = menuSettings.MenuIPAddress;
            MACAddress = menuSettings.MenuMACAddress;
        }

        public MenuStatus(AndroidMenuSettings menuSettings)
        {
            Id = menuSettings.Id;
            CompanyId = menuSettings.CompanyId;
            CompanyName = menuSettings.CompanyName;
            LocationId = menuSettings.LocationId;
            LocationName = menuSettings.LocationName;
            MonthlyBytesTransferred = menuSettings.MonthlyBytesTransferred;
            MonthlyApiAccesses = menuSettings.MonthlyApiAccesses;
            LastPhoneHome = menuSettings.LastPhoneHome;
            DateTurnedOn = menuSettings.DateTurnedOn;
            MenuVersion = menuSettings.MenuVersion;
            MenuDate = menuSettings.MenuDate;
            OperatingSystem = menuSettings.OperatingSystem;
            IPAddress = menuSettings.MenuIPAddress;
            MACAddress = menuSettings.MenuMACAddress;
        }
    }

    /// <summary>
    /// Holds the same refresh flags as MenuStatus except NeedsSocialRefresh.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class NeedsRefreshList
    {
        public bool NeedsLayoutRefresh { get; set; }

        public bool NeedsCurrentItemsRefresh { get; set; }

        public bool NeedsUpcomingItemsRefresh { get; set; }

        public bool NeedsEventRefresh { get; set; }

        public bool NeedsAdImageRefresh { get; set; }
        
    }


}
