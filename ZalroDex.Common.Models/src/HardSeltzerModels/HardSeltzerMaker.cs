/*
 * Represents a hard seltzer maker, adding a short name, a full name, a URL and a culture-keyed
 * name map to BeverageProducer. The culture-aware name reads CultureSpecificHardSeltzerMakerNames
 * for non-en-US cultures with an entry, and otherwise falls back to the base ProducerName. Both
 * maps start empty, and identity is the Id.
 */
using System.Collections.Generic;
using System.Globalization;
using ZalroDex.Common.Models.CustomBeverageModels;
using ZalroDex.Common.Serialization;
using ZalroDex.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace ZalroDex.Common.Models.HardSeltzerModels
{
    [BsonIgnoreExtraElements]
    public class HardSeltzerMaker : BeverageProducer
    {
        public HardSeltzerMaker ()
        {
            CultureSpecificHardSeltzerMakerNames = new Dictionary<string, string> ();
            CultureSpecificLocationNames = new Dictionary<string, string> ();
        }

        public string HardSeltzerMakerName { get; set; }

        public string FullHardSeltzerMakerName { get; set; }

        public string HardSeltzerMakerUrl { get; set; }

        public Dictionary<string, string> CultureSpecificHardSeltzerMakerNames { get; set; }
        
        /// <summary>
        /// Simplify from Utilities runs on HardSeltzerMakerName, not on FullHardSeltzerMakerName or
        /// ProducerName.
        /// </summary>
        [BsonIgnore]
        public override string SimplifiedProducerName
        {
            get { return HardSeltzerMakerName.Simplify(); }
        }

        /// <summary>
        /// The fallback is ProducerName from the base class, not HardSeltzerMakerName.
        /// </summary>
        [BsonIgnore]
        public string CultureAwareHardSeltzerMakerName
        {
            get
            {
                string currentCulture = CultureInfo.CurrentUICulture.Name;
                return currentCulture != "en-US" && CultureSpecificHardSeltzerMakerNames != null
                           && CultureSpecificHardSeltzerMakerNames.ContainsKey (currentCulture)
                           ? CultureSpecificHardSeltzerMakerNames[currentCulture]
                           : ProducerName;
            }
        }

        /// <summary>
        /// With cultureName "it-IT" and a matching key, that entry is returned. "en-US" or a
        /// missing key gives ProducerName.
        /// </summary>
        public string SpecifiedCultureAwareHardSeltzerMakerName (string cultureName)
        {
            return cultureName != "en-US" && CultureSpecificHardSeltzerMakerNames != null
                       && CultureSpecificHardSeltzerMakerNames.ContainsKey (cultureName)
                       ? CultureSpecificHardSeltzerMakerNames[cultureName]
                       : ProducerName;
        }

        /// <summary>
        /// Only another HardSeltzerMaker with a non-null, equal Id counts as equal. Other types are
        /// passed to the base Equals.
        /// </summary>
        public override bool Equals (object obj)
        {
            if (obj is HardSeltzerMaker)
            {
                var producer = (HardSeltzerMaker)obj;
                return producer.Id != null && producer.Id.Equals(Id);
            }
            
            return base.Equals(obj        );
        }

        /// <summary>
        /// A missing Id hashes to -1.
        /// </summary>
        public override int GetHashCode ()
        {
            return Id?.GetHashCode() ?? -1;
        }
    }
}
