/*
 * Models a kombucha record for MongoDB on the shared Beverage base, with style pieces and brewing
 * details such as tea, sugar, fermentation duration and yeast. Display names come from
 * CultureSpecificKombuchaNames; en-US, a null dictionary or a missing key fall back to
 * KombuchaName. Producer lists join the BeverageProducer name with slash-prefixed collaborators.
 * Style names are assembled from prefix, style, variation and optional details. BsonIgnore
 * properties are computed and not stored, and equality rests on Id.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MongoDB.Bson.IO;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace ZalroDex.Common.Models.KombuchaModels
{
    [BsonIgnoreExtraElements]
    public class Kombucha : Beverage
    {
        /// <summary>
        /// Only Collaborators and the name dictionary start non-null; Attributes stays null until
        /// assigned.
        /// </summary>
        public Kombucha()
        {
            Collaborators = new List<BeverageProducer>();
            CultureSpecificKombuchaNames = new Dictionary<string, string>();
        }

        public override string BeverageName => KombuchaName;

        /// <summary>
        /// Obsolete makes any use a compiler warning; the producer strings in this class read
        /// BeverageProducer instead.
        /// </summary>
        [Obsolete]
        public KombuchaMaker KombuchaMaker { get; set; }
        public string KombuchaName { get; set; }
        public KombuchaStyle KombuchaStyle { get; set; }
        public string StylePrefix { get; set; }
        public string StyleVariation { get; set; }
        public string StyleVariationPrefix { get; set; }
        public string TeaUsed { get; set; }
        public string SugarType { get; set; }
        public string FermentationDuration { get; set; }
        public string YeastUsed { get; set; }
        public double? pH { get; set; }
        public List<string> Attributes { get; set; }
        public string KombuchaUrl { get; set; }
        public Dictionary<string, string> CultureSpecificKombuchaNames { get; set; }

        [BsonIgnore]
        public override BeverageStyle BeverageStyle => KombuchaStyle;

        /// <summary>
        /// Requires BeverageProducer to be set, or it throws NullReferenceException; the same holds
        /// for FullProducerList and SpecifiedCultureFullProducerList.
        /// </summary>
        [BsonIgnore]
        public string FullKombuchaMakerList => BeverageProducer.CultureAwareBeverageProducerName + CollaboratorList;

        [BsonIgnore]
        public override string ResolvedLogoImageUrl => !string.IsNullOrEmpty(LogoImageUrl) ? LogoImageUrl : BeverageProducer.LogoImageUrl;

        /// <summary>
        /// Details follow in the order fermentation, yeast, tea, sugar. Example: no prefix, style
        /// "Jun", variation "Ginger" and TeaUsed "Green" give "Jun Ginger - Tea (Green)".
        /// </summary>
        [BsonIgnore]
        public override string FullStyleName =>
            (StyleVariationPrefix + " ").TrimStart() +
            (KombuchaStyle != null ? KombuchaStyle.CultureAwareStyleName : "") + " " +
            StyleVariation +
            (!string.IsNullOrEmpty(FermentationDuration) ? " - Fermentation Duration (" + FermentationDuration + ")" : "") +
            (!string.IsNullOrEmpty(YeastUsed) ? " - Yeast (" + YeastUsed + ")" : "") +
            (!string.IsNullOrEmpty(TeaUsed) ? " - Tea (" + TeaUsed + ")" : "") +
            (!string.IsNullOrEmpty(SugarType) ? " - Sugar (" + SugarType + ")" : "").Trim();

        /// <summary>
        /// Example: prefix "Wild", style "Jun" and no variation give "Wild Jun", since the space
        /// before a null variation is trimmed; the brewing details are left out.
        /// </summary>
        [BsonIgnore]
        public override string ExpandedStyleName =>
            (StyleVariationPrefix + " ").TrimStart() +
            (KombuchaStyle != null ? KombuchaStyle.CultureAwareStyleName : "") +
            (" " + StyleVariation).TrimEnd();

        [BsonIgnore]
        public override int StyleColor => KombuchaStyle != null ? KombuchaStyle.Color : 0;

        [BsonIgnore]
        public override string CultureAwareBeverageName
        {
            get
            {
                var culture = CultureInfo.CurrentUICulture.Name;
                return (culture == "en-US" || CultureSpecificKombuchaNames == null || !CultureSpecificKombuchaNames.ContainsKey(culture))
                    ? KombuchaName
                    : CultureSpecificKombuchaNames[culture];
            }
        }

        /// <summary>
        /// Prefixes each collaborator's localized name with a slash: A and B give "/A/B", and an
        /// empty or null list gives "".
        /// </summary>
        public string SpecifiedCultureCollaboratorList(string cultureName)
        {
            return Collaborators != null
                ? Collaborators.Aggregate(string.Empty, (current, kombuchaMaker) => current + "/" + kombuchaMaker.SpecifiedCultureAwareBeverageProducerName(cultureName))
                : string.Empty;
        }

        /// <summary>
        /// Does the same lookup as CultureAwareBeverageName for an explicit culture, with the same
        /// en-US and missing-key fallback to KombuchaName.
        /// </summary>
        public override string SpecifiedCultureBeverageName(string cultureName)
        {
            return (cultureName == "en-US" || CultureSpecificKombuchaNames == null || !CultureSpecificKombuchaNames.ContainsKey(cultureName))
                    ? KombuchaName
                    : CultureSpecificKombuchaNames[cultureName];
        }

        public override string FullProducerList => BeverageProducer.CultureAwareBeverageProducerName + CollaboratorList;

        public override string SpecifiedCultureFullProducerList(string cultureName)
        {
            return BeverageProducer.SpecifiedCultureAwareBeverageProducerName(cultureName) + SpecifiedCultureCollaboratorList(cultureName);
        }

        /// <summary>
        /// Equal only to a Kombucha whose Id is non-null and matches; other types go to the base
        /// comparison, and GetHashCode below returns -1 for a null Id.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is Kombucha)
            {
                var kombucha = (Kombucha)obj;
                return kombucha.Id != null && kombucha.Id.Equals(Id);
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
