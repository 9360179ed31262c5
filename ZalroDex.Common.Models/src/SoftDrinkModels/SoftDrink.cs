/*
 * SoftDrink maps a soft drink document onto the Beverage base, storing names, style and producer
 * links and deriving display strings from them. The BsonIgnore properties are computed on each
 * read and are not saved; they draw on SoftDrinkStyle, BeverageProducer and Collaborators. Names
 * resolve per culture through CultureSpecificSoftDrinkNames and fall back to SoftDrinkName.
 * Equality and hashing go by Id alone.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MongoDB.Bson.Serialization.Attributes;

namespace ZalroDex.Common.Models.SoftDrinkModels
{
    /// <summary>
    /// Soft drink on the shared Beverage base; names fall back to SoftDrinkName.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class SoftDrink : Beverage
    {
        /// <summary>
        /// Collaborators and the culture name map start empty rather than null, so collaborator
        /// lists and name lookups work on new instances.
        /// </summary>
        public SoftDrink()
        {
            Collaborators = new List<BeverageProducer>();
            CultureSpecificSoftDrinkNames = new Dictionary<string, string>();
        }

        public override string BeverageName => SoftDrinkName;
        [Obsolete]
        public SoftDrinkMaker SoftDrinkMaker { get; set; }
        public string SoftDrinkName { get; set; }
        public SoftDrinkStyle SoftDrinkStyle { get; set; }

        public string StyleVariation { get; set; }
        public string StyleVariationPrefix { get; set; }
        public string SugarType { get; set; }
        public List<string> Attributes { get; set; }
        public string SoftDrinkUrl { get; set; }
        public Dictionary<string, string> CultureSpecificSoftDrinkNames { get; set; }

        [BsonIgnore]
        public override BeverageStyle BeverageStyle => SoftDrinkStyle;

        /// <summary>
        /// Joins with no separator, e.g. "Maker/A". Throws if BeverageProducer is null.
        /// </summary>
        [BsonIgnore] 
        public string FullSoftDrinkMakerList => BeverageProducer.CultureAwareBeverageProducerName + CollaboratorList;

        /// <summary>
        /// The drink's own logo wins when non-empty; otherwise the producer's logo is used, which
        /// throws when BeverageProducer is null.
        /// </summary>
        [BsonIgnore]
        public override string ResolvedLogoImageUrl => !string.IsNullOrEmpty(LogoImageUrl) ? LogoImageUrl : BeverageProducer.LogoImageUrl;

        /// <summary>
        /// An empty char array in TrimStart trims whitespace. Null prefix gives "", so no leading
        /// space; prefix "Diet" with style "Cola" gives "Diet Cola".
        /// </summary>
        [BsonIgnore]
        public override string FullStyleName => (StyleVariationPrefix + " ").TrimStart() + $"{(SoftDrinkStyle != null ? SoftDrinkStyle.CultureAwareStyleName : "")} {StyleVariation}".Trim();

        /// <summary>
        /// Builds the same string as FullStyleName.
        /// </summary>
        [BsonIgnore]
        public override string ExpandedStyleName => (StyleVariationPrefix + " ").TrimStart() + $"{(SoftDrinkStyle != null ? SoftDrinkStyle.CultureAwareStyleName : "")} {StyleVariation}".Trim();
        
        /// <summary>
        /// Gives 0 when no style is set.
        /// </summary>
        [BsonIgnore]
        public override int StyleColor => SoftDrinkStyle != null ? SoftDrinkStyle.Color : 0;

        [BsonIgnore]
        public override string CultureAwareBeverageName
        {
            get
            {
                var cultureName = CultureInfo.CurrentUICulture.Name;
                // en-US always gets SoftDrinkName, even if the map holds an en-US entry; "fr-FR"
                // with an entry gets that entry, and a missing key falls back to SoftDrinkName.
                return cultureName != "en-US" && CultureSpecificSoftDrinkNames != null && CultureSpecificSoftDrinkNames.ContainsKey(cultureName) ? CultureSpecificSoftDrinkNames[cultureName] : SoftDrinkName;
            }
        }

        public string SpecifiedCultureCollaboratorList(string cultureName)
        {
            // Each collaborator is prefixed with "/", e.g. "/A/B".
            return Collaborators != null ? Collaborators.Aggregate(string.Empty, (current, softDrinkMaker) => current + "/" + softDrinkMaker.SpecifiedCultureAwareBeverageProducerName(cultureName)) : string.Empty;
        }

        public override string SpecifiedCultureBeverageName(string cultureName)
        {
            // Same rule as CultureAwareBeverageName, but with the caller's culture name instead of
            // the current UI culture.
            return cultureName != "en-US" && CultureSpecificSoftDrinkNames != null && CultureSpecificSoftDrinkNames.ContainsKey(cultureName) ? CultureSpecificSoftDrinkNames[cultureName] : SoftDrinkName;
        }

        /// <summary>
        /// Gives the same value as FullSoftDrinkMakerList and also throws when BeverageProducer is
        /// null.
        /// </summary>
        public override string FullProducerList => BeverageProducer.CultureAwareBeverageProducerName + CollaboratorList;

        public override string SpecifiedCultureFullProducerList(string cultureName)
        {
            // Producer "Main" with collaborators "/A/B" gives "Main/A/B".
            return BeverageProducer.SpecifiedCultureAwareBeverageProducerName(cultureName) + SpecifiedCultureCollaboratorList(cultureName);
        }

        public override bool Equals(object obj)
        {
            if (obj is SoftDrink)
            {
                var item = (SoftDrink)obj;
                // A null Id on the other SoftDrink gives false, so a SoftDrink with a null Id is
                // not equal even to itself; non-SoftDrink objects go to base.Equals.
                return item.Id != null && item.Id.Equals(Id);
            }
            else
                return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Every drink with a null Id hashes to -1.
            if (Id == null)
                return -1;
            else
                return Id.GetHashCode();
        }
    }
}
