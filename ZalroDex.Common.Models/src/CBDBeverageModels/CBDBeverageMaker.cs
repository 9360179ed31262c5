/*
 * A BeverageProducer subtype for CBD drink makers, stored in MongoDB, whose simplified and
 * localised names derive from CBDBeverageMakerName. Per-culture names come from a dictionary keyed
 * by exact culture name, with en-US always using the base name. Equality and hashing go by Id
 * alone.
 */
using MongoDB.Bson.Serialization.Attributes;
using System.Collections.Generic;
using ZalroDex.Common.Utilities;

namespace ZalroDex.Common.Models.CBDBeverageModels
{
    [BsonIgnoreExtraElements]
    public class CBDBeverageMaker : BeverageProducer
    {
        /// <summary>
        /// Starts both name dictionaries empty, so culture lookups fall through to the base name
        /// until entries are added.
        /// </summary>
        public CBDBeverageMaker()
        {
            CultureSpecificCBDBeverageMakerNames = new Dictionary<string, string>();
            CultureSpecificLocationNames = new Dictionary<string, string>();
        }

        public string CBDBeverageMakerName { get; set; }
        public string FullHCBDBeverageMakerName { get; set; }
        public string CBDBeverageMakerUrl { get; set; }
        public Dictionary<string, string> CultureSpecificCBDBeverageMakerNames { get; set; }

        /// <summary>
        /// Computed on each read from CBDBeverageMakerName and not stored.
        /// </summary>
        [BsonIgnore]
        public override string SimplifiedProducerName => CBDBeverageMakerName.Simplify();

        [BsonIgnore]
        public string CultureAwareCBDBeverageMakerName
        {
            get
            {
                // There is no fallback between related cultures: fr-CA does not pick up an fr-FR
                // entry.
                var culture = System.Globalization.CultureInfo.CurrentUICulture.Name;
                if (culture != "en-US" &&
                    CultureSpecificCBDBeverageMakerNames != null &&
                    CultureSpecificCBDBeverageMakerNames.ContainsKey(culture))
                {
                    return CultureSpecificCBDBeverageMakerNames[culture];
                }
                return CBDBeverageMakerName;
            }
        }

        public string SpecifiedCultureAwareCBDBeverageMakerName(string cultureName)
        {
            // en-US skips the dictionary even when it holds an en-US entry.
            if (cultureName != "en-US" &&
                CultureSpecificCBDBeverageMakerNames != null &&
                CultureSpecificCBDBeverageMakerNames.ContainsKey(cultureName))
            {
                return CultureSpecificCBDBeverageMakerNames[cultureName];
            }
            return CBDBeverageMakerName;
        }
        /// <summary>
        /// Two makers match only on equal non-null Ids; other types use the base comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is CBDBeverageMaker)
            {
                CBDBeverageMaker al = (CBDBeverageMaker)obj;
                return al.Id != null && al.Id.Equals(Id);
            }
            return base.Equals(obj);
        }
        public override int GetHashCode()
        {
            if (Id as string == null) return -1;
            else return Id.GetHashCode();
        }
    }
}
