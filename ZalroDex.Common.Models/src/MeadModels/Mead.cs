/*
 * Models a mead record for MongoDB on the shared Beverage base, with style pieces, dryness, honey,
 * hops, barrel aging, gravities and review-site links. Display names come from
 * CultureSpecificMeadNames; en-US, a null dictionary or a missing key fall back to MeadName.
 * Producer lists join the BeverageProducer name with slash-prefixed collaborators. Style names are
 * assembled from prefix, style, variation and optional extras. BsonIgnore properties are computed
 * and not stored, and equality rests on Id.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MongoDB.Bson.IO;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace ZalroDex.Common.Models.MeadModels
{
    [BsonIgnoreExtraElements]
    public class Mead : Beverage
    {
        /// <summary>
        /// Attributes is not initialized here and stays null until assigned.
        /// </summary>
        public Mead()
        {
            Collaborators = new List<BeverageProducer>();
            CultureSpecificMeadNames = new Dictionary<string, string>();
        }

        public override string BeverageName => MeadName;

        [Obsolete]
        public Meadery Meadery { get; set; }
        public string MeadName { get; set; }
        public MeadStyle MeadStyle { get; set; }
        public string StyleVariation { get; set; }
        public string StyleVariationPrefix { get; set; }
        public string Dryness { get; set; }
        public string BarrelAging { get; set; }
        public string HoneyUsed { get; set; }
        public string HopsUsed { get; set; }
        public double? OriginalGravity { get; set; }
        public double? FinalGravity { get; set; }
        public List<string> Attributes { get; set; }
        public string MeadUrl { get; set; }
        public Dictionary<string, string> CultureSpecificMeadNames { get; set; }
        public string RateBeerUrl { get; set; }
        public string BeerAdvocateUrl { get; set; }
        public string UntappdUrl { get; set; }

        [BsonIgnore]
        public override BeverageStyle BeverageStyle => MeadStyle;

        /// <summary>
        /// Needs BeverageProducer set, or it throws NullReferenceException, as do FullProducerList
        /// and SpecifiedCultureFullProducerList.
        /// </summary>
        [BsonIgnore]
        public string FullMeaderyList => BeverageProducer.CultureAwareBeverageProducerName + CollaboratorList;

        /// <summary>
        /// Slash-prefixes each collaborator's localized name: A and B give "/A/B", and an empty or
        /// null list gives "".
        /// </summary>
        public string SpecifiedCultureCollaboratorList(string cultureName)
        {
            return Collaborators != null
                ? Collaborators.Aggregate(string.Empty, (current, meadery) => current + "/" + meadery.SpecifiedCultureAwareBeverageProducerName(cultureName))
                : string.Empty;
        }

        [BsonIgnore]
        public override string ResolvedLogoImageUrl => !string.IsNullOrEmpty(LogoImageUrl) ? LogoImageUrl : BeverageProducer.LogoImageUrl;

        /// <summary>
        /// Adds barrel aging and then hops after the variation; Dryness and HoneyUsed are not part
        /// of it. Example: no prefix, style "Melomel", variation "Cherry" and BarrelAging "Rum"
        /// give "Melomel Cherry - Barrel Aged (Rum)".
        /// </summary>
        [BsonIgnore]
        public override string FullStyleName =>
            (StyleVariationPrefix + " ").TrimStart() +
            (MeadStyle != null ? MeadStyle.CultureAwareStyleName : "") + " " +
            StyleVariation +
            (!string.IsNullOrEmpty(BarrelAging) ? " - Barrel Aged (" + BarrelAging + ")" : "") +
            (!string.IsNullOrEmpty(HopsUsed) ? " - Hops (" + HopsUsed + ")" : "").Trim();

        /// <summary>
        /// Unlike the beer and kombucha versions, this keeps the barrel-aging suffix and drops only
        /// hops, so the example above yields the same string here.
        /// </summary>
        [BsonIgnore]
        public override string ExpandedStyleName =>
            (StyleVariationPrefix + " ").TrimStart() +
            (MeadStyle != null ? MeadStyle.CultureAwareStyleName : "") + " " +
            StyleVariation +
            (!string.IsNullOrEmpty(BarrelAging) ? " - Barrel Aged (" + BarrelAging + ")" : "").Trim();

        [BsonIgnore]
        public override int StyleColor => MeadStyle != null ? MeadStyle.Color : 0;

        [BsonIgnore]
        public override string CultureAwareBeverageName
        {
            get
            {
                var culture = CultureInfo.CurrentUICulture.Name;
                // Reads the thread's UI culture; en-US, a null dictionary or a missing key return
                // MeadName.
                return (culture == "en-US" || CultureSpecificMeadNames == null || !CultureSpecificMeadNames.ContainsKey(culture))
                    ? MeadName
                    : CultureSpecificMeadNames[culture];
            }
        }

        public override string SpecifiedCultureBeverageName(string cultureName)
        {
            return (cultureName == "en-US" || CultureSpecificMeadNames == null || !CultureSpecificMeadNames.ContainsKey(cultureName))
                    ? MeadName
                    : CultureSpecificMeadNames[cultureName];
        }

        public override string FullProducerList => BeverageProducer.CultureAwareBeverageProducerName + CollaboratorList;

        /// <summary>
        /// Producer name then the slash list, e.g. "X" with collaborators A and B gives "X/A/B".
        /// </summary>
        public override string SpecifiedCultureFullProducerList(string cultureName)
        {
            return BeverageProducer.SpecifiedCultureAwareBeverageProducerName(cultureName) + SpecifiedCultureCollaboratorList(cultureName);
        }

        /// <summary>
        /// Matches only a Mead with a non-null, equal Id; other types fall back to the base
        /// comparison, and the hash below is -1 without an Id.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is Mead)
            {
                var mead = (Mead)obj;
                return mead.Id != null && mead.Id.Equals(Id);
            }

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            if (Id == null) return -1;
            return Id.GetHashCode();
        }
    }
}
