/*
 * Models a wine as a Beverage stored in MongoDB: names with per-culture translations, vineyard,
 * vintage, type, colour, grape makeup and origin. It overrides the Beverage display members so
 * that names, producer lists, logo and style text come from these fields; those members are
 * BsonIgnore and are never stored. The culture-specific producer list joins the main
 * BeverageProducer's name with each collaborator's name, and the style text comes from the
 * Varietal list. Equality and hashing use only Id.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MongoDB.Bson.Serialization.Attributes;

namespace ZalroDex.Common.Models.WineModels
{
    [BsonIgnoreExtraElements]
    public class Wine : Beverage
    {
        public Wine()
        {
            // Varietal starts empty rather than null because FullStyleName and ExpandedStyleName
            // read Varietal.Count.
            Varietal = new List<VarietalMakeup>();
            Collaborators = new List<BeverageProducer>();
            CultureSpecificWineNames = new Dictionary<string, string>();
        }

        public string VinTankId { get; set; }
        [Obsolete]
        public Winery Winery { get; set; }

        public override string BeverageName => WineName;

        public string WineName { get; set; }
        public Dictionary<string,string> CultureSpecificWineNames { get; set; }
        public string Designation { get; set; }
        public string Vineyard { get; set; }
        public string VineyardWebSite { get; set; }
        public string VineyardId { get; set; }
        public string Cru { get; set; }
        public string Vintage { get; set; }
        public string Type { get; set; }
        public int Color { get; set; }
        public List<VarietalMakeup> Varietal { get; set; }
        public string Country { get; set; }
        public string CountryId { get; set; }
        public string Region { get; set; }  
        public string RegionId { get; set; }
        public string Subregion { get; set; }
        public string SubregionId { get; set; }
        public string Appellation { get; set; }
        public string AppellationId { get; set; }
        public string WineUrl { get; set; }
        public string LabelUrl { get; set; }
        public string PronunciationUrl { get; set; }
       
        [BsonIgnore]
        public override string CultureAwareBeverageName
        {
            get
            {
                var cultureName = CultureInfo.CurrentUICulture.Name;
                return cultureName != "en-US" && CultureSpecificWineNames != null && CultureSpecificWineNames.ContainsKey(cultureName) ? CultureSpecificWineNames[cultureName] : WineName;
            }
        }

        public override string SpecifiedCultureBeverageName(string cultureName)
        {
            return cultureName != "en-US" && CultureSpecificWineNames != null && CultureSpecificWineNames.ContainsKey(cultureName) ? CultureSpecificWineNames[cultureName] : WineName;
        }

        public string SpecifiedCultureCollaboratorList(string cultureName)
        {
            // Starting from an empty string, each collaborator adds a slash and then its name:
            // collaborators A and B give "/A/B", and an empty or null list gives an empty string.
            return Collaborators != null ? Collaborators.Aggregate(string.Empty, (current, winery) => current + "/" + winery.SpecifiedCultureAwareBeverageProducerName(cultureName)) : string.Empty;
        }

        [BsonIgnore] 
        public override string FullProducerList => BeverageProducer.CultureAwareBeverageProducerName + CollaboratorList;

        [BsonIgnore]
        public override BeverageStyle BeverageStyle => null;

        public override string SpecifiedCultureFullProducerList(string cultureName)
        {
            // No separator is added here because each collaborator brings its own leading slash:
            // producer P with A and B gives "P/A/B".
            return BeverageProducer.SpecifiedCultureAwareBeverageProducerName(cultureName) + SpecifiedCultureCollaboratorList(cultureName);
        }

        /// <summary>
        /// The wine's own logo takes precedence; a null or empty LogoImageUrl falls back to the
        /// producer's logo.
        /// </summary>
        [BsonIgnore]
        public override string ResolvedLogoImageUrl => !string.IsNullOrEmpty(LogoImageUrl) ? LogoImageUrl : BeverageProducer.LogoImageUrl;

        /// <summary>
        /// No grapes give an empty string, one grape gives its name, and two or more give Type plus
        /// " Blend", so Type Red with Merlot and Syrah gives "Red Blend".
        /// </summary>
        [BsonIgnore]
        public override string FullStyleName => Varietal.Count == 0 ? string.Empty : Varietal.Count == 1 ? Varietal[0].Varietal : Type + " Blend";

        [BsonIgnore]
        public override string ExpandedStyleName => Varietal.Count == 0 ? string.Empty : Varietal.Count == 1 ? Varietal[0].Varietal : Type + " Blend";

        [BsonIgnore]
        public override int StyleColor => Color;
        
        public override bool Equals(object obj)
        {
            if (obj is Wine)
            {
                var item = (Wine)obj;
                // A wine with a null Id equals no other wine, itself included.
                return item.Id != null && item.Id.Equals(Id);
            }
            else
                return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // All wines without an Id hash to -1, which agrees with Equals.
            if (Id == null)
                return -1;
            else
                return Id.GetHashCode();
        }
    }
}
