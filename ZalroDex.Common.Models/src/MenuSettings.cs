using ZalroDex.Common.ModelInterfaces;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using System;
using System.Collections.Generic;

namespace ZalroDex.Common.Models
{
    /// <summary>
    /// Stored menu settings for one menu screen; unknown fields in a stored document are skipped on
    /// load rather than failing, so older code can read newer records.
    /// </summary>
    [BsonIgnoreExtraElements(true)]
    public class MenuSettings : IDpApplication
    {
        /// <summary>
        /// The string id is filled with a new ObjectId string on insert when it is empty, so
        /// callers need not set it.
        /// </summary>
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public string CompanyId { get; set; }
        public string CompanyName { get; set; }
        public string LocationId { get; set; }
        public string LocationName { get; set; }
        public bool RenderOnServer { get; set; }
        public string MenuType { get; set; }
        public string MenuName { get; set; }
        public string MenuTheme { get; set; }
        public string MenuGroup { get; set; }
        public bool RunsOnDedicatedMachine { get; set; }
        public int PreferredMonitorNumber { get; set; }
        public string DisplayResolution { get; set; }
        /// <summary>
        /// Nullable so a record with no DPI reading stays distinct from a DPI of zero.
        /// </summary>
        public int? MonitorDPI { get; set; }
        public string DisplaySort { get; set; }
        public string DisplayBottleSort { get; set; }
        public string DisplayGroup { get; set; }
        public string DisplayRange { get; set; }
        public string DisplayCulture { get; set; }
        /// <summary>
        /// Mainfest of beverage categories to be displayed on the menu
        /// </summary>
        public string[] BeverageCategories {get; set;}
        /// <summary>
        /// Frequency in seconds that the menu is updated.
        /// </summary>
        public int MenuUpdateFrequency { get; set; }
        /// <summary>
        /// Frequency in seconds that the menus events are advanced
        /// </summary>
        public int EventRotationFrequency { get; set; }
        /// <summary>
        /// Should the ads in this menu be treated as a page.
        /// </summary>
        public bool TreatAdsAsPages { get; set; }
        /// <summary>
        /// How many pages should be displayed between ads
        /// </summary>
        public int PagesPerAd { get; set; }
        /// <summary>
        /// These timestamps default to DateTime.MinValue when never set.
        /// </summary>
        public DateTime DateTurnedOn { get; set; }
        public DateTime LastPhoneHome { get; set; }
        public DateTime MenuLocalTime { get; set; }
        public DateTime LastRefreshData { get; set; }
        /// <summary>
        /// Current version of the menu software the menu is running.
        /// </summary>
        public string MenuVersion {get; set; }
        public string OperatingSystem { get; set; }
        public string MenuIPAddress { get; set; }
        public string MenuMACAddress { get; set; }
        /// <summary>
        /// The stored date is read back with an unspecified kind, so no UTC or local conversion is
        /// applied to it; the other DateTime members keep the driver's default handling.
        /// </summary>
        [BsonDateTimeOptions(Kind = DateTimeKind.Unspecified)]
        public DateTime MenuDate { get; set; }
        public bool Active { get; set; }
        /// <summary>
        /// Is this menu used to provide default values.
        /// This should only be set by a system administrator as it affects the availability of the beverages associated with this menu.
        /// </summary>
        public bool IsTemplate { get; set; }
        /// <summary>
        /// Menu column display options
        /// </summary>
        public string HorizontalPosition { get; set; }
        /// <summary>
        /// Menu column display options
        /// </summary>
        public string VerticalPosition { get; set; }
        /// <summary>
        /// Menu column display options
        /// </summary>
        public string Orientation { get; set; }
        /// <summary>
        /// When enabled all the items in the tap menu will display in a single column, rather than be split between two columns.
        /// </summary>
        public bool SingleColumn { get; set; }
        public bool BottlesSingleColumn { get; set; }
        public int LeftOffset { get; set; }
        public int TopOffset { get; set; }
        public int BottomOffset { get; set; }
        public int MenuItemsTopOffset { get; set; }
        public bool DisplayKegLevels { get; set; }
        public bool DisplayTwitter { get; set; }
        public bool DisplaySocialCheckins { get; set; }
        public bool DisplayUpcoming { get; set; }
        public bool DisplayEvents { get; set; }
        public bool DisplayTemperature { get; set; }
        public bool DisplayClock { get; set; }

        public int ClockOffset { get; set; }
        public bool DisplayHopMeters { get; set; }

        /// <summary>
        /// By default the menu will not allow "empty" taps to show, (empty = no glass or no beverage in the tap), 
        /// by setting this to true the menu will show these taps anyway.
        /// </summary>
        public bool ShowEmptyTaps { get; set; }
        public bool AlwaysDisplayBarLogo { get; set; }
        public bool AlwaysDisplayDPLogo { get; set; }
        /// <summary>
        /// When set the DP logo will appear at the bottom of the page, so it does not get displayed when the tap menu is taller than the screen
        /// </summary>
        public bool ForceDPLogoToBottom
        {
            get; set;
        }
        public bool ShowMenuWhenClosed { get; set; }
        public string LimitUpcomingToSpecificBeverageTypes { get; set; }
        public string LimitUpcomingToSpecificStorageLocations { get; set; }
        public string PriceIdFilter { get; set; }
        public string BottlePriceIdFilter { get; set; }

        public bool UseCustomBeverageArtwork { get; set; }

        public bool Is4K { get; set; }

        public bool UseFlexLayout { get; set; }

        public bool DisplayByBeverageCategory { get; set; }


        /// <summary>
        /// Never null after construction, but a stored document with an explicit null list can
        /// still deserialize it as null.
        /// </summary>
        public List<MenuElement> MenuElements { get; set; }

        public string ItemDisplayOrder { get; set; }

        public int MenuTypeChangeFrequency { get; set; }
        public DateTime LastMenuTypeChange { get; set; }
        public int MasterCurrentMenuType { get; set; }

        public int NewTapFadeOutHours { get; set; }

        public bool ShowHappyHourCountdown { get; set; }
        public int HappyHourCountdownLength { get; set; }

        /// <summary>
        /// Held as a single integer rather than a string, unlike the background and logo URLs.
        /// </summary>
        public int MenuBackgroundColor { get; set; } 
        public string MenuBackgroundUrl { get; set; }
        public string MenuBackgroundVideoUrl { get; set; }
        public bool BackgroundIsVideo { get; set; }
        public string MenuLogoUrl { get; set; }
        public string MenuItemLayout { get; set; }
        /// <summary>
        /// The handlebar template for tap beverage category headings
        /// </summary>
        public string MenuBeverageCategoryLayout { get; set; }
        public string MenuItemBottleLayout { get; set; }
        public string MenuResourceDictionary { get; set; }
        /// <summary>
        /// Heights are doubles so fractional layout sizes are kept without rounding.
        /// </summary>
        public double BeverageItemHeight { get; set; }
        public double BeverageCategoryHeight { get; set; }

        public string MenuItemBlazorLayout { get; set; }
        public string MenuItemBottleBlazorLayout { get; set; }
        public string MenuItemBlazorCss { get; set; }

        public DateTime LastUpdate { get; set; }

        /// <summary>
        /// A long, since a monthly byte count can exceed the int range of about 2.1 billion.
        /// </summary>
        public long MonthlyBytesTransferred { get; set; }

        public int MonthlyApiAccesses { get; set; }

        #region Refresh Status Flags
        /// <summary>
        /// True when we need to reload all the menu layouts
        /// </summary>
        public bool NeedsLayoutRefresh { get; set; }

        /// <summary>
        /// True when we need to refresh all the current items on the menu
        /// </summary>
        public bool NeedsCurrentItemsRefresh { get; set; }
        /// <summary>
        /// True when we need to refresh all the upcoming items
        /// </summary>
        public bool NeedsUpcomingItemsRefresh { get; set; }
        /// <summary>
        /// True when we need to refresh the event calendar
        /// </summary>
        public bool NeedsEventRefresh { get; set; }

        /// <summary>
        /// True when we need to refresh all the ad images shown on the ads
        /// </summary>
        public bool NeedsAdImageRefresh { get; set; }

        /// <summary>
        /// Set like the other refresh flags above to ask for a social feed reload.
        /// </summary>
        public bool NeedsSocialRefresh { get; set; }
        #endregion


        /// <summary>
        /// Starts with an empty element list so code can add elements without a null check.
        /// </summary>
        public MenuSettings()
        {
            this.MenuElements = new List<MenuElement>();
        }
    }
}
