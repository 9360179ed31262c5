/*
 * Stored display settings for one menu design at a company location: screen and layout options,
 * which items and extras to show, background and logo media, timing frequencies and a list of menu
 * elements. It is a plain data holder, and its only behaviour is the constructor creating an empty
 * element list. Unknown stored fields are skipped when reading, and an empty Id gets a generated
 * ObjectId string on insert.
 */
using ZalroDex.Common.Serialization;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;
using MongoDB.Bson.Serialization.IdGenerators;

namespace ZalroDex.Common.Models
{
    [BsonIgnoreExtraElements]
	public class MenuDesign
	{
		[BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
		public string Id { get; set; }
		public string CompanyId { get; set; }
		public string CompanyName { get; set; }
		public string LocationId { get; set; }
		public string LocationName { get; set; }
		public string MenuType { get; set; }
		public string MenuDesignName { get; set; }
		public string MenuTheme { get; set; }
		public string MenuGroup { get; set; }
		public bool RunsOnDedicatedMachine { get; set; }
        public int PreferredMonitorNumber { get; set; }
		public string DisplayResolution { get; set; }
		/// <summary>
		/// Nullable, unlike PreferredMonitorNumber, so a design can leave the DPI unset.
		/// </summary>
		public int? MonitorDPI { get; set; }
		public string DisplaySort { get; set; }
		public string DisplayBottleSort { get; set; }
		public string DisplayRange { get; set; }
		public string DisplayCulture { get; set; }
		public string[] BeverageCategories { get; set; }
        public int MenuUpdateFrequency { get; set; }
		public int EventRotationFrequency { get; set; }
		public bool TreatAdsAsPages { get; set; }
		public int PagesPerAd { get; set; }
        /// <summary>
        /// The driver reads MenuDate back with DateTimeKind.Unspecified. LastMenuTypeChange and
        /// LastUpdate carry no such option and use the serializer's default kind.
        /// </summary>
        [BsonDateTimeOptions(Kind = DateTimeKind.Unspecified)]
        public DateTime MenuDate { get; set; }
		public string HorizontalPosition { get; set; }
		public string VerticalPosition { get; set; }
		public string Orientation { get; set; }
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
        public bool ShowEmptyTaps { get; set; }
        public bool AlwaysDisplayBarLogo { get; set; }
        public bool AlwaysDisplayDPLogo { get; set; }
        public bool ForceDPLogoToBottom { get; set; }
        public bool ShowMenuWhenClosed { get; set; }
        public string LimitUpcomingToSpecificBeverageTypes { get; set; }
        public string LimitUpcomingToSpecificStorageLocations { get; set; }
        public string PriceIdFilter { get; set; }
        public string BottlePriceIdFilter { get; set; }
        public bool Is4K { get; set; }
        public bool UseFlexLayout { get; set; }
        public bool DisplayByBeverageCategory { get; set; }
 
        public List<MenuElement> MenuElements { get; set; }
        public string ItemDisplayOrder { get; set; }

		public int MenuTypeChangeFrequency { get; set; }
		public DateTime LastMenuTypeChange { get; set; }
		public int MasterCurrentMenuType { get; set; }

        public int NewTapFadeOutHours { get; set; }
		public bool ShowHappyHourCountdown { get; set; }
		public int HappyHourCountdownLength { get; set; }

		/// <summary>
		/// Held as an int, unlike the string URLs beside it.
		/// </summary>
		public int MenuBackgroundColor { get; set; }
		public string MenuBackgroundUrl { get; set; }
		public string MenuBackgroundVideoUrl { get; set; }
		/// <summary>
		/// Both an image URL and a video URL sit beside this flag, and nothing in this type checks
		/// that the matching one is filled.
		/// </summary>
		public bool BackgroundIsVideo { get; set; }
		public string MenuLogoUrl { get; set; }

		public string MenuItemLayout { get; set; }
		public string MenuBeverageCategoryLayout { get; set; }
		public string MenuItemBottleLayout { get; set; }
		
		public string MenuResourceDictionary { get; set; }

		public double BeverageItemHeight { get; set; }
		public double BeverageCategoryHeight { get; set; }

		public DateTime LastUpdate { get; set; }

		/// <summary>
		/// Starts MenuElements as an empty list, so a newly built design can take elements without
		/// a null check. A stored document whose field is null still overwrites it with null when
		/// read.
		/// </summary>
		public MenuDesign()
		{
			MenuElements = new List<MenuElement>();
        }
	}
}
