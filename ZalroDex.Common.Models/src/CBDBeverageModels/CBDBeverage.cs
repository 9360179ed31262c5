/*
 * Models a CBD drink as a Beverage, mapping the base type's name, style and producer members onto
 * CBD-specific fields. Localised names come from a dictionary keyed by exact culture name, and
 * en-US always gets the base name. Computed members carry BsonIgnore so only source fields are
 * stored; equality goes by Id.
 */
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalroDex.Common.Models.CBDBeverageModels
{
    [BsonIgnoreExtraElements]
    public class CBDBeverage : Beverage
    {
        /// <summary>
        /// Starts both collections empty, so a new beverage has no collaborators and no localised
        /// names.
        /// </summary>
        public CBDBeverage()
        {
            Collaborators = new List<BeverageProducer>();
            CultureSpecificCBDBeverageNames = new Dictionary<string, string>();
        }

        /// <summary>
        /// Get-only, so the base name always mirrors CBDBeverageName.
        /// </summary>
        public override string BeverageName { get => CBDBeverageName; }

        [Obsolete]
        public CBDBeverageMaker CBDBeverageMaker { get; set; }
        public string CBDBeverageName { get; set; }

        public string BatchId { get; set; }

        public DateTime? BatchDate { get; set; }

        public CBDBeverageStyle CBDBeverageStyle { get; set; }
        public string StyleVariationPrefix { get; set; }
        public string StyleVariation { get; set; }
        public string CBDType { get; set; }
        public double? CBDAmount { get; set; }
        public double? SugarAmount { get; set; }
        public List<string> Attributes { get; set; }
        public string CBDBeverageUrl { get; set; }
        public Dictionary<string, string> CultureSpecificCBDBeverageNames { get; set; }
        public string RateBeerUrl { get; set; }
        public string BeerAdvocateUrl { get; set; }
        public string UntappdUrl { get; set; }

        [BsonIgnore]
        public string CultureAwareCBDBeverageName
        {
            get
            {
                // The lookup uses the full UI culture name with no fallback: under de-AT, an entry
                // stored for de-DE is not used and CBDBeverageName is returned.
                var culture = System.Globalization.CultureInfo.CurrentUICulture.Name;
                if (culture != "en-US" &&
                    CultureSpecificCBDBeverageNames != null &&
                    CultureSpecificCBDBeverageNames.ContainsKey(culture))
                {
                    return CultureSpecificCBDBeverageNames[culture];
                }
                return CBDBeverageName;
            }
        }

        /// <summary>
        /// Same rule for a caller-chosen culture; en-US always yields CBDBeverageName.
        /// </summary>
        public string SpecifiedCultureCBDBeverageName(string cultureName)
        {
            if (cultureName != "en-US" &&
                CultureSpecificCBDBeverageNames != null &&
                CultureSpecificCBDBeverageNames.ContainsKey(cultureName))
            {
                return CultureSpecificCBDBeverageNames[cultureName];
            }
            return CBDBeverageName;
        }

        public string SpecifiedCultureCollaboratorList(string cultureName)
        {
            // Prefixes each collaborator with a slash: A and B give /A/B, and none give an empty
            // string, so the result appends directly after the main producer name.
            return Collaborators != null ? Collaborators.Aggregate(string.Empty, (current, cbdBeverageMake) => current + "/" + cbdBeverageMake.SpecifiedCultureAwareBeverageProducerName(cultureName)) : string.Empty;
        }

        [BsonIgnore]
        public string FullCBDBeverageMakerList { get => BeverageProducer.CultureAwareBeverageProducerName + CollaboratorList; }

        public string SpecifiedCultureFullBreweryList(string cultureName)
        {
            // With producer P and collaborators A and B for the culture, this yields P/A/B.
            return BeverageProducer.SpecifiedCultureAwareBeverageProducerName(cultureName) + SpecifiedCultureCollaboratorList(cultureName);
        }

        /// <summary>
        /// Hidden from JSON and BSON, so the style is written once, under CBDBeverageStyle.
        /// </summary>
        [JsonIgnore]
        [BsonIgnore]
        public override BeverageStyle BeverageStyle => CBDBeverageStyle;

        [BsonIgnore]
        public override string CultureAwareBeverageName => CultureAwareCBDBeverageName;

        public override string SpecifiedCultureBeverageName(string cultureName)
        {
            if (cultureName != "en-US" &&
                CultureSpecificCBDBeverageNames != null &&
                CultureSpecificCBDBeverageNames.ContainsKey(cultureName))
            {
                return CultureSpecificCBDBeverageNames[cultureName];
            }
            return CBDBeverageName;
        }
        [BsonIgnore]
        public override string FullProducerList => BeverageProducer.CultureAwareBeverageProducerName + CollaboratorList;
        public override string SpecifiedCultureFullProducerList(string cultureName)
        {
            return BeverageProducer.SpecifiedCultureAwareBeverageProducerName(cultureName) + SpecifiedCultureCollaboratorList(cultureName);
        }
        /// <summary>
        /// Prefers the beverage's own logo; a null or empty LogoImageUrl falls back to the
        /// producer's logo.
        /// </summary>
        [BsonIgnore]
        public override string ResolvedLogoImageUrl { get
            { return !string.IsNullOrEmpty(LogoImageUrl) ? LogoImageUrl : BeverageProducer.LogoImageUrl; } }

        /// <summary>
        /// Missing parts drop out: prefix Sparkling, style Tonic and variation Lite give Sparkling
        /// Tonic Lite, while the style alone gives just Tonic.
        /// </summary>
        [BsonIgnore]
        public override string FullStyleName { get => (StyleVariationPrefix + " ").TrimStart() + (CBDBeverageStyle != null ? CBDBeverageStyle.CultureAwareStyleName : "") + (" " + StyleVariation).TrimEnd(); }

        //CBDBeverage overwrite
        [BsonIgnore]
        public override string ExpandedStyleName { get => (StyleVariationPrefix + " ").TrimStart() + (CBDBeverageStyle != null ? CBDBeverageStyle.CultureAwareStyleName : "") + (" " + StyleVariation).TrimEnd(); }

        /// <summary>
        /// Returns 0 when no style is set.
        /// </summary>
        [BsonIgnore]
        public override int StyleColor { get => CBDBeverageStyle != null ? CBDBeverageStyle.Color : 0; }

        /// <summary>
        /// Equal only when the other CBDBeverage has a non-null Id matching this one, so two
        /// unsaved beverages never match; other types use the base comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is CBDBeverage)
            {
                CBDBeverage al = (CBDBeverage)obj;
                return al.Id != null && al.Id.Equals(Id);
            }
            return base.Equals(obj);
        }
        public override int GetHashCode()
        {
            // Hashes by Id to agree with Equals; every null-Id beverage shares -1.
            if (Id as string == null) return -1;
            else return Id.GetHashCode();
        }
    }
}
