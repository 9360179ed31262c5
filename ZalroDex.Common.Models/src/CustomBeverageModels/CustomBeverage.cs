/*
 * Adapts a user-defined beverage to the Beverage base without separate producer or style records.
 * Producer, name, logo, style text and color are all derived from plain company and description
 * fields on this object.
 */
using ZalroDex.Common.Models.CoffeeModels;
using ZalroDex.Common.Serialization;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace ZalroDex.Common.Models.CustomBeverageModels
{
    [BsonIgnoreExtraElements]
    public class CustomBeverage : Beverage
    {
        public override string BeverageName
        {
            get { return CustomBeverageName; }
        }
        
        /// <summary>
        /// Builds a new CustomBeverageProducer on every read, locked for editing. Two reads give
        /// different objects, yet they compare equal through Id when CompanyId is non-null.
        /// </summary>
        public override BeverageProducer BeverageProducer
        {
            get
            {
                return new CustomBeverageProducer() {Id = CompanyId, CompanyName = CompanyName, LockedForEditing = true};
            }
        }

        /// <summary>
        /// Custom beverages carry no style object, so callers of BeverageStyle receive null.
        /// </summary>
        [BsonIgnore]
        public override BeverageStyle BeverageStyle
        {
            get
            {
                return null;
            }
        }
        
        public string CustomBeverageName { get; set; }

        public string CompanyId { get; set; }

        public string CompanyName { get; set; }

        public string CompanyLogoUrl { get; set; }
        
        public string BeverageDescription { get; set; }

        public int BeverageColor { get; set; }

        /// <summary>
        /// Ignores culture and always returns CustomBeverageName.
        /// </summary>
        public override string CultureAwareBeverageName
        {
            get
            {
                return this.CustomBeverageName;
            }
        }

        public override string SpecifiedCultureBeverageName (string cultureName)
        {
            return this.CustomBeverageName;
        }

        public override string FullProducerList
        {
            get
            {
                return this.CompanyName;
            }
        }

        public override string SpecifiedCultureFullProducerList (string cultureName)
        {
            return this.CompanyName;
        }

        /// <summary>
        /// Uses LogoImageUrl when it is non-empty, otherwise CompanyLogoUrl.
        /// </summary>
        public override string ResolvedLogoImageUrl
        {
            get
            {
                return !string.IsNullOrEmpty(LogoImageUrl) ? LogoImageUrl : this.CompanyLogoUrl;
            }
        }

        /// <summary>
        /// The description takes the place of a style name here, and ExpandedStyleName returns the
        /// same text.
        /// </summary>
        public override string FullStyleName
        {
            get { return this.BeverageDescription; }
        }

        public override string ExpandedStyleName
        {
            get { return this.BeverageDescription; }
        }

        /// <summary>
        /// The stored BeverageColor is returned directly; there is no style to read a color from.
        /// </summary>
        public override int StyleColor
        {
            get { return this.BeverageColor; }
        }
    }
}
