/*
 * Abstract base model for every beverage kind that is stored in MongoDB and serialized to JSON
 * with Newtonsoft. Derived types supply the culture-aware names, style data and resolved logo. The
 * base class keeps the shared identity, producer, nutrition and audit fields. Its computed
 * producer strings join the main producer and each collaborator with slashes, and they fall back
 * to "missing" when there is no producer. CastTo copies the shared fields into a new instance of
 * another derived type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using ZalroDex.Common.Models.Awards;
using ZalroDex.Common.Models.Certificates;
using Newtonsoft.Json;
using ZalroDex.Common.Models.BeerModels;
using ZalroDex.Common.Models.BalsamicVinegarModels;
using ZalroDex.Common.Models.CBDBeverageModels;
using ZalroDex.Common.Models.CiderModels;
using ZalroDex.Common.Models.CoffeeModels;
using ZalroDex.Common.Models.CustomBeverageModels;
using ZalroDex.Common.Models.HardSeltzerModels;
using ZalroDex.Common.Models.KombuchaModels;
using ZalroDex.Common.Models.OliveOilModels;
using ZalroDex.Common.Models.MeadModels;
using ZalroDex.Common.Models.SakeModels;
using ZalroDex.Common.Models.SoftDrinkModels;
using ZalroDex.Common.Models.SpiritModels;
using ZalroDex.Common.Models.WineModels;
using ZalroDex.Common.Serialization;

namespace ZalroDex.Common.Models
{
    /// <summary>
    /// The driver maps stored documents read through Beverage only to the subtypes listed here, so
    /// a new beverage subtype needs an entry. Stored elements that have no matching property are
    /// skipped instead of failing deserialization.
    /// </summary>
    [BsonKnownTypes(typeof(Beer), typeof(Cider), typeof(Mead), typeof(HardSeltzer), typeof(CBDBeverage), typeof(SoftDrink), typeof(Wine), typeof(Kombucha), typeof(Sake), typeof(Coffee), typeof(Spirit), typeof(OliveOil), typeof(BalsamicVinegar), typeof(CustomBeverage))]
    [BsonIgnoreExtraElements]
    public abstract class Beverage
    {
        /// <summary>
        /// When a document is inserted with a null or empty Id, the driver generates an ObjectId
        /// and stores it here as a string.
        /// </summary>
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public String Id { get; set; }
        [BsonIgnore]
        public abstract String CultureAwareBeverageName { get; }
        public abstract String SpecifiedCultureBeverageName(string cultureName);
        public abstract String SpecifiedCultureFullProducerList(string cultureName);
        [BsonIgnore]
        public abstract String ResolvedLogoImageUrl { get; }
        public String BeverageType { get; set; }
        public String BeverageProducerId { get; set; }
        public String BeverageStyleId { get; set; }
        public virtual String BeverageName { get; set; }
        public String BeverageSearchName { get; set; }
        /// <summary>
        /// Auto type handling writes a type name only when the runtime producer type differs from
        /// the declared one, so producer subclasses round-trip through JSON.
        /// </summary>
        [JsonProperty(TypeNameHandling = TypeNameHandling.Auto)]
        public virtual BeverageProducer BeverageProducer { get; set; }
        [JsonProperty(TypeNameHandling = TypeNameHandling.Auto)]
        public List<BeverageProducer> Collaborators { get; set; }

        [BsonIgnore]
        public virtual string FullProducerList
        {
            get
            {
                // Callers get the literal text "missing" rather than null, so display code never
                // has to check for a null producer.
                if (BeverageProducer == null)
                {
                    return "missing";
                }

                // A producer named "A" with collaborators "B" and "C" gives "A/B/C".
                return BeverageProducer.CultureAwareBeverageProducerName + CollaboratorList;
            }
        }

        [BsonIgnore]
        public virtual string CollaboratorList => Collaborators != null ? Collaborators.Aggregate(string.Empty, (current, producer) => $"{current}/{producer.CultureAwareBeverageProducerName}") : string.Empty;

        [BsonIgnore]
        public String FullNameProducerList
        {
            get
            {
                if (BeverageProducer == null)
                {
                    return "missing";
                }

                // FullProducerName is used when it is non-empty, otherwise ProducerName is used,
                // and the collaborator suffix is added after it.
                return (!string.IsNullOrEmpty(BeverageProducer.FullProducerName)
                    ? BeverageProducer.FullProducerName
                    : BeverageProducer.ProducerName) + FullNameCollaboratorList;
            }
        }

        [BsonIgnore]
        public String FullNameCollaboratorList => Collaborators != null ? Collaborators.Aggregate(string.Empty, (current, producer) => $"{current}/{(!string.IsNullOrEmpty(producer.FullProducerName) ? producer.FullProducerName : producer.ProducerName)}") : string.Empty;

        public String LogoImageUrl { get; set; }
        [PrivateApiData]
        public Boolean Discontinued { get; set; }
        [PrivateApiData]
        public Boolean Private { get; set; }
        public Double? Abv { get; set; }
        public Double? CO2Content { get; set; }
        public Double? CaloriesPerOz { get; set; }
        [PrivateApiData]
        public DateTime DateAdded { get; set; }
        [PrivateApiData]
        public String AddedById { get; set; }
        [PrivateApiData]
        public String AddedBy { get; set; }
        [PrivateApiData]
        public DateTime DateUpdated { get; set; }
        [PrivateApiData]
        public String UpdatedById { get; set; }
        [PrivateApiData]
        public String UpdatedBy { get; set; }
        [PrivateApiData]
        public Boolean LockedForEditing { get; set; }
        [PrivateApiData]
        public Boolean PrivateBeverage { get; set; }
        /// <summary>
        /// These display-only values are not persisted; they live only in memory and in JSON
        /// output.
        /// </summary>
        [BsonIgnore]
        public String CustomDescription { get; set; }
        [BsonIgnore]
        public String CustomStyle { get; set; }
        [BsonIgnore]
        public AwardInstance LatestAward { get; set; }
        [BsonIgnore]
        public CertificateInstance LatestCertificate { get; set; }

        [BsonIgnore]
        public abstract BeverageStyle BeverageStyle { get; }

        [BsonIgnore]
        public abstract String FullStyleName { get; }

        [BsonIgnore]
        public abstract String ExpandedStyleName { get; }

        [BsonIgnore]
        public abstract int StyleColor { get; }

        /// <summary>
        /// This creates a fresh T and copies only the listed fields. BeverageType, BeverageStyleId,
        /// Private, PrivateBeverage and the BsonIgnore display fields keep T's defaults. The
        /// producer object and the Collaborators list are shared references with the source, so
        /// changing one instance's list also changes the other's. A null source throws
        /// NullReferenceException.
        /// </summary>
        public static T CastTo<T>(Beverage derivedClass) where T : Beverage, new()
        {
            var newBeverage = new T
            {
                Id = derivedClass.Id,
                LogoImageUrl = derivedClass.LogoImageUrl,
                BeverageName = derivedClass.BeverageName,
                BeverageSearchName = derivedClass.BeverageSearchName,
                BeverageProducer = derivedClass.BeverageProducer,
                BeverageProducerId = derivedClass.BeverageProducerId,
                Abv = derivedClass.Abv,
                CO2Content = derivedClass.CO2Content,
                CaloriesPerOz = derivedClass.CaloriesPerOz,
                Collaborators = derivedClass.Collaborators,
                Discontinued = derivedClass.Discontinued,
                DateAdded = derivedClass.DateAdded,
                AddedById = derivedClass.AddedById,
                AddedBy = derivedClass.AddedBy,
                DateUpdated = derivedClass.DateUpdated,
                UpdatedById = derivedClass.UpdatedById,
                UpdatedBy = derivedClass.UpdatedBy,
                LockedForEditing = derivedClass.LockedForEditing
            };

            return newBeverage;
        }

    }
}
