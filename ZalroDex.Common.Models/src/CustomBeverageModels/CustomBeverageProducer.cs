/*
 * Represents the producer behind a custom beverage, with ProducerName mapped to CompanyName.
 * Culture-aware names come from CultureSpecificProducerNames for cultures other than en-US that
 * have an entry, and otherwise from CompanyName. Both maps start empty, and equality and hashing
 * rest on Id.
 */
using System.Collections.Generic;
using System.Globalization;
using ZalroDex.Common.Serialization;
using ZalroDex.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace ZalroDex.Common.Models.CustomBeverageModels
{
    [BsonIgnoreExtraElements]
    public class CustomBeverageProducer : BeverageProducer
    {
        public CustomBeverageProducer ()
        {
            CultureSpecificProducerNames = new Dictionary<string, string> ();
            CultureSpecificLocationNames = new Dictionary<string, string> ();
        }

        public string CompanyName { get; set; }

        public string ProducerUrl { get; set; }

        public Dictionary<string, string> CultureSpecificProducerNames { get; set; }

        /// <summary>
        /// The override is BsonIgnore, so the name is persisted only through CompanyName.
        /// </summary>
        [BsonIgnore]
        public override string ProducerName
        {
            get { return CompanyName; }
        }

        /// <summary>
        /// Applies the Utilities extension Simplify to CompanyName.
        /// </summary>
        [BsonIgnore]
        public override string SimplifiedProducerName
        {
            get { return CompanyName.Simplify(); }
        }

        /// <summary>
        /// For a UI culture of en-US, or any culture without an entry, the result is CompanyName
        /// through ProducerName.
        /// </summary>
        [BsonIgnore]
        public string CultureAwareProducerName
        {
            get
            {
                var currentCulture = CultureInfo.CurrentUICulture.Name;
                return currentCulture != "en-US" && CultureSpecificProducerNames != null
                           && CultureSpecificProducerNames.ContainsKey (currentCulture)
                           ? CultureSpecificProducerNames[currentCulture]
                           : ProducerName;
            }
        }

        /// <summary>
        /// Same lookup for an explicit culture. For example, "es-ES" with a matching key yields
        /// that entry.
        /// </summary>
        public string SpecifiedCultureAwareProducerName (string cultureName)
        {
            return cultureName != "en-US" && CultureSpecificProducerNames != null
                       && CultureSpecificProducerNames.ContainsKey (cultureName)
                       ? CultureSpecificProducerNames[cultureName]
                       : ProducerName;
        }
        
        /// <summary>
        /// Equal only to another CustomBeverageProducer whose Id is non-null and identical. Other
        /// types defer to the base Equals.
        /// </summary>
        public override bool Equals (object obj)
        {
            if (obj is CustomBeverageProducer)
            {
                var producer = (CustomBeverageProducer)obj;
                return producer.Id != null && producer.Id.Equals(Id);
            }
            
            return base.Equals(obj        );
        }

        /// <summary>
        /// A null Id hashes to -1.
        /// </summary>
        public override int GetHashCode ()
        {
            return Id?.GetHashCode() ?? -1;
        }
    }
}
