/*
 * Models a balsamic vinegar record stored in MongoDB as a Beverage subtype, adding its own name,
 * style, maker and per-culture names. Computed display values such as the style names, the colour,
 * the localised name and the producer lists are marked BsonIgnore, so they are rebuilt from stored
 * fields on each read rather than saved. Localised lookups read CultureInfo.CurrentUICulture or
 * take an explicit culture name, and fall back to BalsamicVinegarName. Equals and GetHashCode
 * compare by Id alone.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MongoDB.Bson.Serialization.Attributes;

namespace ZalroDex.Common.Models.BalsamicVinegarModels
{
    /// <summary>
    /// Fields in a stored document that this class lacks are skipped during deserialisation instead
    /// of failing it.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class BalsamicVinegar : Beverage
    {
        /// <summary>
        /// Collaborators and the culture-name map start empty, so the collaborator and name lookups
        /// work on a fresh instance. Attributes is left null.
        /// </summary>
        public BalsamicVinegar()
        {
            Collaborators = new List<BeverageProducer>();
            CultureSpecificKombuchaNames = new Dictionary<string, string>();
        }

        public override string BeverageName => BalsamicVinegarName;

        public BalsamicVinegarMaker BalsamicVinegarMaker { get; set; }
        public string BalsamicVinegarName { get; set; }
        public BalsamicVinegarStyle BalsamicVinegarStyle { get; set; }
        public string StyleVariation { get; set; }
        public string StyleVariationPrefix { get; set; }
        public List<string> Attributes { get; set; }
        public string BalsamicVinegarUrl { get; set; }
        public Dictionary<string, string> CultureSpecificKombuchaNames { get; set; }

        #region Additional Models

        #region identifiers

        [BsonIgnore]
        public override BeverageStyle BeverageStyle => this.BalsamicVinegarStyle;

        #endregion

        [BsonIgnore]
        public string FullBalsamicVinegarMakerList => this.BeverageProducer.CultureAwareBeverageProducerName + CollaboratorList;

        #region calculated string properties

        [BsonIgnore]
        public override string ResolvedLogoImageUrl =>
            !string.IsNullOrEmpty(LogoImageUrl) ? LogoImageUrl : this.BeverageProducer.LogoImageUrl;

        /// <summary>
        /// A null or empty prefix becomes "" because its lone space is trimmed away, while a set
        /// prefix keeps its trailing space. Example: prefix "Aged", style "Traditional" and
        /// variation null give "Aged Traditional ", which the final Trim turns into "Aged
        /// Traditional".
        /// </summary>
        [BsonIgnore]
        public override string FullStyleName =>
            ((this.StyleVariationPrefix + " ").TrimStart() + (this.BalsamicVinegarStyle != null ? this.BalsamicVinegarStyle.CultureAwareStyleName : "") +
            " " +
             this.StyleVariation).Trim();

        [BsonIgnore]
        public override string ExpandedStyleName =>
            ((this.StyleVariationPrefix + " ").TrimStart() + (this.BalsamicVinegarStyle != null ? this.BalsamicVinegarStyle.CultureAwareStyleName : "") +
            " " +
             this.StyleVariation).Trim();

        [BsonIgnore]
        public override int StyleColor => this.BalsamicVinegarStyle != null ? this.BalsamicVinegarStyle.Color : 0;

        [BsonIgnore]
        public override string CultureAwareBeverageName
        {
            get
            {
                var cultureName = CultureInfo.CurrentUICulture.Name;
                // The en-US culture always gets BalsamicVinegarName, and so does any culture with
                // no entry in the map.
                return cultureName != "en-US" && CultureSpecificKombuchaNames != null &&
                       CultureSpecificKombuchaNames.ContainsKey(cultureName)
                    ? CultureSpecificKombuchaNames[cultureName]
                    : BalsamicVinegarName;
            }
        }

        /// <summary>
        /// Each collaborator name is prefixed with "/", so makers A and B give "/A/B". An empty
        /// list and a null list both give "". Callers append the result directly after the main
        /// producer name.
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
                : BalsamicVinegarName;
        }

        #endregion

        /// <summary>
        /// Reads BalsamicVinegarMaker rather than BeverageProducer, which
        /// FullBalsamicVinegarMakerList uses, so the two results differ when those properties hold
        /// different producers.
        /// </summary>
        public override string FullProducerList => this.BalsamicVinegarMaker.CultureAwareBeverageProducerName + CollaboratorList;

        public override string SpecifiedCultureFullProducerList(string cultureName)
        {
            return this.BalsamicVinegarMaker.SpecifiedCultureAwareBeverageProducerName(cultureName) +
                   SpecifiedCultureCollaboratorList(cultureName);
        }

        #endregion //additional models

        /// <summary>
        /// Two instances are equal only when the other's Id is non-null and matches this Id, so
        /// objects without an Id never equal each other. An argument of any other type goes to
        /// base.Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is BalsamicVinegar balsamicVinegar ? balsamicVinegar.Id != null && balsamicVinegar.Id.Equals(Id) : base.Equals(obj);
        }

        /// <summary>
        /// Every instance with a null Id hashes to -1, which keeps hashing consistent with the
        /// Id-only equality.
        /// </summary>
        public override int GetHashCode()
        {
            return Id == null ? -1 : Id.GetHashCode();
        }
    }
}
