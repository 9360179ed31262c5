/*
 * Represents a coffee producer. It adds a name, a URL and a culture-keyed name map to
 * BeverageProducer, and both culture maps start empty in the constructor. The culture-aware name
 * takes an entry from CultureSpecificCoffeeProducerNames for any culture other than en-US that has
 * one, and otherwise uses the base ProducerName, not CoffeeProducerName. Equality and hashing use
 * only Id.
 */
using System.Collections.Generic;
using System.Globalization;
using ZalroDex.Common.Models.CustomBeverageModels;
using ZalroDex.Common.Serialization;
using ZalroDex.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace ZalroDex.Common.Models.CoffeeModels
{
    [BsonIgnoreExtraElements]
    public class CoffeeProducer : BeverageProducer
    {
        public CoffeeProducer ()
        {
            CultureSpecificCoffeeProducerNames = new Dictionary<string, string> ();
            CultureSpecificLocationNames = new Dictionary<string, string> ();
        }

        public string CoffeeProducerName { get; set; }

        public string CoffeeProducerUrl { get; set; }

        public Dictionary<string, string> CultureSpecificCoffeeProducerNames { get; set; }

        /// <summary>
        /// Simplify is the Utilities extension method, applied to CoffeeProducerName rather than to
        /// the base ProducerName.
        /// </summary>
        [BsonIgnore]
        public override string SimplifiedProducerName
        {
            get { return CoffeeProducerName.Simplify(); }
        }
        
        /// <summary>
        /// Reads CultureInfo.CurrentUICulture each time, so the result follows the calling thread's
        /// UI culture.
        /// </summary>
        [BsonIgnore]
        public string CultureAwareCoffeeProducerName
        {
            get
            {
                string currentCulture = CultureInfo.CurrentUICulture.Name;
                return currentCulture != "en-US" && CultureSpecificCoffeeProducerNames != null
                           && CultureSpecificCoffeeProducerNames.ContainsKey (currentCulture)
                           ? CultureSpecificCoffeeProducerNames[currentCulture]
                           : ProducerName;
            }
        }

        /// <summary>
        /// Takes the culture as an argument instead of the thread's UI culture. For example,
        /// "ja-JP" with a key returns that entry, and any miss returns ProducerName.
        /// </summary>
        public string SpecifiedCultureAwareCoffeeProducerName (string cultureName)
        {
            return cultureName != "en-US" && CultureSpecificCoffeeProducerNames != null
                       && CultureSpecificCoffeeProducerNames.ContainsKey (cultureName)
                       ? CultureSpecificCoffeeProducerNames[cultureName]
                       : ProducerName;
        }

        /// <summary>
        /// Producers are equal only when the other CoffeeProducer has a non-null, matching Id. A
        /// null Id never matches, and other types go to the base Equals.
        /// </summary>
        public override bool Equals (object obj)
        {
            if (obj is CoffeeProducer)
            {
                var producer = (CoffeeProducer)obj;
                return producer.Id != null && producer.Id.Equals(Id);
            }
            
            return base.Equals(obj        );
        }

        /// <summary>
        /// Returns -1 for a null Id so instances without an Id still hash.
        /// </summary>
        public override int GetHashCode ()
        {
            return Id?.GetHashCode() ?? -1;
        }
    }
}
