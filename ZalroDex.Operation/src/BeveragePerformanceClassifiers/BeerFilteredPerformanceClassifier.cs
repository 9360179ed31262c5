/*
 * Selects beer menu items, optionally narrowed by category and by a chosen style, and averages
 * their sales figures per full beverage name into report items. A product passes the style filter
 * if its beer's style is the chosen one or reaches it by walking parent links through the style
 * list from SetStyleList. That list must be set before a style is chosen. GetSelectedProducts then
 * draws on the product list kept by the last ClassifyProducts call to return the members of one
 * report row.
 */
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.BeerModels;
using ZalroDex.Operation.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalroDex.Operation.BeveragePerformanceClassifiers
{
    public class BeerFilteredPerformanceClassifier : IBeveragePerformanceClassifier
    {
        /// <summary>
        /// Replaced on every ClassifyProducts call, and only by that call.
        /// </summary>
        private List<MenuItem> _products;
        private List<BeerStyle> _beerStyleList;
        private BeverageStyleTreeItem _selectedStyle;
        private string _selectedCategory;

        public List<ReportItem> ClassifyProducts(IEnumerable<MenuItem> products, BeverageStyleTreeItem beverageStyleTreeItem, string beverageCategory)
        {
            this._selectedStyle = beverageStyleTreeItem;
            this._selectedCategory = beverageCategory;
            if (this._selectedStyle != null)
            {
                // Needs SetStyleList first. Throws if the selected style id is not in that list.
                BeerStyle iBeerStyle = this._beerStyleList.First(bs => bs.Id == _selectedStyle.BeverageStyleId);
                // A null or empty category keeps all categories.
                this._products = new List<MenuItem>(products.Where(p => p.MenuItemProductDetail.BeverageType == "Beer" && (string.IsNullOrEmpty(beverageCategory) || p.MenuItemProductDetail.BeverageCategory == _selectedCategory)  && KegIsInStyle((Keg)p.MenuItemProductDetail, iBeerStyle)));
            }
            else
                this._products = new List<MenuItem>(products.Where(p => p.MenuItemProductDetail.BeverageType == "Beer" && (string.IsNullOrEmpty(beverageCategory) || p.MenuItemProductDetail.BeverageCategory == _selectedCategory)));

            // Items with zero TimeOn, or with no KegPrice for profit, add 0 but still count toward
            // the average, so they pull it down. Example: income 120 over a TimeOn of 60 gives 120
            // / 60 * 60 = 120 per hour, and a keg price of 60 gives (120 - 60) / 60 * 60 = 60. A
            // missing sample share counts as 0 and is scaled by 100.
            var classifiedProducts = this._products.GroupBy(p => p.MenuItemProductDetail.FullBeverageName)
                    .Select(g => new ReportItem()
                    {
                        Classifier = g.Key,
                        AverageTimeOn = g.Average(a => a.MenuItemProductDetail.TimeOn) / 60,
                        AverageGeneratedIncome = g.Average(a => a.MenuItemProductDetail.GeneratedIncome),
                        AverageIncomePerHour = g.Average(a => a.MenuItemProductDetail.TimeOn > 0 ? (a.MenuItemProductDetail.GeneratedIncome / a.MenuItemProductDetail.TimeOn * 60) : 0),
                        AverageProfitPerHour = g.Average(a => a.MenuItemProductDetail.TimeOn > 0 && a.MenuItemProductDetail.KegPrice.HasValue ? (a.MenuItemProductDetail.GeneratedIncome - a.MenuItemProductDetail.KegPrice.Value) / a.MenuItemProductDetail.TimeOn * 60 : 0),
                        AveragePercentConsumptionBySample = g.Average(a => a.MenuItemProductDetail.PercentConsumedBySamples ?? 0) * 100
                    });
            // GroupBy keeps groups in the order their names first appear in the filtered list.
            return classifiedProducts.ToList();
        }

        public IEnumerable<MenuItem> GetSelectedProducts(string selectionCriteria)
        {
            // Uses the list from the most recent ClassifyProducts call and throws before one.
            return this._products.Where(p => p.MenuItemProductDetail.FullBeverageName == selectionCriteria);
        }

        public void SetBeverageTypeList(IEnumerable<string> beverageTypes)
        {
        }

        public void SetStyleList(IEnumerable<BeverageStyle> beverageStyles)
        {
            // Throws if any style is not a BeerStyle.
            this._beerStyleList = beverageStyles.Cast<BeerStyle>().ToList();
        }

        public void SetCategoryList(IEnumerable<string> beveragCategories)
        {
        }

        /// <summary>
        /// Reads _beerStyleList, so SetStyleList must have run.
        /// </summary>
        private bool KegIsInStyle(Keg keg, BeerStyle beerStyle)
        {
            bool kegIsInStyle = false;

            // Throws if the keg's beverage is not a Beer.
            BeerStyle styleToCheck = ((Beer)keg.Beverage)?.BeerStyle;
            // A direct match on the keg's own style skips the parent walk.
            if (styleToCheck != null && styleToCheck.Id == beerStyle.Id)
                kegIsInStyle = true;
            else
            {
                // Example: keg style 5 has parent 3 and style 3 has parent 1; with style 1
                // selected, the first pass finds 3 and moves on, and the second finds 1 and
                // returns true.
                while (styleToCheck != null)
                {
                    // Takes only the first listed style whose Id is among the parents at each
                    // level. The walk stops when no parent is found, so parent links must not
                    // loop.
                    BeerStyle parentStyle = this._beerStyleList.FirstOrDefault(bs => styleToCheck.ParentIds.Contains(bs.Id));
                    if (parentStyle != null && beerStyle.Id == parentStyle.Id)
                    {
                        kegIsInStyle = true;
                        break;
                    }
                    // A null parent ends the loop, leaving the result false.
                    styleToCheck = parentStyle;
                }
            }


            return kegIsInStyle;

        }
    }
}
