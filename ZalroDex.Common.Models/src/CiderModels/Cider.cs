/*
 * Models a cider record as a Beverage stored in MongoDB, holding its style, fruit makeup, brewing
 * measurements and links alongside per-culture names. The obsolete Cidery property sits next to
 * the inherited BeverageProducer. Each computed producer list here reads BeverageProducer and then
 * appends the Collaborators. Computed style, colour and name values are BsonIgnore and rebuilt
 * from stored fields. The localised name falls back to CiderName for en-US or for an unmapped
 * culture. Equality and hashing use Id only.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MongoDB.Bson.Serialization.Attributes;

namespace ZalroDex.Common.Models.CiderModels
{
    [BsonIgnoreExtraElements]
    public class Cider : Beverage
    {
        public Cider()
        {
            // A new cider starts with an empty collaborator list, an empty name map, and BaseFruit
            // set to a single entry, "Apple" with the value 1. Attributes is left null.
            Collaborators = new List<BeverageProducer>();
            CultureSpecificCiderNames = new Dictionary<string, string>();
            BaseFruit = new Dictionary<string, double> { { "Apple", 1 } };
        }

        public override string BeverageName => CiderName;
        [Obsolete]
        public Cidery Cidery { get; set; }
        public string CiderName { get; set; }
        public CiderStyle CiderStyle { get; set; }
        public string StyleVariation { get; set; }
        public string StyleVariationPrefix { get; set; }
        public string Dryness { get; set; }
        /// <summary>
        /// Maps a fruit name to a double value. The constructor default holds the single pair Apple
        /// → 1.
        /// </summary>
        public Dictionary<string, double> BaseFruit { get; set; }
 
        public string BarrelAging { get; set; }
        public string HopsUsed { get; set; }
        public string YeastUsed { get; set; }
        public double? Ibu { get; set; }
        public double? OriginalGravity { get; set; }
        public double? FinalGravity { get; set; }
        public double? pH { get; set; }
        public List<string> Attributes { get; set; }
        public string CiderUrl { get; set; }
        public Dictionary<string, string> CultureSpecificCiderNames { get; set; }
        public string RateBeerUrl { get; set; }
        public string BeerAdvocateUrl { get; set; }
        public string UntappdUrl { get; set; }

        #region Additional Models

        #region identifiers

        [BsonIgnore]
        public override BeverageStyle BeverageStyle => this.CiderStyle;

        #endregion

        [BsonIgnore]
        public string FullCideryList => this.BeverageProducer.CultureAwareBeverageProducerName + CollaboratorList;

        /// <summary>
        /// Joins the collaborator names for the given culture, each preceded by "/". Two
        /// collaborators A and B give "/A/B", and a null or empty list gives "".
        /// </summary>
        public string SpecifiedCultureCollaboratorList(string cultureName)
        {
            return Collaborators != null ? Collaborators.Aggregate(string.Empty, (current, cidery) => current + "/" + cidery.SpecifiedCultureAwareBeverageProducerName(cultureName)) : string.Empty;
        }

        /// <summary>
        /// Falls back to the producer's logo when this cider's own LogoImageUrl is null or empty.
        /// </summary>
        [BsonIgnore]
        public override string ResolvedLogoImageUrl =>
            !string.IsNullOrEmpty(LogoImageUrl) ? LogoImageUrl : this.BeverageProducer.LogoImageUrl;

        #region calculated string properties

        /// <summary>
        /// Extends the ExpandedStyleName text with optional barrel and hops suffixes. Example:
        /// style "Dry", variation "Still", BarrelAging "Oak" and HopsUsed null give "Dry Still -
        /// Barrel Aged (Oak)".
        /// </summary>
        [BsonIgnore]
        public override string FullStyleName =>
            ((this.StyleVariationPrefix + " ").TrimStart() + (this.CiderStyle != null ? this.CiderStyle.CultureAwareStyleName : "") + " " +
            this.StyleVariation + (!string.IsNullOrEmpty(this.BarrelAging) ? " - Barrel Aged (" + this.BarrelAging + ")" : "") + (!string.IsNullOrEmpty(this.HopsUsed) ? " - Hops (" + this.HopsUsed + ")" : "")).Trim();

        /// <summary>
        /// Uses the same leading text as FullStyleName, but without the barrel and hops suffixes.
        /// </summary>
        [BsonIgnore]
        public override string ExpandedStyleName =>
            ((this.StyleVariationPrefix + " ").TrimStart() + (this.CiderStyle != null ? this.CiderStyle.CultureAwareStyleName : "") +
            " " + this.StyleVariation).Trim();

        [BsonIgnore]
        public override string CultureAwareBeverageName
        {
            get
            {
                var cultureName = CultureInfo.CurrentUICulture.Name;
                // A translation is used only for a culture other than en-US that has an entry in
                // the map. Otherwise the result is CiderName.
                return cultureName != "en-US" && CultureSpecificCiderNames != null &&
                       CultureSpecificCiderNames.ContainsKey(cultureName)
                    ? CultureSpecificCiderNames[cultureName]
                    : CiderName;
            }
        }

        public override string FullProducerList => this.BeverageProducer.CultureAwareBeverageProducerName + CollaboratorList;

        [BsonIgnore]
        public override int StyleColor
        {
            // Returns 0 when no style is set.
            get { return this.CiderStyle != null ? this.CiderStyle.Color : 0; }
        }

        public override string SpecifiedCultureBeverageName(string cultureName)
        {
            return cultureName != "en-US" && CultureSpecificCiderNames != null &&
                   CultureSpecificCiderNames.ContainsKey(cultureName)
                ? CultureSpecificCiderNames[cultureName]
                : CiderName;
        }

        /// <summary>
        /// Uses BeverageProducer, not the obsolete Cidery, followed by the collaborators joined
        /// with "/" in the given culture.
        /// </summary>
        public override string SpecifiedCultureFullProducerList(string cultureName)
        {
            return this.BeverageProducer.SpecifiedCultureAwareBeverageProducerName(cultureName) +
                   SpecifiedCultureCollaboratorList(cultureName);
        }
        #endregion

        #endregion //additional models

        /// <summary>
        /// Equal only to another Cider with a non-null, matching Id. A null Id on either side gives
        /// false.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is Cider cider ? cider.Id != null && cider.Id.Equals(Id) : base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return Id == null ? -1 : Id.GetHashCode();
        }
    }
}
