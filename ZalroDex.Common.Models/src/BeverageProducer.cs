/*
 * Defines the abstract base of every producer document, whatever its beverage type. BsonKnownTypes
 * registers thirteen subclasses, so the MongoDB driver can rebuild the right concrete type from a
 * stored discriminator. PrivateApiData tags the audit fields, BsonIgnore keeps computed and
 * attached values out of the database, and JsonIgnore also drops the simplified name from JSON.
 * The culture-aware name first takes the thread's UI culture name. It then hands that name to
 * SpecifiedCultureAwareBeverageProducerName, which picks the lookup method of the runtime
 * subclass.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using Newtonsoft.Json;
using ZalroDex.Common.Models.BalsamicVinegarModels;
using ZalroDex.Common.Models.BeerModels;
using ZalroDex.Common.Models.CBDBeverageModels;
using ZalroDex.Common.Models.Certificates;
using ZalroDex.Common.Models.CiderModels;
using ZalroDex.Common.Models.CoffeeModels;
using ZalroDex.Common.Models.CustomBeverageModels;
using ZalroDex.Common.Models.HardSeltzerModels;
using ZalroDex.Common.Models.KombuchaModels;
using ZalroDex.Common.Models.MeadModels;
using ZalroDex.Common.Models.OliveOilModels;
using ZalroDex.Common.Models.SakeModels;
using ZalroDex.Common.Models.SoftDrinkModels;
using ZalroDex.Common.Models.WineModels;
using ZalroDex.Common.Serialization;
using ZalroDex.Common.Utilities;

namespace ZalroDex.Common.Models
{
    /// <summary>
    /// Base of the producers of every beverage type. Each producer keeps its own map of localized
    /// names; CultureSpecificLocationNames is shared by all of them.
    /// </summary>
    [BsonKnownTypes(typeof(Brewery), typeof(Cidery), typeof(Meadery), typeof(HardSeltzerMaker), typeof(CBDBeverageMaker), typeof(SoftDrinkMaker), typeof(Winery), typeof(KombuchaMaker), typeof(Kura), typeof(CoffeeProducer), typeof(OliveOilMaker), typeof(BalsamicVinegarMaker), typeof(CustomBeverageProducer))]
    [BsonIgnoreExtraElements]
    public abstract class BeverageProducer
    {
        /// <summary>
        /// StringObjectIdGenerator fills an empty Id with a new ObjectId in string form when the
        /// document is inserted.
        /// </summary>
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        /// <summary>
        /// Virtual, so a subclass can replace how its name is stored or returned;
        /// SimplifiedProducerName and the default culture case both read this property.
        /// </summary>
        public virtual string ProducerName { get; set; }
        public string FullProducerName { get; set; }
        public string LogoImageUrl { get; set; }
        public string Location { get; set; }
        public Dictionary<string, string> CultureSpecificLocationNames { get; set; }
        public string CompanyId { get; set; }
        public string TwitterName { get; set; }
        /// <summary>
        /// This PrivateApiData attribute, from ZalroDex.Common.Serialization, marks this and the
        /// six audit fields after it, down to LockedForEditing.
        /// </summary>
        [PrivateApiData]
        public DateTime DateAdded { get; set; }
        [PrivateApiData]
        public string AddedById { get; set; }
        [PrivateApiData]
        public string AddedBy { get; set; }
        [PrivateApiData]
        public DateTime DateUpdated { get; set; }
        [PrivateApiData]
        public string UpdatedById { get; set; }
        [PrivateApiData]
        public string UpdatedBy { get; set; }
        [PrivateApiData]
        public bool LockedForEditing { get; set; }
        /// <summary>
        /// BsonIgnore keeps the certificate out of MongoDB, but without JsonIgnore Newtonsoft still
        /// writes it to JSON whenever it is set in memory.
        /// </summary>
        [BsonIgnore]
        public CertificateInstance LatestCertificate { get; set; }

        /// <summary>
        /// Computed from the name and not stored or sent; the subclasses simplify their own name.
        /// </summary>
        [BsonIgnore, JsonIgnore]
        public virtual string SimplifiedProducerName => ProducerName.Simplify();

        /// <summary>
        /// The producer's name in the thread's UI culture, by the producer's own culture rule.
        /// </summary>
        [BsonIgnore]
        public string CultureAwareBeverageProducerName => SpecifiedCultureAwareBeverageProducerName(CultureInfo.CurrentUICulture.Name);

        /// <summary>
        /// The producer's name in the given culture: "en-US", a null map or a missing key give
        /// ProducerName, else the entry of the producer's own name map.
        /// </summary>
        public string SpecifiedCultureAwareBeverageProducerName(string cultureName)
        {
            // Type patterns are tested top to bottom and the first one matching the runtime type
            // wins, so a type must come before any listed type it derives from. For example, a
            // Winery asked for "fr-FR" goes to SpecifiedCultureAwareWineryName("fr-FR").
            switch (this)
            {
                case Brewery brewery: return brewery.SpecifiedCultureAwareBreweryName(cultureName);
                case Cidery cidery: return cidery.SpecifiedCultureAwareCideryName(cultureName);
                case Meadery meadery: return meadery.SpecifiedCultureAwareMeaderyName(cultureName);
                case HardSeltzerMaker maker: return maker.SpecifiedCultureAwareHardSeltzerMakerName(cultureName);
                case CBDBeverageMaker maker: return maker.SpecifiedCultureAwareCBDBeverageMakerName(cultureName);
                case SoftDrinkMaker maker: return maker.SpecifiedCultureAwareSoftDrinkMakerName(cultureName);
                case Winery winery: return winery.SpecifiedCultureAwareWineryName(cultureName);
                case KombuchaMaker maker: return maker.SpecifiedCultureAwareKombuchaMakerName(cultureName);
                case Kura kura: return kura.SpecifiedCultureAwareKuraName(cultureName);
                case CoffeeProducer producer: return producer.SpecifiedCultureAwareCoffeeProducerName(cultureName);
                case OliveOilMaker maker: return maker.SpecifiedCultureAwareOliveOilMakerName(cultureName);
                case BalsamicVinegarMaker maker: return maker.SpecifiedCultureAwareBalsamicVinegarMakerName(cultureName);
                // The custom producer's method has the general name
                // SpecifiedCultureAwareProducerName, not one built from its type name.
                case CustomBeverageProducer producer: return producer.SpecifiedCultureAwareProducerName(cultureName);
                // A subclass matching none of the cases above ignores cultureName and gets
                // ProducerName as it is, null included.
                default: return ProducerName;
            }
        }
    }
}
