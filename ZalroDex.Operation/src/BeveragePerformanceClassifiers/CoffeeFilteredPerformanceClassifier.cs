/*
 * Builds a coffee performance report. Products of beverage type "Coffee" are filtered by an
 * optional category and an optional style, where a style also admits kegs whose style descends
 * from it. The remaining products are then grouped by full beverage name with per-group keg
 * averages. SetStyleList supplies the style hierarchy that both the style lookup and KegIsInStyle
 * walk, so it must run before any classification with a style selected. GetSelectedProducts reads
 * the product list left by the last ClassifyProducts call.
 */
using System.Collections.Generic;
using System.Linq;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.CoffeeModels;
using ZalroDex.Operation.Models;

namespace ZalroDex.Operation.BeveragePerformanceClassifiers
{
    public class CoffeeFilteredPerformanceClassifier : IBeveragePerformanceClassifier
    {
        private List<MenuItem> _products;
        private List<CoffeeStyle> _coffeeStyleList;
        private BeverageStyleTreeItem _selectedStyle;
        private string _selectedCategory;

        public List<ReportItem> ClassifyProducts(IEnumerable<MenuItem> products, BeverageStyleTreeItem beverageStyleTreeItem, string beverageCategory)
        {
            _selectedStyle = beverageStyleTreeItem;
            _selectedCategory = beverageCategory;

            if (_selectedStyle != null)
            {
                var styleIdToCheck = _selectedStyle.BeverageStyleId;
                // First throws when the selected style's id is not in the list given to
                // SetStyleList.
                var coffeeStyle = _coffeeStyleList.First(bs => bs.Id == styleIdToCheck);

                // A null or empty category skips the category test. The null checks on Beverage
                // and CoffeeStyle run before KegIsInStyle, which dereferences both.
                _products = new List<MenuItem>(products.Where(p =>
                    p.MenuItemProductDetail.BeverageType == "Coffee" &&
                    (string.IsNullOrEmpty(beverageCategory) || (p.MenuItemProductDetail.BeverageCategory == _selectedCategory)) &&
                    ((Keg)p.MenuItemProductDetail).Beverage != null &&
                    ((Coffee)((Keg)p.MenuItemProductDetail).Beverage).CoffeeStyle != null &&
                    KegIsInStyle((Keg)p.MenuItemProductDetail, coffeeStyle)));
            }
            else
            {
                // With no style selected, every coffee in the category is kept.
                _products = new List<MenuItem>(products.Where(p => p.MenuItemProductDetail.BeverageType == "Coffee" && (string.IsNullOrEmpty(beverageCategory) || p.MenuItemProductDetail.BeverageCategory == _selectedCategory)));
            }

            // Grouping by FullBeverageName gives one row per beverage, using the same averaging
            // formulas as the category classifier. For example, income 120 over TimeOn 240 yields
            // a rate of 30, and kegs with zero TimeOn add 0 to the average.
            var unsortedReportItems = _products.GroupBy(p => p.MenuItemProductDetail.FullBeverageName).Select(g => new ReportItem
            {
                Classifier = g.Key,
                AverageTimeOn = g.Average(a => ((Keg) a.MenuItemProductDetail).TimeOn) / 60,
                AverageGeneratedIncome = g.Average(a => ((Keg) a.MenuItemProductDetail).GeneratedIncome),
                AverageIncomePerHour = g.Average(a => ((Keg) a.MenuItemProductDetail).TimeOn > 0 ? ((Keg) a.MenuItemProductDetail).GeneratedIncome / ((Keg) a.MenuItemProductDetail).TimeOn * 60 : 0),
                AverageProfitPerHour = g.Average(a => (((Keg) a.MenuItemProductDetail).TimeOn > 0 && ((Keg) a.MenuItemProductDetail).KegPrice.HasValue) ? (((Keg) a.MenuItemProductDetail).GeneratedIncome - (double) ((Keg) a.MenuItemProductDetail).KegPrice.Value) / ((Keg) a.MenuItemProductDetail).TimeOn * 60 : 0),
                AveragePercentConsumptionBySample = g.Average(a => ((Keg) a.MenuItemProductDetail).PercentConsumedBySamples.GetValueOrDefault()) * 100
            });

            return unsortedReportItems.ToList();
        }

        public IEnumerable<MenuItem> GetSelectedProducts(string selectionCriteria)
        {
            // FullBeverageName is the grouping key, so a report row's Classifier returns exactly
            // the products averaged into it.
            return _products.Where(p => p.MenuItemProductDetail.FullBeverageName == selectionCriteria);
        }


        public void SetBeverageTypeList(IEnumerable<string> beverageTypes)
        {
        }

        public void SetStyleList(IEnumerable<BeverageStyle> beverageStyles)
        {
            // Cast is enumerated by ToList here, so any style that is not a CoffeeStyle throws at
            // this call.
            _coffeeStyleList = beverageStyles.Cast<CoffeeStyle>().ToList();
        }

        public void SetCategoryList(IEnumerable<string> beveragCategories)
        {
        }

        private bool KegIsInStyle(Keg keg, CoffeeStyle coffeeStyle)
        {
            var coffeeKeg = (Coffee) keg.Beverage;
            var styleIsInSearchStyle = false;

            var styleToCheck = coffeeKeg.CoffeeStyle;
            // A direct match on the keg's own style succeeds without walking the hierarchy.
            if (styleToCheck.Id == coffeeStyle.Id)
                styleIsInSearchStyle = true;
            else
            {
                while (styleToCheck != null)
                {
                    // Steps to the first listed style whose Id is among the current style's
                    // ParentIds, so with several parents only that one is followed. For example,
                    // searching for style 1 from a keg of style 3, whose parent is 2 and whose
                    // parent is 1, checks 3, then 2, then matches 1. The loop ends when no parent
                    // is found.
                    styleToCheck = _coffeeStyleList.FirstOrDefault(bs => styleToCheck.ParentIds.Contains(bs.Id));
                    if (styleToCheck != null && coffeeStyle.Id == styleToCheck.Id)
                    {
                        styleIsInSearchStyle = true;
                        break;
                    }
                }
            }

            return styleIsInSearchStyle;
        }
    }
}
