/*
 * Models a hard seltzer, with batch, gravity, pH, ingredient and external-link fields, and exposes
 * it through the Beverage base. Name lookups pick a culture-specific entry for cultures other than
 * en-US that have one, and otherwise use HardSeltzerName. Producer lists start from
 * BeverageProducer and append slash-prefixed collaborators. The style strings append labeled
 * barrel, hops and yeast segments when those fields are non-empty. Equality and hashing use Id
 * only.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ZalroDex.Common.Models.Ingredients;
using ZalroDex.Common.Serialization;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace ZalroDex.Common.Models.HardSeltzerModels
{
    [BsonIgnoreExtraElements]
    public class HardSeltzer : Beverage
    {
        /// <summary>
        /// Collaborators and the culture-name map start empty so a new instance serializes without
        /// null collections.
        /// </summary>
        public HardSeltzer ()
        {
            Collaborators = new List<BeverageProducer> ();
            CultureSpecificHardSeltzerNames = new Dictionary<string, string> ();
        }

        public override string BeverageName
        {
            get { return HardSeltzerName; }
        }

        [Obsolete]
        public HardSeltzerMaker HardSeltzerMaker { get; set; }

        public string HardSeltzerName { get; set; }

        public string BatchId { get; set; }

        public DateTime? BatchDate { get; set; }

        public HardSeltzerStyle HardSeltzerStyle { get; set; }

        public string StyleVariationPrefix { get; set; }

        public string StyleVariation { get; set; }

        /// <summary>
        /// Barrel to age in.
        /// </summary>
        public string BarrelAging { get; set; }

        public string HopsUsed { get; set; }

        public string YeastUsed { get; set; }

        public double? OriginalGravity { get; set; }

        public double? FinalGravity { get; set; }

        public double? pH { get; set; }

        public List<string> Attributes { get; set; }

        public string HardSeltzerUrl { get; set; }

        public Dictionary<string, string> CultureSpecificHardSeltzerNames { get; set; }

        public string RateBeerUrl { get; set; }

        public string BeerAdvocateUrl { get; set; }

        public string UntappdUrl { get; set; }

        /// <summary>
        /// Looked up from the current UI culture on each read, with en-US always resolving to
        /// HardSeltzerName.
        /// </summary>
        [BsonIgnore]
        public string CultureAwareHardSeltzerName
        {
            get
            {
                var currentCulture = CultureInfo.CurrentUICulture.Name;
                return currentCulture != "en-US" && CultureSpecificHardSeltzerNames != null
                           && CultureSpecificHardSeltzerNames.ContainsKey (currentCulture)
                           ? CultureSpecificHardSeltzerNames[currentCulture]
                           : HardSeltzerName;
            }
        }

        public string SpecifiedCultureHardSeltzerName (string cultureName)
        {
            return cultureName != "en-US" && CultureSpecificHardSeltzerNames != null
                       && CultureSpecificHardSeltzerNames.ContainsKey (cultureName)
                       ? CultureSpecificHardSeltzerNames[cultureName]
                       : HardSeltzerName;
        }
        /// <summary>
        /// Builds "/A/B" for collaborators A and B by prefixing each culture-resolved name with a
        /// slash. An empty or null list yields "".
        /// </summary>
        public string SpecifiedCultureCollaboratorList(string cultureName)
        {
            return Collaborators != null
                ? Collaborators.Aggregate(
                    string.Empty, (current, hardSeltzerMaker) => current + "/" + hardSeltzerMaker.SpecifiedCultureAwareBeverageProducerName(cultureName))
                : string.Empty;
        }

        /// <summary>
        /// Joins the current-culture producer name with CollaboratorList. This throws if
        /// BeverageProducer is null.
        /// </summary>
        [BsonIgnore]
        public string FullHardSeltzerMakerList
        {
            get
            {
                return this.BeverageProducer.CultureAwareBeverageProducerName + CollaboratorList;
            }
        }

        /// <summary>
        /// Producer P with collaborators A and B yields "P/A/B", every name resolved for
        /// cultureName.
        /// </summary>
        public string SpecifiedCultureFullHardSeltzerMakerList(string cultureName)
        {
            return this.BeverageProducer.SpecifiedCultureAwareBeverageProducerName(cultureName) + SpecifiedCultureCollaboratorList(cultureName);
        }

        /// <summary>
        /// Kept out of both JSON and BSON output, because the typed HardSeltzerStyle property
        /// already carries the style.
        /// </summary>
        [JsonIgnore]
        [BsonIgnore]
        public override BeverageStyle BeverageStyle
        {
            get { return this.HardSeltzerStyle; }
        }

        /// <summary>
        /// Delegates to CultureAwareHardSeltzerName, so it follows the thread's UI culture.
        /// </summary>
        [BsonIgnore]
        public override string CultureAwareBeverageName
        {
            get { return this.CultureAwareHardSeltzerName; }
        }

        /// <summary>
        /// Same rule as SpecifiedCultureHardSeltzerName. For example, "de-DE" with an entry returns
        /// that entry, and "en-US" returns HardSeltzerName.
        /// </summary>
        public override string SpecifiedCultureBeverageName (string cultureName)
        {
            return cultureName != "en-US" && CultureSpecificHardSeltzerNames != null && CultureSpecificHardSeltzerNames.ContainsKey (cultureName)
                       ? CultureSpecificHardSeltzerNames[cultureName]
                       : HardSeltzerName;
        }
        
        /// <summary>
        /// Builds the same string as FullHardSeltzerMakerList.
        /// </summary>
        [BsonIgnore]
        public override string FullProducerList
        {
            get
            {
                return this.BeverageProducer.CultureAwareBeverageProducerName + CollaboratorList;
            }
        }

        /// <summary>
        /// Matches SpecifiedCultureFullHardSeltzerMakerList for the same culture.
        /// </summary>
        public override string SpecifiedCultureFullProducerList (string cultureName)
        {
            return this.BeverageProducer.SpecifiedCultureAwareBeverageProducerName(cultureName) + SpecifiedCultureCollaboratorList(cultureName);
        }

        [BsonIgnore]
        public override string ResolvedLogoImageUrl
        {
            get
            {
                // The producer's logo is used when LogoImageUrl is null or empty.
                return !string.IsNullOrEmpty(LogoImageUrl) ? LogoImageUrl : this.BeverageProducer.LogoImageUrl;
            }
        }

        /// <summary>
        /// Each empty ingredient field contributes nothing. For example, no prefix, style
        /// "Classic", variation "Lime" and BarrelAging "Oak" give "Classic Lime - Barrel Aged
        /// (Oak)". A HopsUsed value would then add " - Hops (...)", followed by any yeast segment.
        /// </summary>
        [BsonIgnore]
        public override string FullStyleName
        {
            get
            {
                return (StyleVariationPrefix + " ").TrimStart() + 
                       (this.HardSeltzerStyle != null ? this.HardSeltzerStyle.CultureAwareStyleName : "") + " " + 
                       StyleVariation + 
                       (!string.IsNullOrEmpty(this.BarrelAging) ? " - Barrel Aged (" + this.BarrelAging + ")" : "") +
                       (!string.IsNullOrEmpty(this.HopsUsed) ? " - Hops (" + this.HopsUsed + ")" : "") +
                       (!string.IsNullOrEmpty(this.YeastUsed) ? " - Yeast (" + this.YeastUsed + ")" : "").Trim();
            }
        }

        /// <summary>
        /// Like FullStyleName, but only the barrel segment is appended, never hops or yeast.
        /// </summary>
        [BsonIgnore]
        public override string ExpandedStyleName
        {
            get
            {
                return (StyleVariationPrefix + " ").TrimStart() + 
                       (this.HardSeltzerStyle != null ? this.HardSeltzerStyle.CultureAwareStyleName : "") + " " + 
                       StyleVariation + 
                       (!string.IsNullOrEmpty(this.BarrelAging) ? " - Barrel Aged (" + this.BarrelAging + ")" : "").Trim();
            }
        }

        /// <summary>
        /// When no style is set, the color is 0.
        /// </summary>
        [BsonIgnore]
        public override int StyleColor
        {
            get { return this.HardSeltzerStyle != null ? this.HardSeltzerStyle.Color : 0; }
        }
        
        /// <summary>
        /// Structured hop records kept alongside the free-text HopsUsed field. FullStyleName reads
        /// only the text field.
        /// </summary>
        [PrivateApiData]
        public List<Hops> Hops { get; set; }

        /// <summary>
        /// Structured yeast records; the style strings use YeastUsed, not this list.
        /// </summary>
        [PrivateApiData]
        public List<Yeast> Yeast { get; set; }

        /// <summary>
        /// A hard seltzer equals another only when that one's Id is non-null and matches. It never
        /// equals anything while Id is null, and non-HardSeltzer arguments use the base Equals.
        /// </summary>
        public override bool Equals (object obj)
        {
            if (obj is HardSeltzer)
            {
                var hardSeltzer = (HardSeltzer)obj;
                return hardSeltzer.Id != null && hardSeltzer.Id.Equals(Id);
            }
            
            return base.Equals(obj        );
        }

        /// <summary>
        /// -1 is the hash for an Id-less instance.
        /// </summary>
        public override int GetHashCode ()
        {
            return Id?.GetHashCode() ?? -1;
        }
    }
}
