/*
 * Models a beer record stored in MongoDB, adding batch, style, gravity, ingredient and review-site
 * data to the shared Beverage base. Display strings are built on demand. Names are looked up by
 * culture, with a fallback to BeerName. Producer lists join the BeverageProducer name with
 * slash-prefixed collaborator names. Style names are stitched together from prefix, style,
 * variation and optional extras. Properties marked BsonIgnore are derived and never stored, and
 * equality and hashing rest on Id alone.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ZalroDex.Common.Models.Ingredients;
using ZalroDex.Common.Serialization;
using ZalroDex.Common.Utilities;
using MongoDB.Bson.IO;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace ZalroDex.Common.Models.BeerModels
{
    [BsonIgnoreExtraElements]
    public class Beer : Beverage
    {
        /// <summary>
        /// Starts the collections empty so a new beer can be filled without null checks; Attributes
        /// is not set here and stays null until assigned.
        /// </summary>
        public Beer()
        {
            Collaborators = new List<BeverageProducer>();
            CultureSpecificBeerNames = new Dictionary<string, string>();
            Grains = new List<Grain>();
            Hops = new List<Hops>();
            Yeast = new List<Yeast>();
        }

        public override string BeverageName => BeerName;

        /// <summary>
        /// Obsolete makes any use a compiler warning; every producer string in this class reads
        /// BeverageProducer instead.
        /// </summary>
        [Obsolete]
        public Brewery Brewery { get; set; }

        public string BeerName { get; set; }

        public string BatchId { get; set; }
        public DateTime? BatchDate { get; set; }
        public BeerStyle BeerStyle { get; set; }
        public string StyleVariationPrefix { get; set; }
        public string StyleVariation { get; set; }
        public string BarrelAging { get; set; }
        public string HopsUsed { get; set; }
        public string YeastUsed { get; set; }
        public double? Ibu { get; set; }
        public double? OriginalGravity { get; set; }
        public double? FinalGravity { get; set; }
        public double? pH { get; set; }
        public int? WorldTourNumber { get; set; }
        public List<string> Attributes { get; set; }
        public string BeerUrl { get; set; }
        public Dictionary<string, string> CultureSpecificBeerNames { get; set; }
        public string RateBeerUrl { get; set; }
        public string BeerAdvocateUrl { get; set; }
        public string UntappdUrl { get; set; }

        [PrivateApiData]// don't return grain info in API responses
        public List<Grain> Grains { get; set; }
        [PrivateApiData]
        public List<Hops> Hops { get; set; }
        [PrivateApiData]// don't return yeast info in API responses
        public List<Yeast> Yeast { get; set; }

        [BsonIgnore]
        public string CultureAwareBeerName
        {
            get
            {
                // Uses the thread's UI culture, so the result follows whoever is running. For
                // example, with an "fr-FR" entry and UI culture fr-FR the entry is returned.
                // en-US, a null dictionary or a missing key all yield BeverageName.
                var culture = CultureInfo.CurrentUICulture.Name;
                return (culture == "en-US" || CultureSpecificBeerNames == null || !CultureSpecificBeerNames.ContainsKey(culture))
                    ? BeverageName
                    : CultureSpecificBeerNames[culture];
            }
        }

        public string SpecifiedCultureBeerName(string cultureName)
        {
            // With an explicit culture, a null cultureName reaches ContainsKey and throws
            // ArgumentNullException whenever the dictionary exists.
            return (cultureName == "en-US" || CultureSpecificBeerNames == null || !CultureSpecificBeerNames.ContainsKey(cultureName))
                    ? BeverageName
                    : CultureSpecificBeerNames[cultureName];
        }

        public string SpecifiedCultureCollaboratorList(string cultureName)
        {
            // Prefixes each collaborator's localized name with a slash, so collaborators A and B
            // give "/A/B"; an empty list and a null list both give "".
            return Collaborators != null
                ? Collaborators.Aggregate(string.Empty, (current, brewery) => current + "/" + brewery.SpecifiedCultureAwareBeverageProducerName(cultureName))
                : string.Empty;
        }

        /// <summary>
        /// Beer culture-aware Brewery Name and Collaborator List together
        /// </summary>
        [BsonIgnore]
        public string FullBreweryList => BeverageProducer.CultureAwareBeverageProducerName + CollaboratorList;

        /// <summary>
        /// Producer name followed by the slash list, e.g. "X" with collaborators A and B gives
        /// "X/A/B"; BeverageProducer must be set or this throws NullReferenceException.
        /// </summary>
        public string SpecifiedCultureFullBreweryList(string cultureName)
        {
            return BeverageProducer.SpecifiedCultureAwareBeverageProducerName(cultureName) + SpecifiedCultureCollaboratorList(cultureName);
        }

        [BsonIgnore]
        public override BeverageStyle BeverageStyle => BeerStyle;

        [BsonIgnore]
        public override string CultureAwareBeverageName => CultureAwareBeerName;

        /// <summary>
        /// Gives the same result as SpecifiedCultureBeerName.
        /// </summary>
        public override string SpecifiedCultureBeverageName(string cultureName)
        {
            return (cultureName == "en-US" || CultureSpecificBeerNames == null || !CultureSpecificBeerNames.ContainsKey(cultureName))
                    ? BeverageName
                    : CultureSpecificBeerNames[cultureName];
        }

        /// <summary>
        /// A null producer yields the literal "missing" instead of throwing.
        /// </summary>
        [BsonIgnore]
        public override string FullProducerList => BeverageProducer == null ? "missing" : BeverageProducer.CultureAwareBeverageProducerName + CollaboratorList;

        public override string SpecifiedCultureFullProducerList(string cultureName)
        {
            return BeverageProducer.SpecifiedCultureAwareBeverageProducerName(cultureName) + SpecifiedCultureCollaboratorList(cultureName);
        }

        /// <summary>
        /// Prefers the beer's own logo; a null or empty LogoImageUrl falls back to the producer's
        /// logo.
        /// </summary>
        [BsonIgnore]
        public override string ResolvedLogoImageUrl => !string.IsNullOrEmpty(LogoImageUrl) ? LogoImageUrl : BeverageProducer.LogoImageUrl;

        /// <summary>
        /// Example: prefix "Imperial", style "Stout", variation "Coffee", BarrelAging "Bourbon" and
        /// no hops or yeast give "Imperial Stout Coffee - Barrel Aged (Bourbon)". A null prefix
        /// becomes " ", and TrimStart removes it.
        /// </summary>
        [BsonIgnore]
        public override string FullStyleName => 
            (StyleVariationPrefix + " ").TrimStart() +
            (BeerStyle != null ? BeerStyle.CultureAwareStyleName : "") + " " +
            StyleVariation +
            (!string.IsNullOrEmpty(BarrelAging) ? " - Barrel Aged (" + BarrelAging + ")" : "") +
            (!string.IsNullOrEmpty(HopsUsed) ? " - Hops (" + HopsUsed + ")" : "") +
            (!string.IsNullOrEmpty(YeastUsed) ? " - Yeast (" + YeastUsed + ")" : "").Trim();

        /// <summary>
        /// Example: no prefix, style "Stout" and no variation give "Stout", because the lone space
        /// before a null variation is trimmed away; the barrel, hops and yeast extras are left out.
        /// </summary>
        [BsonIgnore]
        public override string ExpandedStyleName =>
            (StyleVariationPrefix + " ").TrimStart() +
            (BeerStyle != null ? BeerStyle.CultureAwareStyleName : "") +
            (" " + StyleVariation).TrimEnd();

        [BsonIgnore]
        public override int StyleColor => BeerStyle != null ? BeerStyle.Color : 0;

        /// <summary>
        /// Matches another Beer only by Id, so the result is false when the other beer's Id is
        /// null; non-Beer objects go to the base comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is Beer)
            {
                var beer = (Beer)obj;
                return beer.Id != null && beer.Id.Equals(Id);
            }

            return base.Equals(obj);
        }

        /// <summary>
        /// Hashes the same Id that Equals compares; a beer without an Id hashes to -1.
        /// </summary>
        public override int GetHashCode()
        {
            if (Id == null) return -1;
            return Id.GetHashCode();
        }
    }
}
