/*
 * Describes one price option of a product, with sizes, price, calories, glassware and flags that
 * control where it shows. PrivateApiData tags the employee price, POS modifier, UPC code and cost
 * per ounce.
 */
using MongoDB.Bson.Serialization.Attributes;
using ZalroDex.Common.Serialization;

namespace ZalroDex.Common.Models
{
    /// <summary>
    /// One price of a product, e.g. a 16 oz pour; Size is in ounces.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class ItemPrice
    {
        /// <summary>
        /// No BsonId attribute or id generator is set here, so the Id stays null unless the caller
        /// sets it.
        /// </summary>
        public string Id { get; set; }
        public string DisplayName { get; set; }
        public double Size { get; set; }
        public double DisplaySize { get; set; }
        /// <summary>
        /// Nullable, so a price that was never set (null) stays distinct from a real price of 0;
        /// the same holds for EmployeePrice and Calories.
        /// </summary>
        public double? Price { get; set; }
        [PrivateApiData]
        public double? EmployeePrice { get; set; }
        public double? Calories { get; set; }
        public string Glassware { get; set; }
        [PrivateApiData]
        public string PosModifier { get; set; }
        [PrivateApiData]
        public string UPCCode { get; set; }
        /// <summary>
        /// Quantity is a double while FractionalQuantity is an int; nothing here links the two
        /// values.
        /// </summary>
        public double Quantity { get; set; }
        public int FractionalQuantity { get; set; }
        [PrivateApiData]
        public double CostOz { get; set; }
        public bool DisplayOnMenu { get; set; }
        public bool DisplayOnMobile { get; set; }
        public bool CanToGo { get; set; }
        public bool Deactivated { get; set; }
        public bool Discounted { get; set; }
    }
}
