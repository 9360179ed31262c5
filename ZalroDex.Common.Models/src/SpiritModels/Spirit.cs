/*
 * Models a spirit as a Beverage stored in MongoDB, routing the base name, style, producer and logo
 * members to spirit data. Localized names come from looking up a culture name in
 * CultureSpecificSpiritNames, falling back to SpiritName; producer lists join the producer's
 * localized name with slash-prefixed collaborators. Computed members carry BsonIgnore so they are
 * not written to the stored document, and identity rests on Id alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalroDex.Common.ModelInterfaces;
using System.Globalization;
using MongoDB.Bson.Serialization.Attributes;

namespace ZalroDex.Common.Models.SpiritModels
{
    /// <summary>
    /// Fields in a stored document with no matching property are skipped on load instead of raising
    /// an error.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class Spirit : Beverage
    {
        /// <summary>
        /// Starts with empty collaborator and name collections so lookups work on a new instance.
        /// </summary>
        public Spirit()
        {
            this.Collaborators = new List<BeverageProducer>();
            this.CultureSpecificSpiritNames = new Dictionary<string, string>();
        }

        public override string BeverageName
        {
            get
            {
                return this.SpiritName;
            }
        }

        public string SpiritName
        {
            get;
            set;
        }

        public string BatchId
        {
            get;
            set;
        }

        public DateTime? BatchDate
        {
            get;
            set;
        }

        public SpiritStyle SpiritStyle
        {
            get;
            set;
        }

        public string StyleVariationPrefix
        {
            get;
            set;
        }

        public string StyleVariation
        {
            get;
            set;
        }

        public double? OriginalGravity
        {
            get;
            set;
        }

        public double? FinalGravity
        {
            get;
            set;
        }

        public List<string> Attributes
        {
            get;
            set;
        }

        public string SpiritUrl
        {
            get;
            set;
        }

        public Dictionary<string, string> CultureSpecificSpiritNames
        {
            get;
            set;
        }

        [BsonIgnore]
        public string CultureAwareSpiritName
        {
            get
            {
                // en-US never consults the dictionary; it, and any culture without an entry, gets
                // BeverageName, which is SpiritName. Example: fr-FR with an fr-FR entry returns
                // that entry, de-DE without one returns SpiritName.
                string cultureName = CultureInfo.CurrentUICulture.Name;
                if (cultureName != "en-US" && this.CultureSpecificSpiritNames != null && this.CultureSpecificSpiritNames.ContainsKey(cultureName))
                {
                    return this.CultureSpecificSpiritNames[cultureName];
                }
                else
                {
                    return this.BeverageName;
                }
            }
        }

        /// <summary>
        /// Same lookup as CultureAwareSpiritName, but for a given culture name instead of the
        /// current UI culture.
        /// </summary>
        public string SpecifiedCultureSpiritName(string cultureName)
        {
            if (cultureName != "en-US" && this.CultureSpecificSpiritNames != null && this.CultureSpecificSpiritNames.ContainsKey(cultureName))
            {
                return this.CultureSpecificSpiritNames[cultureName];
            }
            else
            {
                return this.BeverageName;
            }
        }

        public string SpecifiedCultureCollaboratorList(string cultureName)
        {
            // Each collaborator name gets a leading slash, so collaborators A and B give "/A/B",
            // ready to append to the producer name; a null list gives an empty string.
            return Collaborators != null ? Collaborators.Aggregate(string.Empty, (current, brewery) => current + "/" + brewery.SpecifiedCultureAwareBeverageProducerName(cultureName)) : string.Empty;
        }

        [BsonIgnore]
        public string FullBreweryList
        {
            get
            {
                return this.BeverageProducer.CultureAwareBeverageProducerName + this.CollaboratorList;
            }
        }

        /// <summary>
        /// Producer "Main" with collaborators A and B yields "Main/A/B".
        /// </summary>
        public string SpecifiedCultureFullBreweryList(string cultureName)
        {
            return this.BeverageProducer.SpecifiedCultureAwareBeverageProducerName(cultureName) + this.SpecifiedCultureCollaboratorList(cultureName);
        }

        [BsonIgnore]
        public override BeverageStyle BeverageStyle => this.SpiritStyle;

        [BsonIgnore]
        public override string CultureAwareBeverageName { get => CultureAwareSpiritName; }
        public override string SpecifiedCultureBeverageName(string cultureName)
        {
            if (cultureName != "en-US" && this.CultureSpecificSpiritNames != null && this.CultureSpecificSpiritNames.ContainsKey(cultureName))
            {
                return this.CultureSpecificSpiritNames[cultureName];
            }
            else
            {
                return this.BeverageName;
            }
        }

        [BsonIgnore]
        public override string FullProducerList 
        {
            get
            {
                // With no producer, the list is the literal text "missing".
                if (BeverageProducer == null)
                {
                    return "missing";
                }
                else
                {
                    return BeverageProducer.CultureAwareBeverageProducerName + this.CollaboratorList;
                }
            }
        }

        public override string SpecifiedCultureFullProducerList(string cultureName) 
        {
            return this.BeverageProducer.SpecifiedCultureAwareBeverageProducerName(cultureName) + this.SpecifiedCultureCollaboratorList(cultureName);
        }

        [BsonIgnore]
        public override string ResolvedLogoImageUrl => !string.IsNullOrEmpty(this.LogoImageUrl) ? this.LogoImageUrl : base.BeverageProducer.LogoImageUrl;

        [BsonIgnore]
        public override string FullStyleName => (this.StyleVariationPrefix + " ").TrimStart() + (this.SpiritStyle != null ? this.SpiritStyle.CultureAwareStyleName : "") + (" " + this.StyleVariation).TrimEnd();

        [BsonIgnore]
        public override string ExpandedStyleName => (this.StyleVariationPrefix + " ").TrimStart() + (this.SpiritStyle != null ? this.SpiritStyle.CultureAwareStyleName : "") + (" " + this.StyleVariation).TrimEnd();

        [BsonIgnore]
        public override int StyleColor => (this.SpiritStyle != null ? this.SpiritStyle.Color : 0);
        /// <summary>
        /// Spirits are equal only when the other's Id is non-null and matches this Id; other object
        /// types defer to the base comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is Spirit)
            {
                Spirit sObj = (Spirit)obj;
                return sObj.Id != null && sObj.Id.Equals(this.Id);
            }
            else
            {
                return base.Equals(obj);
            }
        }

        /// <summary>
        /// Hashes Id so spirits equal by Id share a hash; a null Id hashes to -1.
        /// </summary>
        public override int GetHashCode()
        {
            return Id != null ? Id.GetHashCode() : -1;
        }
    }
}
