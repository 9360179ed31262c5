/*
 * Kombucha producer record on BeverageProducer with its own name, URL and per-culture name
 * dictionary. Localized names come from CultureSpecificKombuchaMakerNames, looked up by the
 * current UI culture or a given culture. en-US, a null dictionary or a missing key fall back to
 * ProducerName. Equality and hashing use Id only.
 */
using System.Collections.Generic;
using ZalroDex.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;
using System.Globalization;

namespace ZalroDex.Common.Models.KombuchaModels
{
    [BsonIgnoreExtraElements]
    public class KombuchaMaker : BeverageProducer
    {
        public KombuchaMaker() : base()
        {
            CultureSpecificKombuchaMakerNames = new Dictionary<string, string>();
            CultureSpecificLocationNames = new Dictionary<string, string>();
        }

        public string KombuchaMakerName { get; set; }
        public string KombuchaMakerUrl { get; set; }
        public Dictionary<string, string> CultureSpecificKombuchaMakerNames { get; set; }

        /// <summary>
        /// Built from KombuchaMakerName, while the localized names below fall back to ProducerName.
        /// The two results therefore differ whenever those fields hold different text.
        /// </summary>
        [BsonIgnore]
        public override string SimplifiedProducerName => KombuchaMakerName.Simplify();

        [BsonIgnore]
        public string CultureAwareKombuchaMakerName
        {
            get
            {
                var culture = CultureInfo.CurrentUICulture.Name;
                return (culture == "en-US" || CultureSpecificKombuchaMakerNames == null || !CultureSpecificKombuchaMakerNames.ContainsKey(culture))
                    ? ProducerName
                    : CultureSpecificKombuchaMakerNames[culture];
            }
        }

        public string SpecifiedCultureAwareKombuchaMakerName(string cultureName)
        {
            return (cultureName == "en-US" || CultureSpecificKombuchaMakerNames == null || !CultureSpecificKombuchaMakerNames.ContainsKey(cultureName))
                    ? ProducerName
                    : CultureSpecificKombuchaMakerNames[cultureName];
        }

        /// <summary>
        /// The other maker's Id must be non-null and equal; other types use the base comparison,
        /// and the hash below is -1 when Id is null.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is KombuchaMaker)
            {
                var maker = (KombuchaMaker)obj;
                return maker.Id != null && maker.Id.Equals(Id);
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
