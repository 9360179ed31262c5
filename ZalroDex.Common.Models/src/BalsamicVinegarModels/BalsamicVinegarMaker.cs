/*
 * Represents a balsamic vinegar producer as a BeverageProducer stored in MongoDB, with its name,
 * URL and per-culture names. ProducerName and SimplifiedProducerName are both served from
 * BalsamicVinegarMakerName. The localised name and location getters use either the current UI
 * culture or a passed culture name. They fall back to ProducerName or Location when the culture is
 * en-US or is missing from the map. Equality and hashing use Id only.
 */
using System.Collections.Generic;
using System.Globalization;
using ZalroDex.Common.Models.CustomBeverageModels;
using ZalroDex.Common.Serialization;
using ZalroDex.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace ZalroDex.Common.Models.BalsamicVinegarModels
{
    [BsonIgnoreExtraElements]
    public class BalsamicVinegarMaker : BeverageProducer
    {
        /// <summary>
        /// Both culture maps start empty, so lookups on a fresh instance find an empty map rather
        /// than null. CultureSpecificLocationNames comes from the base type and is set here.
        /// </summary>
        public BalsamicVinegarMaker ()
        {
            CultureSpecificBalsamicVinegarMakerNames = new Dictionary<string, string> ();
            CultureSpecificLocationNames = new Dictionary<string, string> ();
        }

        public string BalsamicVinegarMakerName { get; set; }

        public string BalsamicVinegarMakerUrl { get; set; }

        public Dictionary<string, string> CultureSpecificBalsamicVinegarMakerNames { get; set; }

        public override string ProducerName
        {
            get { return BalsamicVinegarMakerName; }
        }

        [BsonIgnore]
        public override string SimplifiedProducerName
        {
            // This value is not saved. It is derived from BalsamicVinegarMakerName through the
            // Simplify helper on every read.
            get { return BalsamicVinegarMakerName.Simplify (); }
        }

        [BsonIgnore]
        public string CultureAwareBalsamicVinegarMakerName
        {
            get
            {
                var currentCulture = CultureInfo.CurrentUICulture.Name;
                // A translation is used only for a culture other than en-US that has an entry in
                // the map. Otherwise the result is ProducerName.
                return currentCulture != "en-US" && CultureSpecificBalsamicVinegarMakerNames != null
                           && CultureSpecificBalsamicVinegarMakerNames.ContainsKey (currentCulture)
                           ? CultureSpecificBalsamicVinegarMakerNames[currentCulture]
                           : ProducerName;
            }
        }

        /// <summary>
        /// Performs the same lookup as CultureAwareBalsamicVinegarMakerName, but for a culture the
        /// caller chooses. Passing "en-US" always returns ProducerName.
        /// </summary>
        public string SpecifiedCultureAwareBalsamicVinegarMakerName (string cultureName)
        {
            return cultureName != "en-US" && CultureSpecificBalsamicVinegarMakerNames != null
                       && CultureSpecificBalsamicVinegarMakerNames.ContainsKey (cultureName)
                       ? CultureSpecificBalsamicVinegarMakerNames[cultureName]
                       : ProducerName;
        }

        [BsonIgnore]
        public string CultureAwareLocationName
        {
            get
            {
                var currentCulture = CultureInfo.CurrentUICulture.Name;
                // Works like the name lookup but falls back to the inherited Location field.
                return currentCulture != "en-US" && CultureSpecificLocationNames != null
                           && CultureSpecificLocationNames.ContainsKey (currentCulture)
                           ? CultureSpecificLocationNames[currentCulture]
                           : Location;
            }
        }

        public string SpecifiedCultureAwareLocationName (string cultureName)
        {
            return cultureName != "en-US" && CultureSpecificLocationNames != null
                       && CultureSpecificLocationNames.ContainsKey (cultureName)
                       ? CultureSpecificLocationNames[cultureName]
                       : Location;
        }

        /// <summary>
        /// Equal only to another BalsamicVinegarMaker with a non-null, matching Id. Arguments of
        /// other types are left to base.Equals.
        /// </summary>
        public override bool Equals (object obj)
        {
            if (obj is BalsamicVinegarMaker)
            {
                var producer = (BalsamicVinegarMaker)obj;
                return producer.Id != null && producer.Id.Equals(Id);
            }
            
            return base.Equals(obj        );
        }

        public override int GetHashCode ()
        {
            // A null Id hashes to -1, which matches the Id-only equality above.
            return Id?.GetHashCode() ?? -1;
        }
    }
}
