/*
 * Maps coffee-specific fields onto the abstract Beverage members for name, style, producer, logo
 * and color. The display properties are recomputed from stored fields on every read. A name lookup
 * takes the entry for a culture from CultureSpecificCoffeeNames unless that culture is en-US or
 * has no entry, and otherwise falls back to CoffeeName. Producer lists join one producer name with
 * slash-prefixed collaborator names. Equality and hashing rest on Id alone.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ZalroDex.Common.Models.CustomBeverageModels;
using ZalroDex.Common.Serialization;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;

namespace ZalroDex.Common.Models.CoffeeModels
{
    [BsonIgnoreExtraElements]
    public class Coffee : Beverage
    {
        /// <summary>
        /// Both collections start empty so a new Coffee can be filled in and serialized without
        /// null checks.
        /// </summary>
        public Coffee ()
        {
            Collaborators = new List<BeverageProducer> ();
            CultureSpecificCoffeeNames = new Dictionary<string, string> ();
        }

        public override string BeverageName
        {
            get { return CoffeeName; }
        }

        [Obsolete]
        public CoffeeProducer CoffeeProducer { get; set; }

        public string BeanLocation { get; set; }

        public string CoffeeName { get; set; }

        /// <summary>
        /// Typed view of CoffeeStyle through the base member; BsonIgnore stops the style from being
        /// written twice.
        /// </summary>
        [BsonIgnore]
        public override BeverageStyle BeverageStyle
        {
            get { return this.CoffeeStyle; }
        }

        public CoffeeStyle CoffeeStyle { get; set; }

        public string StyleVariation { get; set; }

        public string StyleVariationPrefix { get; set; }

        public List<VarietalMakeup> Varietal { get; set; }

        public string Roasting { get; set; }

        public double Acidity { get; set; }

        public string ElevationRange { get; set; }

        public List<string> Attributes { get; set; }

        public string CoffeeUrl { get; set; }

        public Dictionary<string, string> CultureSpecificCoffeeNames { get; set; }

        /// <summary>
        /// Joins the base BeverageProducer's culture-aware name with CollaboratorList, so a null
        /// BeverageProducer makes this getter throw.
        /// </summary>
        [BsonIgnore]
        public string FullCoffeeProducerList
        {
            get
            {
                return this.BeverageProducer.CultureAwareBeverageProducerName + CollaboratorList;
            }
        }

        /// <summary>
        /// Aggregate starts from an empty string and prefixes each collaborator with a slash.
        /// Collaborators A and B give "/A/B", no collaborators gives "", and a null list also gives
        /// "".
        /// </summary>
        public string SpecifiedCultureCollaboratorList (string cultureName)
        {
            return Collaborators != null
                       ? Collaborators.Aggregate (
                           string.Empty, (current, coffeeProducer) => current + "/" + coffeeProducer.SpecifiedCultureAwareBeverageProducerName(cultureName))
                       : string.Empty;
        }

        [BsonIgnore]
        public override string ResolvedLogoImageUrl
        {
            get
            {
                // Falls back to the producer's logo when this coffee has no logo of its own,
                // whether that field is null or empty.
                return !string.IsNullOrEmpty(LogoImageUrl) ? LogoImageUrl : this.BeverageProducer.LogoImageUrl;
            }
        }

        /// <summary>
        /// The prefix plus a space is left-trimmed, so a missing prefix adds nothing. For example,
        /// no prefix, style "Espresso" and variation "Decaf" give "Espresso Decaf". With the
        /// variation also missing, the final Trim removes the trailing space and leaves "Espresso".
        /// </summary>
        [BsonIgnore]
        public override string FullStyleName
        {
            get
            {
                return
                    ((StyleVariationPrefix + " ").TrimStart() + 
                    (this.CoffeeStyle != null ? this.CoffeeStyle.CultureAwareStyleName : "") + 
                    " " + StyleVariation).Trim();
            }
        }

        /// <summary>
        /// Builds exactly the same string as FullStyleName, since coffee has no extra segments.
        /// </summary>
        [BsonIgnore]
        public override string ExpandedStyleName
        {
            get
            {
                return
                    ((StyleVariationPrefix + " ").TrimStart() + 
                    (this.CoffeeStyle != null ? this.CoffeeStyle.CultureAwareStyleName : "") +
                    " " + StyleVariation).Trim();
            }
        }

        [BsonIgnore]
        public override string CultureAwareBeverageName
        {
            get
            {
                // en-US always falls back to CoffeeName, even if the dictionary holds an en-US
                // entry.
                var currentCulture = CultureInfo.CurrentUICulture.Name;
                return currentCulture != "en-US" && CultureSpecificCoffeeNames != null &&
                       CultureSpecificCoffeeNames.ContainsKey(currentCulture)
                           ? CultureSpecificCoffeeNames[currentCulture]
                           : CoffeeName;
            }
        }

        /// <summary>
        /// Same rule for a caller-chosen culture. For example, "fr-FR" with a matching key returns
        /// that entry, while "en-US" or an absent key returns CoffeeName.
        /// </summary>
        public override string SpecifiedCultureBeverageName (string cultureName)
        {
            return cultureName != "en-US" && CultureSpecificCoffeeNames != null &&
                   CultureSpecificCoffeeNames.ContainsKey(cultureName)
                       ? CultureSpecificCoffeeNames[cultureName]
                       : CoffeeName;
        }

        /// <summary>
        /// Starts from the culture-aware name of the CoffeeProducer property and appends
        /// CollaboratorList.
        /// </summary>
        public override string FullProducerList
        {
            get
            {
                return this.CoffeeProducer.CultureAwareBeverageProducerName + CollaboratorList;
            }
        }

        /// <summary>
        /// For producer P with collaborators A and B, this returns "P/A/B", each name resolved for
        /// cultureName.
        /// </summary>
        public override string SpecifiedCultureFullProducerList (string cultureName)
        {
            return this.CoffeeProducer.SpecifiedCultureAwareBeverageProducerName(cultureName) + SpecifiedCultureCollaboratorList(cultureName);
        }

        [BsonIgnore]
        public override int StyleColor
        {
            // When no style is set, the color is 0.
            get { return this.CoffeeStyle != null ? this.CoffeeStyle.Color : 0; }
        }

        /// <summary>
        /// A Coffee matches another only when that one has a non-null, equal Id, so a coffee
        /// without an Id matches none, itself included. Any non-Coffee goes to the base Equals.
        /// </summary>
        public override bool Equals (object obj)
        {
            if (obj is Coffee)
            {
                var coffee = (Coffee)obj;
                return coffee.Id != null && coffee.Id.Equals(Id);
            }
            
            return base.Equals(obj        );
        }

        /// <summary>
        /// A null Id hashes to -1, which keeps the hash in step with Equals on Id.
        /// </summary>
        public override int GetHashCode ()
        {
            return Id?.GetHashCode() ?? -1;
        }
    }
}
