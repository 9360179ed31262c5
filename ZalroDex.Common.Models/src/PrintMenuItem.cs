/*
 * Holds one flat row of a printed menu: tap placement, beverage and producer names, style,
 * category and type, descriptions, strength figures and prices. The price list appears twice, once
 * whole in Prices and once as nine numbered Price/Size pairs. Nothing here fills either form or
 * keeps them in step.
 */
using System.Collections.Generic;

namespace ZalroDex.Common.Models
{
    /// <summary>
    /// One flat row of a printed menu; Price1..Price9 and Size1..Size9 hold the first nine prices.
    /// </summary>
    public class PrintMenuItem
    {
        /// <summary>
        /// TapOrder is an int while MenuItemDisplayDetail.DisplayOrder is an int?; the row always
        /// carries a number.
        /// </summary>
        public int TapOrder { get; set; }
        public string TapName { get; set; }
        public string TapGroup { get; set; }
        public string FullBeverageName { get; set; }
        public string ProducerName { get; set; }
        public string BeverageName { get; set; }
        public string BeverageStyle { get; set; }
        public string ShortBeverageStyle { get; set; }
        public string BeverageCategory { get; set; }
        /// <summary>
        /// An int copied beside the category name, so rows can be sorted like
        /// BeverageCategory.DisplayOrder without loading the category.
        /// </summary>
        public int BeverageCategoryDisplayOrder { get; set; }
        public string BeverageType { get; set; }
        public string LogoImageUrl { get; set; }
        public string Location { get; set; }
        public string CustomBeverageDescription { get; set; }
        public string ItemDescription { get; set; }
        /// <summary>
        /// A null Abv or Ibu leaves the value unset, which stays distinct from 0.
        /// </summary>
        public double? Abv { get; set; }
        public double? Ibu { get; set; }
        /// <summary>
        /// Holds the whole list; any price past the ninth has no numbered field below and appears
        /// only here.
        /// </summary>
        public List<ItemPrice> Prices { get; set; }
        /// <summary>
        /// Price n pairs with Size n; each Size is a string, unlike the double ItemPrice.Size.
        /// </summary>
        public double? Price1 { get; set; }
        public string Size1 { get; set; }
        public double? Price2 { get; set; }
        public string Size2 { get; set; }
        public double? Price3 { get; set; }
        public string Size3 { get; set; }
        public double? Price4 { get; set; }
        public string Size4 { get; set; }
        public double? Price5 { get; set; }
        public string Size5 { get; set; }
        public double? Price6 { get; set; }
        public string Size6 { get; set; }
        public double? Price7 { get; set; }
        public string Size7 { get; set; }
        public double? Price8 { get; set; }
        public string Size8 { get; set; }
        public double? Price9 { get; set; }
        public string Size9 { get; set; }
    }
}
