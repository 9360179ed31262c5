/*
 * Represents an olive oil producer as a BeverageProducer stored in MongoDB, holding its name, URL
 * and per-culture names. The localised name getters use the current UI culture or a passed culture
 * name. They fall back to ProducerName, which this class does not override. Equality and hashing
 * use Id only.
 */
using System.Collections.Generic;
using System.Globalization;
using MongoDB.Bson.Serialization.Attributes;
using ZalroDex.Common.Utilities;

namespace ZalroDex.Common.Models.OliveOilModels
{
    [BsonIgnoreExtraElements]
    public class OliveOilMaker : BeverageProducer
    {
        public OliveOilMaker()
        {
            // Both maps start empty. CultureSpecificLocationNames is inherited.
            CultureSpecificOliveOilMakerNames = new Dictionary<string, string>();
            CultureSpecificLocationNames = new Dictionary<string, string>();
        }

        public string OliveOilMakerName { get; set; }
        public string OliveOilMakerUrl { get; set; }
        public Dictionary<string, string> CultureSpecificOliveOilMakerNames { get; set; }
        #region Additional Models

        /// <summary>
        /// This value is not saved. It is derived from OliveOilMakerName through Simplify on each
        /// read.
        /// </summary>
        [BsonIgnore]
        public override string SimplifiedProducerName => this.OliveOilMakerName.Simplify();

        [BsonIgnore]
        public string CultureAwareOliveOilMakerName
        {
            get
            {
                var cultureName = CultureInfo.CurrentUICulture.Name;
                return cultureName != "en-US" && CultureSpecificOliveOilMakerNames != null &&
                       CultureSpecificOliveOilMakerNames.ContainsKey(cultureName)
                    ? CultureSpecificOliveOilMakerNames[cultureName]
                    : ProducerName;
            }
        }

        public string SpecifiedCultureAwareOliveOilMakerName(string cultureName)
        {
            // Passing "en-US" always gives ProducerName. Any other culture gets the map entry when
            // one exists, and ProducerName otherwise.
            return cultureName != "en-US" && CultureSpecificOliveOilMakerNames != null &&
                   CultureSpecificOliveOilMakerNames.ContainsKey(cultureName)
                ? CultureSpecificOliveOilMakerNames[cultureName]
                : ProducerName;
        }

        #endregion //additional models

        /// <summary>
        /// Equal only to another OliveOilMaker with a non-null, matching Id.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is OliveOilMaker oliveOilMaker ? oliveOilMaker.Id != null && oliveOilMaker.Id.Equals(Id) : base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return Id == null ? -1 : Id.GetHashCode();
        }
    }
}
