/*
 * Holds the complete stored configuration of one store location as a MongoDB document. It covers
 * company and franchise links, address and coordinates, amenities, tap and bottle operations,
 * pricing, point-of-sale and measuring agents, and social-network accounts and tokens. The class
 * has no behaviour beyond its constructor defaults, and other code reads and writes the properties
 * directly. Stored fields not mapped here are skipped on load, an empty Id is filled on insert,
 * and HasIssue, IssueSeverity and IsDirty are never stored. Many properties carry the
 * PrivateApiData marker, some with HideOnMobile set to false.
 */
using System;
using System.Collections.Generic;
using ZalroDex.Common.Models.SocialNetworking;
using ZalroDex.Common.Serialization;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;

namespace ZalroDex.Common.Models
{
    /// <summary>
    /// Stored fields with no matching property are dropped on load instead of causing an error. A
    /// save that replaces the whole document will therefore not keep them.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class StoreLocation
    {
        /// <summary>
        /// Backing fields for Latitude and Longitude. The properties pass values straight through
        /// with no range check, so values outside ±90 or ±180, or NaN, are kept as given.
        /// </summary>
        private double _latitude;
        private double _longitude;

        /// <summary>
        /// The driver's class map calls this constructor before it applies stored fields. These
        /// defaults therefore hold both for new instances and for loaded documents that lack the
        /// field. Every property not set here keeps its CLR default of null, 0 or false.
        /// </summary>
        public StoreLocation()
        {
            // Setting all the defaults up
            KegLevelAdjustment = 1.0;
            MaximumNumberOfGlassesOnMenus = 2;
            MobileAppOperationsEnabled = true;
            try
            {
               
            }
            catch (Exception)
            {
                Console.WriteLine(@"oops!");
            }
            
        }

        /// <summary>
        /// StringObjectIdGenerator assigns a new ObjectId, as a 24-character hex string, when a
        /// document is inserted with a null or empty Id. New locations can therefore leave Id
        /// unset.
        /// </summary>
        [BsonId(IdGenerator = typeof (StringObjectIdGenerator))]
        public string Id { get; set; }

        /// <summary>
        /// The company and franchise names are copies kept on this document. Nothing in this class
        /// keeps them in step with their Id fields.
        /// </summary>
        public string CompanyId { get; set; }
        public string CompanyName { get; set; }

        public string LocationId { get; set; }

        public string StoreName { get; set; }       

        // Which Franchise do I belong too.
        public string FranchiseId { get; set; }
        public string FranchiseName { get; set; }

        // Address Information
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string ZipCode { get; set; }
        public string Country { get; set; }
        /// <summary>
        /// A new instance has 0.0 for both coordinates, which is a real point on the map. An unset
        /// location therefore cannot be told apart from one placed at 0, 0 by these values alone.
        /// </summary>
        public double Latitude
        {
            get { return _latitude; }
            set { _latitude = value; }
        }
        public double Longitude
        {
            get { return _longitude; }
            set { _longitude = value; }
        }
        public double Altitude { get; set; }

        public bool IndependentLocation { get; set; }

        public bool IsEvent { get; set; }
        public bool ManualRefreshMode { get; set; }
        
        // Basic information describing this particular location
        public string StoreDescription { get; set; }
        /// <summary>
        /// Free-form string; nothing here checks it against any time-zone list.
        /// </summary>
        public string TimeZone { get; set; }

        /// <summary>
        /// Non-nullable, so it holds DateTime.MinValue until set. It is read back with the driver's
        /// default UTC kind.
        /// </summary>
        public DateTime DateCreated { get; set; }

        public string DefaultCultureOverride { get; set; }

        // Only used internally
        [PrivateApiData()]
        public string ProductTier { get; set; }


        // Contact Information
        public string ContactName { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }

        // WiFi Password and Name
        public string WiFiName { get; set; }
        public string WiFiPassword { get; set; }

        /// <summary>
        /// Nullable, so each amenity can be true, false, or null for not stated. The flags through
        /// HasWiFi follow this pattern, unlike the plain bool operation flags further down, which
        /// default to false.
        /// </summary>
        public bool? HasPickupOptions { get; set; }
        public bool? HasDeliveryOptions { get; set; }

        public string OrderingWebsite { get; set; }

        public bool? HandicappedAccessible { get; set; }
        public bool? AllowsPets { get; set; }
        public bool? AllowsSmoking { get; set; }
        public bool? HasFood { get; set; }
        public bool? HasFullBar { get; set; }
        public bool? HasFlights { get; set; }
        public bool? HasWiFi { get; set; }

        // Bar Operations
        [PrivateApiData()]
        public string StoreType { get; set; }
        public bool HasTaps { get; set; }
        public bool HasBottles { get; set; }
        [PrivateApiData]
        public bool BottlesHaveAssignedLocations { get; set; }
        public bool HasLocalBeverageCategories { get; set; }
        public bool HasOrderManagement { get; set; }
        /// <summary>
        /// This list has no initializer, and neither do StoreHours, ScheduledClosedDates,
        /// TwitterAccounts, FacebookPages and CustomTapDisplayIPAddress. Each is null on a new
        /// instance and after loading a document that lacks it, so readers must check for null
        /// before iterating.
        /// </summary>
        public List<SupportedBeverageType> SupportedBeverageTypes { get; set; }
        [PrivateApiData(HideOnMobile = false)]
        public bool RestrictKegReplacementByBeverageCategory { get; set; }
        [PrivateApiData()]
        public bool EnforceKegInventory { get; set; }        
        [PrivateApiData()]
        public bool DontEnforceInventoryOnNotRotatingTaps { get; set; }   
        [PrivateApiData()]
        public int TapListRefreshRate { get; set; }      // Auto refresh
        [PrivateApiData()]
        public string AdditionalCleanerName { get; set; }
        [PrivateApiData()]
        public bool EnforceBottleInventory { get; set; }    
        [PrivateApiData()]
        public int BottleListRefreshRate { get; set; }

        public bool FixedBottleListSize { get; set; }


        // Money Stuff
        public double SalesTax { get; set; }
        public bool IncludeSalesTaxWithDisplayedPrice { get; set; }

        [PrivateApiData()]
        public bool UseDynamicPricing { get; set; }
        [PrivateApiData()]
        public int PricingRecalculateInterval { get; set; }     // Auto refresh/recalculation of tap prices        
        [PrivateApiData()]
        public DateTime? PlannedGoLiveDate { get; set; }
        [PrivateApiData(HideOnMobile = false)]
        public bool IsLive { get; set; }
        [PrivateApiData()]
        public bool AccountSuspended { get; set; }
        [PrivateApiData()]
        public bool Deactivated { get; set; }

        // Web site Settings and Management
        [PrivateApiData()]
        public bool IntegratedWithWebSite { get; set; }        
        [PrivateApiData()]
        public string WebSiteTemplate { get; set; }
        [PrivateApiData()]
        public string WebSiteBottleTemplate { get; set; }        
        [PrivateApiData()]
        public bool LogoOnWebSite { get; set; }
        /// <summary>
        /// [Obsolete] only makes the compiler warn where these properties are used. The driver
        /// still stores and loads them like any other property.
        /// </summary>
        [PrivateApiData()]
        [Obsolete]
        public bool HideFromMobileApp { get; set; }
        [PrivateApiData(HideOnMobile = false)]
        [Obsolete]
        public bool HidePricingOnMobileApp { get; set; }
        [PrivateApiData(HideOnMobile = false)]
        [Obsolete]
        public bool HideOnDeckOnMobileApp { get; set; }
        /// <summary>
        /// The constructor sets this to true, so a stored document without this field loads as
        /// true. A document that stores false stays false.
        /// </summary>
        [PrivateApiData(HideOnMobile = false)]
        public bool MobileAppOperationsEnabled { get; set; }

        public bool UseMetricUnits { get; set; }

        // These are computed records, don't store
        [PrivateApiData()]
        [BsonIgnore()]
        public IssueLevel HasIssue { get; set; }

        /// <summary>
        /// BsonIgnore keeps this out of stored documents. It reads back as 0 after every load and
        /// holds only what the current process assigns.
        /// </summary>
        [PrivateApiData()]
        [BsonIgnore()]
        public int IssueSeverity { get; set; }

        /// <summary>
        /// This property has no BsonIgnore, so unlike the two properties above,
        /// AgentUpdateFrequency is stored and loaded.
        /// </summary>
        [PrivateApiData()]        
        public int AgentUpdateFrequency { get; set; }

        public bool HasAdvancedOpenStatus { get; set; }
        /// <summary>
        /// DefaultClosingTime is read back with the driver's default UTC kind, whereas
        /// DefaultOpeningTime below is read back as Unspecified. The two can therefore differ in
        /// Kind after a load.
        /// </summary>
        public DateTime? DefaultClosingTime { get; set; }
        
        [BsonDateTimeOptions(Kind = DateTimeKind.Unspecified)]
        public DateTime? DefaultOpeningTime { get; set; }        

        public List<StoreHours> StoreHours { get; set; }
        public List<ScheduledClosedDate> ScheduledClosedDates { get; set; }
        /// <summary>
        /// A separate flag; nothing in this class keeps it consistent with whether StoreHours holds
        /// entries.
        /// </summary>
        public bool StoreHoursSet { get; set; }

        [PrivateApiData(HideOnMobile = false)]
        public string BarLogoUrl { get; set; }
        [PrivateApiData(HideOnMobile = false)]
        public bool MatteLogo { get; set; }

        [PrivateApiData(HideOnMobile = false)]
        public bool GroupOnDeckBeveragesByKegSize { get; set; }

        // Agent Settings
        [PrivateApiData()]
        public bool ServerBasedAgent { get; set; }
        [PrivateApiData()]
        public string ServerAgentId { get; set; }
        [PrivateApiData()]
        public bool AgentRunningAsService { get; set; }
        /// <summary>
        /// PosSystem is the one setting in this agent block without the PrivateApiData marker.
        /// </summary>
        public string PosSystem { get; set; }
        [PrivateApiData()]
        public string PosItemIdModel { get; set; }
        [PrivateApiData()]
        public bool PosCorporateMode { get; set; }
        [PrivateApiData()]
        public string PosConnectionString { get; set; }
        [PrivateApiData()]
        public int PosUpdateFrequency { get; set; }
        [PrivateApiData()]
        public int? PosBeverageNameMaxLength { get; set; }
        [PrivateApiData()]
        public bool HasSecondPosName { get; set; }
        [PrivateApiData()]
        public string PosButtonNameFormat { get; set; }
        [PrivateApiData()]
        public string PosShortNameFormat { get; set; }
        [PrivateApiData()]
        public string PosReceiptNameFormat { get; set; }
        [PrivateApiData()]
        public string PosBottleButtonNameFormat { get; set; }
        [PrivateApiData()]
        public string PosBottleShortNameFormat { get; set; }
        [PrivateApiData()]
        public string PosBottleReceiptNameFormat { get; set; }


        /// <summary>
        /// The measuring-agent settings parallel the point-of-sale ones above. They have their own
        /// agent id, system, item id model, connection string, update frequency, name length and a
        /// single name format.
        /// </summary>
        [PrivateApiData()]
        public bool ServerBasedMeasuringAgent { get; set; }
        [PrivateApiData()]
        public string ServerMeasuringAgentId { get; set; }
        [PrivateApiData()]
        public string MeasuringSystem { get; set; }
        [PrivateApiData()]
        public string MeasuringItemIdModel { get; set; }
        [PrivateApiData()]
        public string MeasuringConnectionString { get; set; }
        [PrivateApiData()]
        public int MeasuringUpdateFrequency { get; set; }
        [PrivateApiData()]
        public int? MeasuringBeverageNameMaxLength { get; set; }
        [PrivateApiData()]
        public string MeasuringNameFormat { get; set; }
        [PrivateApiData()]
        public bool UseMeasuringServiceForKegLevels { get; set; }

        [PrivateApiData()]
        public bool SalesDataUntrusted { get; set; }

        [PrivateApiData()]
        public string QuickBooksRealmId { get; set; }
        [PrivateApiData()]
        public string QuickBooksAuthorization { get; set; }


        // Pricing Formulas
        [PrivateApiData()]
        public string PricingFormula { get; set; }
        /// <summary>
        /// These formulas, like PricingFormula above, are held as plain strings; nothing in this
        /// class parses or checks them.
        /// </summary>
        [PrivateApiData()]
        public string DynamicKegPricingFormula { get; set; }
        [PrivateApiData()]
        public string BottlePricingFormula { get; set; }
        [PrivateApiData()]
        public string DynamicBottlePricingFormula { get; set; }

        // Defaulting to Tap Details
        [PrivateApiData()]
        public double SampleSize { get; set; }
        /// <summary>
        /// Starts at 1.0 from the constructor, while SampleSize above starts at 0.0.
        /// </summary>
        [PrivateApiData()]
        public double KegLevelAdjustment { get; set; }
        public int MaximumNumberOfGlassesOnMenus { get; set; }


        // Warnings
        [PrivateApiData()]
        public bool HasExternalSensors { get; set; }


        [PrivateApiData()]
        public string CelsiusId { get; set; }      // Id of store at Celsius sever
        [PrivateApiData()]
        public int CelsiusUpdateFrequency { get; set; }  // Refresh of Celsius data in seconds

        // Custom Tap Display Configurations            // Is custom taplist
        [PrivateApiData()]
        public List<string> CustomTapDisplayIPAddress { get; set; }

        [PrivateApiData(HideOnMobile = false)]
        public bool UseSocialNetworkServer { get; set; }

        [Obsolete]
        [PrivateApiData()]
        public string TwitterAccessToken { get; set; }
        [Obsolete]
        [PrivateApiData()]
        public string TwitterAccessSecret { get; set; }

        /// <summary>
        /// This [Obsolete] applies to TwitterHandle, because the comment lines after it do not
        /// separate an attribute from its target. TwitterAccounts below is not marked obsolete.
        /// </summary>
        [Obsolete]
        // Social Networking Configurations - Update Twitter/ Twitter
        public string TwitterHandle { get; set; }
        /// <summary>
        /// Handle the Array of Twitter Accounts on a store
        /// </summary>
        public List<TwitterAccount> TwitterAccounts { get; set; }
        [PrivateApiData()]
        public int TwitterFeedUpdateFrequency { get; set; }
        [PrivateApiData()]
        public int TwitterExpiration { get; set; }
        [PrivateApiData()]
        public bool BlockObscenities { get; set; }
        public List<FacebookPage> FacebookPages { get; set; }

        public bool HideKegLevelsOnFacebook { get; set; }

        [PrivateApiData()]
        public string FacebookUserAccessToken { get; set; }
        /// <summary>
        /// Non-nullable, so a token that was never set has DateTime.MinValue here.
        /// SpotifyTokenExpiration behaves the same way.
        /// </summary>
        [PrivateApiData()]
        public DateTime FacebookUserAccessTokenExpiration { get; set; }

        [PrivateApiData()]
        public int FacebookFeedUpdateFrequency { get; set; }
        [PrivateApiData()]
        public string GoogleRefreshToken { get; set; }
        [PrivateApiData()]
        public string GoogleCalendarId { get; set; }     

        // Social Networking Configurations - Update Foursquare
        public string FoursquareId { get; set; }

        [PrivateApiData()]
        public string FoursquareAccessToken { get; set; }
        [PrivateApiData()]
        public int FoursquareUpdateFrequency { get; set; }

        // Untappd
        public string UntappdId { get; set; }
        [PrivateApiData()]
        public string UntappdAccessToken { get; set; }
        [PrivateApiData()]
        public int UntappdUpdateFrequency { get; set; }
        [PrivateApiData()]
        public bool UpdateUntappd { get; set; }
       


        // Instagram
        public string InstagramId { get; set; }
        [PrivateApiData()]
        public int InstagramUpdateFrequency { get; set; }   // While this isn't update, its about when to search hash tag
        [PrivateApiData()]
        public string InstagramAccessToken { get; set; }        
        [PrivateApiData()]
        public string InstagramAccessSecret { get; set; }
        /// <summary>
        /// Held as an int, unlike the DateTime expiration fields elsewhere in this class; no unit
        /// is fixed for it here.
        /// </summary>
        [PrivateApiData()]
        public int InstagramExpiration { get; set; }

        
        // Spotify Account
        [PrivateApiData()]
        public string SpotifyAccessToken { get; set; }
        [PrivateApiData()]
        public string SpotifyRefreshToken { get; set; }
        [PrivateApiData()]
        public DateTime SpotifyTokenExpiration { get; set; }


        // Social Networking Configurations - Leafly        
        public string LeaflyId { get; set; }
        [PrivateApiData()]
        public string LeaflyAccessToken { get; set; }
        [PrivateApiData()]
        public string LeaflyAccessSecret { get; set; }

        public int? TapListrId { get; set; }

        public string WeatherStationId { get; set; } 
        
        [PrivateApiData()]
        public string KegChangeEmailAddress { get; set; }       // Added 11/20/2013 - Email alerts for Keg Changes in Sample Mode
        [PrivateApiData()]
        public string HasIssueEmailAddress { get; set; }        // Added 11/20/2013 - Email alerts for when a user clicks "Something isn't right"

        /// <summary>
        /// BsonIgnore means every loaded instance starts with IsDirty false, so the flag carries
        /// nothing across a save and reload.
        /// </summary>
        [PrivateApiData()]
        [BsonIgnore]        
        public bool IsDirty { get; set; } // Used by the Dirty Repository - always present, but false by default
    }
}
