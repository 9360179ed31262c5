/*
 * Models a sake record as a Beverage stored in MongoDB. It holds a style, an optional
 * SakeCategory, rice and yeast details, numeric measures and per-culture names, and keeps an
 * obsolete Kura property. The style text combines the category, the style, the variation and
 * optional details into one string. The producer lists read BeverageProducer and then append the
 * Collaborators. Computed values are marked BsonIgnore. Equality and hashing use Id only.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MongoDB.Bson.Serialization.Attributes;

namespace ZalroDex.Common.Models.SakeModels
{
    [BsonIgnoreExtraElements]
    public class Sake : Beverage
    {
        public Sake()
        {
            // Collaborators and the name map start empty. Attributes and SakeCategory stay null
            // until set.
            Collaborators = new List<BeverageProducer>();
            CultureSpecificSakeNames = new Dictionary<string, string>();
        }

        public override string BeverageName => SakeName;
        [Obsolete]
        public Kura Kura { get; set; }
        public string SakeName { get; set; }
        public SakeStyle SakeStyle { get; set; }
        public string StyleVariation { get; set; }
        public string StyleVariationPrefix { get; set; }
        public SakeCategory SakeCategory { get; set; }
        public int Smv { get; set; }
        public string Rice { get; set; }
        /// <summary>
        /// A value of 0 or below leaves the polish suffix out of FullStyleName.
        /// </summary>
        public int PolishPercent { get; set; }
        public double TotalAcidity { get; set; }
        public string YeastUsed { get; set; }
        public string BarrelAging { get; set; }
        public List<string> Attributes { get; set; }
        public string SakeUrl { get; set; }
        public Dictionary<string, string> CultureSpecificSakeNames { get; set; }

        #region Additional Models

        #region identifiers

        [BsonIgnore]
        public override BeverageStyle BeverageStyle => this.SakeStyle;

        #endregion

        [BsonIgnore]
        public string FullKuraList => this.BeverageProducer.CultureAwareBeverageProducerName + CollaboratorList;

        /// <summary>
        /// Puts "/" before each collaborator's name for the given culture. Makers A and B give
        /// "/A/B", and a null or empty list gives "".
        /// </summary>
        public string SpecifiedCultureCollaboratorList(string cultureName)
        {
            return Collaborators != null ? Collaborators.Aggregate(string.Empty, (current, kura) => current + "/" + kura.SpecifiedCultureAwareBeverageProducerName(cultureName)) : string.Empty;
        }

        /// <summary>
        /// Falls back to BeverageProducer's logo when this sake's own LogoImageUrl is null or
        /// empty.
        /// </summary>
        [BsonIgnore]
        public override string ResolvedLogoImageUrl =>
            !string.IsNullOrEmpty(LogoImageUrl) ? LogoImageUrl : this.BeverageProducer.LogoImageUrl;

        #region calculated string properties

        /// <summary>
        /// The category contributes its plain CategoryName plus a space, not a culture-aware name.
        /// Example: category "Junmai", style "Ginjo", variation "Nama", Rice "Yamada" and
        /// PolishPercent 50 give "Junmai Ginjo Nama - Rice (Yamada) - Polish (50%)".
        /// </summary>
        [BsonIgnore]
        public override string FullStyleName =>
            ((this.StyleVariationPrefix + " ").TrimStart() + (this.SakeCategory != null ? this.SakeCategory.CategoryName + " " : "") +
             (this.SakeStyle != null ? this.SakeStyle.CultureAwareStyleName : "") + " " +
             this.StyleVariation + (!string.IsNullOrEmpty(this.YeastUsed) ? " - Yeast (" + this.YeastUsed + ")" : "") +
             (!string.IsNullOrEmpty(this.Rice) ? " - Rice (" + this.Rice + ")" : "") + (this.PolishPercent > 0 ? " - Polish (" + this.PolishPercent + "%)" : "") +
             (!string.IsNullOrEmpty(this.BarrelAging) ? " - Barrel Aged (" + this.BarrelAging + ")" : "")).Trim();

        /// <summary>
        /// Uses the same leading text as FullStyleName but keeps only the barrel suffix, dropping
        /// the yeast, rice and polish details.
        /// </summary>
        [BsonIgnore]
        public override string ExpandedStyleName =>
            ((this.StyleVariationPrefix + " ").TrimStart() + (this.SakeCategory != null ? this.SakeCategory.CategoryName + " " : "") +
             (this.SakeStyle != null ? this.SakeStyle.CultureAwareStyleName : "") + " " +
             this.StyleVariation +
             (!string.IsNullOrEmpty(this.BarrelAging) ? " - Barrel Aged (" + this.BarrelAging + ")" : "")).Trim();

        [BsonIgnore]
        public override string CultureAwareBeverageName
        {
            get
            {
                var cultureName = CultureInfo.CurrentUICulture.Name;
                // A translation is used only for a culture other than en-US that has an entry in
                // the map. Otherwise the result is SakeName.
                return cultureName != "en-US" && CultureSpecificSakeNames != null &&
                       CultureSpecificSakeNames.ContainsKey(cultureName)
                    ? CultureSpecificSakeNames[cultureName]
                    : SakeName;
            }
        }

        /// <summary>
        /// Uses BeverageProducer like FullKuraList, not the obsolete Kura property.
        /// </summary>
        public override string FullProducerList => this.BeverageProducer.CultureAwareBeverageProducerName + CollaboratorList;

        [BsonIgnore]
        public override int StyleColor => this.SakeStyle?.Color ?? 0;

        public override string SpecifiedCultureBeverageName(string cultureName)
        {
            return cultureName != "en-US" && CultureSpecificSakeNames != null &&
                   CultureSpecificSakeNames.ContainsKey(cultureName)
                ? CultureSpecificSakeNames[cultureName]
                : SakeName;
        }

        /// <summary>
        /// The producer's name in the given culture comes first, followed directly by the
        /// "/"-joined collaborators, for example "Main/A/B".
        /// </summary>
        public override string SpecifiedCultureFullProducerList(string cultureName)
        {
            return this.BeverageProducer.SpecifiedCultureAwareBeverageProducerName(cultureName) +
                   SpecifiedCultureCollaboratorList(cultureName);
        }
        #endregion

        #endregion //additional models

        /// <summary>
        /// Equal only to another Sake with a non-null, matching Id.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is Sake sake ? sake.Id != null && sake.Id.Equals(Id) : base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return Id == null ? -1 : Id.GetHashCode();
        }
    }
}
