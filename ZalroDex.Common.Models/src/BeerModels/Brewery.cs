/*
 * Beer producer record adding brewery names, a URL and a per-culture name dictionary to
 * BeverageProducer. Localized names come from CultureSpecificBreweryNames, looked up by the
 * current UI culture or by a given culture name. en-US, a null dictionary or a missing key fall
 * back to ProducerName. Equality and hashing depend only on Id.
 */
using ZalroDex.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;
using System.Collections.Generic;
using System.Globalization;

namespace ZalroDex.Common.Models.BeerModels
{
    [BsonIgnoreExtraElements]
    public class Brewery : BeverageProducer
    {
        public Brewery() : base()
        {
            CultureSpecificBreweryNames = new Dictionary<string, string>();
            CultureSpecificLocationNames = new Dictionary<string, string>();
        }

        public string BreweryName { get; set; }
        public string FullBreweryName { get; set; }
        public string BreweryUrl { get; set; }
        public Dictionary<string, string> CultureSpecificBreweryNames { get; set; }

        /// <summary>
        /// Built from the base ProducerName through the Simplify extension.
        /// </summary>
        [BsonIgnore]
        public override string SimplifiedProducerName => ProducerName.Simplify();

        [BsonIgnore]
        public string CultureAwareBreweryName
        {
            get
            {
                var culture = CultureInfo.CurrentUICulture.Name;
                // Falls back to ProducerName, so BreweryName and FullBreweryName never appear in
                // this result.
                return (culture == "en-US" || CultureSpecificBreweryNames == null || !CultureSpecificBreweryNames.ContainsKey(culture))
                    ? ProducerName
                    : CultureSpecificBreweryNames[culture];
            }
        }

        public string SpecifiedCultureAwareBreweryName(string cultureName)
        {
            return (cultureName == "en-US" || CultureSpecificBreweryNames == null || !CultureSpecificBreweryNames.ContainsKey(cultureName))
                    ? ProducerName
                    : CultureSpecificBreweryNames[cultureName];
        }

        /// <summary>
        /// A Brewery whose Id on the other side is null never matches; non-Brewery objects use the
        /// base comparison, and the hash below is -1 without an Id.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is Brewery)
            {
                var brewery = (Brewery)obj;
                return brewery.Id != null && brewery.Id.Equals(Id);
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
