/*
 * Models a soft drink producer as a BeverageProducer stored in MongoDB, with a name, a URL and
 * name translations keyed by culture name such as fr-FR. The culture-aware name members look in
 * that table and otherwise fall back to the base ProducerName. Computed members are BsonIgnore, so
 * they are neither written nor read. Equality and hashing depend on Id alone.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ZalroDex.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;

namespace ZalroDex.Common.Models.SoftDrinkModels
{
    [BsonIgnoreExtraElements]
    public class SoftDrinkMaker : BeverageProducer 
    {
        public SoftDrinkMaker()
        {
            CultureSpecificSoftDrinkMakerNames = new Dictionary<string, string>();
            CultureSpecificLocationNames = new Dictionary<string, string>();
        }

        public string SoftDrinkMakerName { get; set; }
        public string SoftDrinkMakerUrl { get; set; }
        public Dictionary<string, string> CultureSpecificSoftDrinkMakerNames { get; set; }

        [BsonIgnore]
        public override string SimplifiedProducerName => SoftDrinkMakerName.Simplify();

        [BsonIgnore]
        public string CultureAwareSoftDrinkMakerName
        {
            get
            {
                var cultureName = CultureInfo.CurrentUICulture.Name;
                // Needs an exact key match: en-US always falls back, and culture fr-CA with only
                // an fr key falls back too; the fallback is ProducerName, not the
                // SoftDrinkMakerName field.
                return cultureName != "en-US" && CultureSpecificSoftDrinkMakerNames != null && CultureSpecificSoftDrinkMakerNames.ContainsKey(cultureName) ? CultureSpecificSoftDrinkMakerNames[cultureName] : ProducerName;
            }
        }

        public string SpecifiedCultureAwareSoftDrinkMakerName(string cultureName)
        {
            // Same lookup as CultureAwareSoftDrinkMakerName, but the caller passes the culture, so
            // the thread's UI culture does not matter.
            return cultureName != "en-US" && CultureSpecificSoftDrinkMakerNames != null && CultureSpecificSoftDrinkMakerNames.ContainsKey(cultureName) ? CultureSpecificSoftDrinkMakerNames[cultureName] : ProducerName;
        }

        public override bool Equals(object obj)
        {
            if (obj is SoftDrinkMaker)
            {
                var item = (SoftDrinkMaker)obj;
                // An item with a null Id equals no SoftDrinkMaker, itself included.
                return item.Id != null && item.Id.Equals(Id);
            }
            else
                return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Every instance without an Id hashes to -1, which agrees with Equals.
            if (Id == null)
                return -1;
            else
                return Id.GetHashCode();
        }
    }
}
