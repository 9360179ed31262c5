/*
 * Builds performance report rows for coffee menu items grouped by coffee style. SetStyleList must
 * supply the style list before ClassifyProducts runs. ClassifyProducts filters the products,
 * stores them with the chosen style and category in fields, and emits one row per style that has
 * matching items. GetSelectedProducts reads those stored fields to return the items behind one
 * row, so it reflects only the latest ClassifyProducts call. Style membership is resolved by
 * walking ParentIds upward through the style list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.CoffeeModels;
using ZalroDex.Operation.Models;

namespace ZalroDex.Operation.BeveragePerformanceClassifiers
{
    public class CoffeeStylePerformanceClassifier: IBeveragePerformanceClassifier
    {
        /// <summary>
        /// Filtered coffee items from the last ClassifyProducts call; each has a non-null Beverage
        /// with a non-null CoffeeStyle, which the later casts and Id lookups rely on.
        /// </summary>
        private List<MenuItem> _products;
        private List<CoffeeStyle> _coffeeStyleList;
        private BeverageStyleTreeItem _selectedStyle;
        private string _selectedCategory;
 
        public List<ReportItem> ClassifyProducts (IEnumerable<MenuItem> products, 
                                                  BeverageStyleTreeItem beverageStyleTreeItem,
                                                  string beverageCategory)
        {
            _selectedStyle = beverageStyleTreeItem;
            _selectedCategory = beverageCategory;

            // The Beverage null check runs before the cast to Coffee, so items without a beverage
            // are dropped rather than dereferenced; a null or empty category turns category
            // filtering off.
            _products = products.Where(p =>
                            p.MenuItemProductDetail.Beverage != null &&
                            p.MenuItemProductDetail.BeverageType == "Coffee" &&
                            (string.IsNullOrEmpty(beverageCategory) || p.MenuItemProductDetail.BeverageCategory == _selectedCategory) &&
                            ((Coffee) p.MenuItemProductDetail.Beverage).CoffeeStyle != null).ToList();

            string selectedCoffeeStyleId = null;
            if (_selectedStyle != null)
                selectedCoffeeStyleId = _selectedStyle.BeverageStyleId;

            var results = new List<ReportItem>();
            IEnumerable<CoffeeStyle> subStyles;
            if (beverageStyleTreeItem != null)
            {
                // First add the style in question, so user can see the average for all child substyles compared to the selected style
                // start by matching all items in the bar to the selected style
                List<MenuItem> matchingItems =
                    _products.Where(
                        p => ((Coffee)p.MenuItemProductDetail.Beverage).CoffeeStyle.Id == selectedCoffeeStyleId).ToList();
                // Add report item if we have anything
                if (matchingItems.Count > 0)
                {
                    // Each value is an average over all matching items. With TimeOn 120 and
                    // GeneratedIncome 30, AverageTimeOn is 2 and AverageIncomePerHour is 30 / 120
                    // * 60 = 15. Items with TimeOn 0 add 0 to the hourly averages but still count
                    // in the divisor, as do items without a KegPrice for profit. A null
                    // PercentConsumedBySamples counts as 0 before scaling by 100. Each detail is
                    // cast to Keg, so any other detail type throws.
                    var reportItem = new ReportItem
                    {
                        Classifier = beverageStyleTreeItem.BeverageStyleName, 
                        ClassifierId = beverageStyleTreeItem.BeverageStyleId, 
                        AverageTimeOn = matchingItems.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn)/60,
                        AverageGeneratedIncome = matchingItems.Average(a => ((Keg)a.MenuItemProductDetail).GeneratedIncome),
                        AverageIncomePerHour = matchingItems.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn > 0 ? (((Keg)a.MenuItemProductDetail).GeneratedIncome / ((Keg)a.MenuItemProductDetail).TimeOn) * 60 : 0),
                        AverageProfitPerHour = matchingItems.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn > 0 && ((Keg)a.MenuItemProductDetail).KegPrice != null ? (((Keg)a.MenuItemProductDetail).GeneratedIncome - (double)((Keg)a.MenuItemProductDetail).KegPrice.Value) / ((Keg)a.MenuItemProductDetail).TimeOn * 60 : 0),
                        AveragePercentConsumptionBySample = (matchingItems.Average(a => ((Keg)a.MenuItemProductDetail).PercentConsumedBySamples.GetValueOrDefault())*100)
                    }; 
                    results.Add(reportItem);
                }

                // Only styles that list the selected id among their ParentIds become rows, which
                // means direct children only; each child row still counts items in deeper styles
                // through KegIsInStyle.
                subStyles = _coffeeStyleList.Where(bs => bs.ParentIds.Contains(selectedCoffeeStyleId)).ToList();
            }
            else
            {
                // With no selected style, rows come from the styles that IsLeafStyle accepts.
                subStyles = _coffeeStyleList.Where(IsLeafStyle).ToList();
            }

            foreach (var iCoffeeStyle in subStyles)
            {
                // Unlike the selected-style row, an item matches when its own style is this style
                // or when this style is reached by walking up from the item's style.
                List<MenuItem> matchingItems =
                    _products.Where(p => KegIsInStyle((Keg)p.MenuItemProductDetail, iCoffeeStyle)).ToList();
                if (matchingItems.Count > 0)
                {
                    var reportItem = new ReportItem {
                        Classifier = iCoffeeStyle.StyleName, 
                        ClassifierId = iCoffeeStyle.Id,
                        AverageTimeOn = matchingItems.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn)/60,
                        AverageGeneratedIncome = matchingItems.Average(a => ((Keg)a.MenuItemProductDetail).GeneratedIncome),
                        AverageIncomePerHour = matchingItems.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn > 0 ? (((Keg)a.MenuItemProductDetail).GeneratedIncome / ((Keg)a.MenuItemProductDetail).TimeOn) * 60 : 0),
                        AverageProfitPerHour = matchingItems.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn > 0 && ((Keg)a.MenuItemProductDetail).KegPrice != null ? (((Keg)a.MenuItemProductDetail).GeneratedIncome - (double)((Keg)a.MenuItemProductDetail).KegPrice.Value) / ((Keg)a.MenuItemProductDetail).TimeOn * 60 : 0),
                        AveragePercentConsumptionBySample = (matchingItems.Average(a => ((Keg)a.MenuItemProductDetail).PercentConsumedBySamples.GetValueOrDefault())*100)
                    };
                    results.Add(reportItem);
                }
            }
            
            var retList = results.ToList();
            return retList;
        }

        public IEnumerable<MenuItem> GetSelectedProducts(string selectionCriteria)
        {
            // Criteria equal to the selected style's name return the items tagged with exactly
            // that style, which are the items behind the first row ClassifyProducts built.
            if (_selectedStyle != null && selectionCriteria == _selectedStyle.BeverageStyleName)
            {
                return _products.Where(p => p.MenuItemProductDetail.Beverage != null && p.MenuItemProductDetail.BeverageType == "Coffee" && ((Coffee)p.MenuItemProductDetail.Beverage).CoffeeStyle.Id == _selectedStyle.BeverageStyleId);
            }
            // Otherwise the first style with that StyleName is used, and items in it or below it
            // are returned; the filter runs only when the result is enumerated.
            var detailCoffeeStyle = _coffeeStyleList.FirstOrDefault(b => b.StyleName == selectionCriteria);
            return _products.Where(p => KegIsInStyle((Keg)p.MenuItemProductDetail, detailCoffeeStyle) );
        }

        public void SetBeverageTypeList(IEnumerable<string> beverageTypes)
        {
           // n/a
        }

        public void SetStyleList(IEnumerable<BeverageStyle> beverageStyles)
        {
            _coffeeStyleList = beverageStyles.Cast<CoffeeStyle>().ToList();
        }

        public void SetCategoryList(IEnumerable<string> beveragCategories)
        {
            // n/a
        }


        /// <summary>
        /// Returns true when the keg's coffee style is the target or has the target as an ancestor.
        /// Each step replaces the current style with the first listed style whose Id is among its
        /// ParentIds, so only one parent per level is followed, and the walk ends when no such
        /// style exists. Example: C has parent B, B has parent A, target is A: C is not A, step to
        /// B, step to A, found.
        /// </summary>
        private bool KegIsInStyle(Keg keg, CoffeeStyle coffeeStyle)
        {
            var bFound = false;
            CoffeeStyle styleToCheck = ((Coffee)keg.Beverage).CoffeeStyle;
            if (styleToCheck.Id == coffeeStyle.Id)
                bFound = true;
            else
            {
                while (styleToCheck != null)
                {
                    styleToCheck = _coffeeStyleList.FirstOrDefault(bs => styleToCheck.ParentIds.Contains(bs.Id));
                    if (styleToCheck != null)
                    {
                        if (coffeeStyle.Id == styleToCheck.Id)
                        {
                            bFound = true;
                            break;
                        }
                    }
                }
            }
            return bFound;
        }

        /// <summary>
        /// Walks upward from the style while the current one has any ParentIds and counts the
        /// styles on the way that some filtered item uses directly; it returns true only when
        /// exactly one does. Example: if items use both the style and its parent, the second hit
        /// resets the flag and stops, giving false. A style with no ParentIds is never checked and
        /// gives false.
        /// </summary>
        private bool IsLeafStyle(CoffeeStyle coffeeStyle)
        {
            var bFound = false;
            var coffeeStyleToCheck = coffeeStyle;
            while (coffeeStyleToCheck != null && coffeeStyleToCheck.ParentIds.Count > 0) 
            {
                var bInStyle = _products.Any(p => ((Coffee)p.MenuItemProductDetail.Beverage).CoffeeStyle.Id == coffeeStyleToCheck.Id);
                if (bInStyle)
                {
                    if (!bFound)
                        bFound = true;
                    else
                    {
                        bFound = false;
                        break;
                    }
                }
                coffeeStyleToCheck = _coffeeStyleList.FirstOrDefault(bs => (coffeeStyleToCheck).ParentIds.Contains(bs.Id) );
            }
            return bFound;
        }
    }
}
