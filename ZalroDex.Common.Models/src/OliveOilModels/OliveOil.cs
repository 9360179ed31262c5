/*
 * Models an olive oil record as a Beverage stored in MongoDB, with its name, style, per-culture
 * names and an obsolete OliveOilMaker property. Computed values are marked BsonIgnore and rebuilt
 * from stored fields: the style text, colour, localised name and logo fallback. The producer lists
 * read the inherited BeverageProducer and then append the Collaborators. Equality and hashing use
 * Id only.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MongoDB.Bson.Serialization.Attributes;

namespace ZalroDex.Common.Models.OliveOilModels
{
    [BsonIgnoreExtraElements]
    public class OliveOil : Beverage
    {
        public OliveOil()
        {
            // Collaborators and the name map start empty, so the collaborator and name lookups
            // work on a fresh instance. Attributes stays null.
            Collaborators = new List<BeverageProducer>();
            CultureSpecificKombuchaNames = new Dictionary<string, string>();
        }

        public override string BeverageName => OliveOilName;
        [Obsolete]
        public OliveOilMaker OliveOilMaker { get; set; }
        public string OliveOilName { get; set; }
        public OliveOilStyle OliveOilStyle { get; set; }
        public string StyleVariation { get; set; }
        public string StyleVariationPrefix { get; set; }
        public List<string> Attributes { get; set; }
        public string OliveOilUrl { get; set; }
        public Dictionary<string, string> CultureSpecificKombuchaNames { get; set; }

        #region Additional Models

        #region identifiers

        [BsonIgnore]
        public override BeverageStyle BeverageStyle => this.OliveOilStyle;

        #endregion

        [BsonIgnore]
        public string FullOliveOilMakerList => this.BeverageProducer.CultureAwareBeverageProducerName + CollaboratorList;

        #region calculated string properties

        /// <summary>
        /// Falls back to BeverageProducer's logo when this oil's own LogoImageUrl is null or empty.
        /// </summary>
        [BsonIgnore]
        public override string ResolvedLogoImageUrl =>
            !string.IsNullOrEmpty(LogoImageUrl) ? LogoImageUrl : this.BeverageProducer.LogoImageUrl;

        /// <summary>
        /// A null prefix contributes "" and a set prefix contributes itself plus a space. Example:
        /// prefix "Early", style "Fruity" and variation "Harvest" give "Early Fruity Harvest".
        /// </summary>
        [BsonIgnore]
        public override string FullStyleName =>
            ((this.StyleVariationPrefix + " ").TrimStart() + (this.OliveOilStyle != null ? this.OliveOilStyle.CultureAwareStyleName : "") +
            " " +
             this.StyleVariation).Trim();

        [BsonIgnore]
        public override string ExpandedStyleName =>
            ((this.StyleVariationPrefix + " ").TrimStart() + (this.OliveOilStyle != null ? this.OliveOilStyle.CultureAwareStyleName : "") +
            " " +
             this.StyleVariation).Trim();

        [BsonIgnore]
        public override int StyleColor => this.OliveOilStyle != null ? this.OliveOilStyle.Color : 0;

        [BsonIgnore]
        public override string CultureAwareBeverageName
        {
            get
            {
                var cultureName = CultureInfo.CurrentUICulture.Name;
                // A translation is used only for a culture other than en-US that has an entry in
                // the map. Otherwise the result is OliveOilName.
                return cultureName != "en-US" && CultureSpecificKombuchaNames != null &&
                       CultureSpecificKombuchaNames.ContainsKey(cultureName)
                    ? CultureSpecificKombuchaNames[cultureName]
                    : OliveOilName;
            }
        }

        /// <summary>
        /// Puts "/" before each collaborator's name for the given culture. Makers A and B give
        /// "/A/B", and a null or empty list gives "".
        /// </summary>
        public string SpecifiedCultureCollaboratorList(string cultureName)
        {
            return Collaborators != null ? Collaborators.Aggregate(string.Empty, (current, oliveOilMaker) => current + "/" + oliveOilMaker.SpecifiedCultureAwareBeverageProducerName(cultureName)) : string.Empty;
        }

        public override string SpecifiedCultureBeverageName(string cultureName)
        {
            return cultureName != "en-US" && CultureSpecificKombuchaNames != null &&
                   CultureSpecificKombuchaNames.ContainsKey(cultureName)
                ? CultureSpecificKombuchaNames[cultureName]
                : OliveOilName;
        }

        #endregion

        /// <summary>
        /// Uses the current BeverageProducer property, not the obsolete OliveOilMaker.
        /// </summary>
        public override string FullProducerList => this.BeverageProducer.CultureAwareBeverageProducerName + CollaboratorList;

        /// <summary>
        /// The producer's name in the given culture comes first, followed directly by the
        /// "/"-joined collaborators, for example "Main/A/B".
        /// </summary>
        public override string SpecifiedCultureFullProducerList(string cultureName)
        {
            return this.BeverageProducer.SpecifiedCultureAwareBeverageProducerName(cultureName) +
                   SpecifiedCultureCollaboratorList(cultureName);
        }

        #endregion //additional models

        /// <summary>
        /// Equal only to another OliveOil with a non-null, matching Id. Other types fall to
        /// base.Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is OliveOil oliveOil ? oliveOil.Id != null && oliveOil.Id.Equals(Id) : base.Equals(obj);
        }

        /// <summary>
        /// A null Id hashes to -1.
        /// </summary>
        public override int GetHashCode()
        {
            return Id == null ? -1 : Id.GetHashCode();
        }
    }
}
