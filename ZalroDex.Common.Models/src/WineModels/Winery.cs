/*
 * Models a winery as a BeverageProducer stored in MongoDB. It holds the name, contact details,
 * address and origin as country, region, subregion and appellation, each kept both as a name and
 * as an Id. Five translation tables keyed by culture name, for example fr-FR, hold localized forms
 * of the name and of the four place levels. Each of these five values has a getter that reads the
 * current UI culture and a method that takes a culture name, and both apply the same lookup and
 * fallback. Equality and hashing depend on Id alone.
 */
using System.Collections.Generic;
using System.Globalization;
using ZalroDex.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;

namespace ZalroDex.Common.Models.WineModels
{
    [BsonIgnoreExtraElements]
    public class Winery : BeverageProducer 
    {
        public Winery()
        {
            // All five tables start empty, so on a new winery every localized lookup returns the
            // untranslated value.
            CultureSpecificWineryNames = new Dictionary<string, string>();
            CultureSpecificCountryNames = new Dictionary<string, string>();
            CultureSpecificRegionNames = new Dictionary<string, string>();
            CultureSpecificSubregionNames = new Dictionary<string, string>();
            CultureSpecificAppelationNames = new Dictionary<string, string>();
        }

        public string WineryName { get; set; }
        public Dictionary<string, string> CultureSpecificWineryNames { get; set; }
        public Dictionary<string, string> CultureSpecificCountryNames { get; set; }
        public Dictionary<string, string> CultureSpecificRegionNames { get; set; }
        public Dictionary<string, string> CultureSpecificSubregionNames { get; set; }
        public Dictionary<string, string> CultureSpecificAppelationNames { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Country { get; set; }
        public string CountryId { get; set; }
        public string Region { get; set; }
        public string RegionId { get; set; }
        public string Subregion { get; set; }
        public string SubregionId { get; set; }
        public string Appellation { get; set; }
        public string AppellationId { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
        public string WineryUrl { get; set; }

        public string ProducerNotes { get; set; }

        /// <summary>
        /// Simplify is applied to WineryName, not to ProducerName.
        /// </summary>
        [BsonIgnore]
        public override string SimplifiedProducerName => WineryName.Simplify();

        public string SpecifiedCultureAwareWineryName(string cultureName)
        {
            // The name falls back to the base ProducerName, not to WineryName: with culture de-DE
            // and no de-DE key, the result is ProducerName.
            return cultureName != "en-US" && CultureSpecificWineryNames != null && CultureSpecificWineryNames.ContainsKey(cultureName) ? CultureSpecificWineryNames[cultureName] : ProducerName;
        }

        [BsonIgnore]
        public string CultureAwareWineryName
        {
            get
            {
                var cultureName = CultureInfo.CurrentUICulture.Name;
                // Same lookup as SpecifiedCultureAwareWineryName, but the culture comes from the
                // thread's CurrentUICulture, so the result changes with the caller's UI culture.
                return cultureName != "en-US" && CultureSpecificWineryNames != null && CultureSpecificWineryNames.ContainsKey(cultureName) ? CultureSpecificWineryNames[cultureName] : ProducerName;
            }
        }

        public string SpecifiedCultureAwareCountry(string cultureName)
        {
            // en-US always returns Country, even when the table has an en-US entry; any other
            // culture needs an exact key, so fr-CA does not use an fr-FR or fr entry.
            return cultureName != "en-US" && CultureSpecificCountryNames != null && CultureSpecificCountryNames.ContainsKey(cultureName) ? CultureSpecificCountryNames[cultureName] : Country;
        }

        [BsonIgnore]
        public string CultureAwareCountry
        {
            get
            {
                var cultureName = CultureInfo.CurrentUICulture.Name;
                // Mirrors SpecifiedCultureAwareCountry, using CurrentUICulture.Name as the
                // culture.
                return cultureName != "en-US" && CultureSpecificCountryNames != null && CultureSpecificCountryNames.ContainsKey(cultureName) ? CultureSpecificCountryNames[cultureName] : Country;
            }
        }

        public string SpecifiedCultureAwareRegion(string cultureName)
        {
            // Falls back to the Region name field, not to RegionId.
            return cultureName != "en-US" && CultureSpecificRegionNames != null && CultureSpecificRegionNames.ContainsKey(cultureName) ? CultureSpecificRegionNames[cultureName] : Region;
        }

        [BsonIgnore]
        public string CultureAwareRegion
        {
            get
            {
                var cultureName = CultureInfo.CurrentUICulture.Name;
                return cultureName != "en-US" && CultureSpecificRegionNames != null && CultureSpecificRegionNames.ContainsKey(cultureName) ? CultureSpecificRegionNames[cultureName] : Region;
            }
        }

        public string SpecifiedCultureAwareSubRegion(string cultureName)
        {
            return cultureName != "en-US" && CultureSpecificSubregionNames != null && CultureSpecificSubregionNames.ContainsKey(cultureName) ? CultureSpecificSubregionNames[cultureName] : Subregion;
        }

        [BsonIgnore]
        public string CultureAwareSubRegion
        {
            get
            {
                var cultureName = CultureInfo.CurrentUICulture.Name;
                return cultureName != "en-US" && CultureSpecificSubregionNames != null && CultureSpecificSubregionNames.ContainsKey(cultureName) ? CultureSpecificSubregionNames[cultureName] : Subregion;
            }
        }

        public string SpecifiedCultureAwareAppellation(string cultureName)
        {
            // A null table is handled like a missing key and also returns Appellation.
            return cultureName != "en-US" && CultureSpecificAppelationNames != null && CultureSpecificAppelationNames.ContainsKey(cultureName) ? CultureSpecificAppelationNames[cultureName] : Appellation;
        }

        [BsonIgnore]
        public string CultureAwareAppellation
        {
            get
            {
                var cultureName = CultureInfo.CurrentUICulture.Name;
                return cultureName != "en-US" && CultureSpecificAppelationNames != null && CultureSpecificAppelationNames.ContainsKey(cultureName) ? CultureSpecificAppelationNames[cultureName] : Appellation;
            }
        }

        public override bool Equals(object obj)
        {
            if (obj is Winery)
            {
                var item = (Winery)obj;
                // Ids are compared as strings; a winery whose Id is null or differs from the
                // other's is unequal, so an unsaved winery does not equal even itself.
                return item.Id != null && item.Id.Equals(Id);
            }
            else
                return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Unsaved wineries all hash to -1, which agrees with Equals treating them as unequal.
            if (Id == null)
                return -1;
            else
                return Id.GetHashCode();
        }
    }
}
