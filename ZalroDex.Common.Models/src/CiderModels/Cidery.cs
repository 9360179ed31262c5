/*
 * Represents a cider producer as a BeverageProducer stored in MongoDB, adding its name, URL and
 * per-culture names. The localised name getters fall back to ProducerName. This class does not
 * override ProducerName, so that fallback comes from the base type rather than from CideryName.
 * Equality and hashing use Id only.
 */
using System.Collections.Generic;
using System.Globalization;
using MongoDB.Bson.Serialization.Attributes;
using ZalroDex.Common.Utilities;

namespace ZalroDex.Common.Models.CiderModels
{
    [BsonIgnoreExtraElements]
    public class Cidery : BeverageProducer
    {
        public Cidery()
        {
            CultureSpecificCideryNames = new Dictionary<string, string>();
            CultureSpecificLocationNames = new Dictionary<string, string>();
        }

        public string CideryName { get; set; }
        public string CideryUrl { get; set; }
        public Dictionary<string, string> CultureSpecificCideryNames { get; set; }
        #region Additional Models

        /// <summary>
        /// This value is not saved. It is derived from CideryName through Simplify on each read.
        /// </summary>
        [BsonIgnore]
        public override string SimplifiedProducerName => this.CideryName.Simplify();

        [BsonIgnore]
        public string CultureAwareCideryName
        {
            get
            {
                var cultureName = CultureInfo.CurrentUICulture.Name;
                // The en-US culture, and any culture with no entry in the map, get ProducerName.
                return cultureName != "en-US" && CultureSpecificCideryNames != null &&
                       CultureSpecificCideryNames.ContainsKey(cultureName)
                    ? CultureSpecificCideryNames[cultureName]
                    : ProducerName;
            }
        }

        public string SpecifiedCultureAwareCideryName(string cultureName)
        {
            // Passing "en-US" always yields ProducerName, whatever the map holds.
            return cultureName != "en-US" && CultureSpecificCideryNames != null &&
                   CultureSpecificCideryNames.ContainsKey(cultureName)
                ? CultureSpecificCideryNames[cultureName]
                : ProducerName;
        }

        #endregion //additional models

        /// <summary>
        /// Equal only to another Cidery with a non-null, matching Id. Other argument types fall to
        /// base.Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is Cidery cidery ? cidery.Id != null && cidery.Id.Equals(Id) : base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return Id == null ? -1 : Id.GetHashCode();
        }
    }
}
