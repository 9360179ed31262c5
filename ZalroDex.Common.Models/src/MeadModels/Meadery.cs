/*
 * Mead producer record on BeverageProducer with its own name, URL and per-culture name dictionary.
 * Localized names come from CultureSpecificMeaderyNames, looked up by the current UI culture or a
 * given culture. en-US, a null dictionary or a missing key fall back to ProducerName. Equality and
 * hashing use Id only.
 */
using System.Collections.Generic;
using ZalroDex.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;
using System.Globalization;

namespace ZalroDex.Common.Models.MeadModels
{
    [BsonIgnoreExtraElements]
    public class Meadery : BeverageProducer
    {
        public Meadery() : base()
        {
            CultureSpecificMeaderyNames = new Dictionary<string, string>();
            CultureSpecificLocationNames = new Dictionary<string, string>();
        }

        public string MeaderyName { get; set; }
        public string MeaderyUrl { get; set; }
        public Dictionary<string, string> CultureSpecificMeaderyNames { get; set; }

        /// <summary>
        /// Built from MeaderyName, while the localized names below fall back to ProducerName, so
        /// the two read different fields.
        /// </summary>
        [BsonIgnore]
        public override string SimplifiedProducerName => MeaderyName.Simplify();

        [BsonIgnore]
        public string CultureAwareMeaderyName
        {
            get
            {
                var culture = CultureInfo.CurrentUICulture.Name;
                return (culture == "en-US" || CultureSpecificMeaderyNames == null || !CultureSpecificMeaderyNames.ContainsKey(culture))
                    ? ProducerName
                    : CultureSpecificMeaderyNames[culture];
            }
        }

        public string SpecifiedCultureAwareMeaderyName(string cultureName)
        {
            return (cultureName == "en-US" || CultureSpecificMeaderyNames == null || !CultureSpecificMeaderyNames.ContainsKey(cultureName))
                    ? ProducerName
                    : CultureSpecificMeaderyNames[cultureName];
        }

        /// <summary>
        /// A Meadery whose Id on the other side is null never matches; other types use the base
        /// comparison, and the hash below is -1 without an Id.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is Meadery)
            {
                var meadery = (Meadery)obj;
                return meadery.Id != null && meadery.Id.Equals(Id);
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
