/*
 * Represents a sake producer as a BeverageProducer stored in MongoDB, holding its name, URL and
 * per-culture names. The localised name getters use the current UI culture or a passed culture
 * name. For en-US or an unmapped culture they fall back to ProducerName, which this class does not
 * override. Equality and hashing use Id only.
 */
using System.Collections.Generic;
using System.Globalization;
using MongoDB.Bson.Serialization.Attributes;
using ZalroDex.Common.Utilities;

namespace ZalroDex.Common.Models.SakeModels
{
    [BsonIgnoreExtraElements]
    public class Kura : BeverageProducer
    {
        public Kura()
        {
            // Both maps start empty. CultureSpecificLocationNames is inherited.
            CultureSpecificKuraNames = new Dictionary<string, string>();
            CultureSpecificLocationNames = new Dictionary<string, string>();
        }

        public string KuraName { get; set; }
        public string KuraUrl { get; set; }
        public Dictionary<string, string> CultureSpecificKuraNames { get; set; }
        #region Additional Models

        /// <summary>
        /// This value is not saved. It is derived from KuraName through Simplify on each read.
        /// </summary>
        [BsonIgnore]
        public override string SimplifiedProducerName => this.KuraName.Simplify();

        [BsonIgnore]
        public string CultureAwareKuraName
        {
            get
            {
                var cultureName = CultureInfo.CurrentUICulture.Name;
                return cultureName != "en-US" && CultureSpecificKuraNames != null &&
                       CultureSpecificKuraNames.ContainsKey(cultureName)
                    ? CultureSpecificKuraNames[cultureName]
                    : ProducerName;
            }
        }

        public string SpecifiedCultureAwareKuraName(string cultureName)
        {
            // Passing "en-US" always yields ProducerName, whatever the map holds.
            return cultureName != "en-US" && CultureSpecificKuraNames != null &&
                   CultureSpecificKuraNames.ContainsKey(cultureName)
                ? CultureSpecificKuraNames[cultureName]
                : ProducerName;
        }

        #endregion //additional models

        /// <summary>
        /// Equal only to another Kura with a non-null, matching Id.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is Kura kura ? kura.Id != null && kura.Id.Equals(Id) : base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return Id == null ? -1 : Id.GetHashCode();
        }
    }
}
