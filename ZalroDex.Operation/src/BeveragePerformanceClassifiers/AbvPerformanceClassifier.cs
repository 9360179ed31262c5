/*
 * Groups menu items into whole-percent ABV bands and averages each band's time on, income, income
 * and profit per hour, and sample consumption. ClassifyProducts filters by category and, when a
 * style is chosen, by style; it keeps the filtered list so GetSelectedProducts can return one
 * band's items later. A selected style needs SetStyleList to have been called first, because the
 * same list is used to find the style and to walk parent styles in KegIsInStyle.
 */
using ZalroDex.Common.Models;
using ZalroDex.Operation.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalroDex.Operation.BeveragePerformanceClassifiers
{
    public class AbvPerformanceClassifier : IBeveragePerformanceClassifier
    {
        private IEnumerable<ReportItem> _unsortedReportItems;
        /// <summary>
        /// Filtered items from the most recent ClassifyProducts call; null until that method has
        /// run.
        /// </summary>
        private List<MenuItem> _products;
        private List<string> _beverageTypes;
        private List<BeverageStyle> _beverageStyleList;
        private BeverageStyleTreeItem _selectedStyle;
        private string _selectedCategory;

        public List<ReportItem> ClassifyProducts(IEnumerable<Common.Models.MenuItem> products, BeverageStyleTreeItem beverageStyleTreeItem, string beverageCategory)
        {
            _selectedStyle = beverageStyleTreeItem;
            _selectedCategory = beverageCategory;

            // With a style selected, every product detail must be a Keg, because the filter casts
            // it before checking the style.
            if (_selectedStyle != null)
            {
                // First throws unless SetStyleList was called earlier with a list that contains
                // the selected style.
                BeverageStyle iBeerStyle = _beverageStyleList.First(bs => bs.Id == _selectedStyle.BeverageStyleId);

                // A null or empty category means no category filter.
                _products = new List<MenuItem>(products.Where(p => (string.IsNullOrEmpty(beverageCategory) || p.MenuItemProductDetail.BeverageCategory == _selectedCategory) && KegIsInStyle((Keg)p.MenuItemProductDetail, iBeerStyle)));
            }
            else
            {
                // Without a style only the category filter applies, so kegs and other details are
                // kept alike.
                _products = new List<MenuItem>(products.Where(p => string.IsNullOrEmpty(beverageCategory) || p.MenuItemProductDetail.BeverageCategory == _selectedCategory));
            }

            // Bands are whole percents rounded down, so 5.7 falls in "5%". A missing Abv counts as
            // 0 and lands in "0%".
            _unsortedReportItems = _products
                .GroupBy(p => (Math.Floor(p.MenuItemProductDetail.Beverage.Abv ?? 0d)).ToString() + "%")
                .Select(g =>
                    new ReportItem
                    {
                        Classifier = g.Key,
                        AverageTimeOn = g.Average(a => a.MenuItemProductDetail.TimeOn) / 60,
                        AverageGeneratedIncome = g.Average(a => a.MenuItemProductDetail.GeneratedIncome),
                        AverageIncomePerHour = g.Average(a => a.MenuItemProductDetail.TimeOn > 0 ? (a.MenuItemProductDetail.GeneratedIncome / a.MenuItemProductDetail.TimeOn * 60) : 0),
                        AverageProfitPerHour = g.Average(a => (a.MenuItemProductDetail.TimeOn > 0 && a.MenuItemProductDetail.KegPrice.HasValue) ? ((a.MenuItemProductDetail.GeneratedIncome - (double)a.MenuItemProductDetail.KegPrice.Value) / a.MenuItemProductDetail.TimeOn * 60) : 0),
                        AveragePercentConsumptionBySample = g.Average(a => a.MenuItemProductDetail.PercentConsumedBySamples ?? 0) * 100
                    }
                );

            // ToList runs the deferred grouping here. In the per-hour averages an item with TimeOn
            // 0 adds 0, and profit also adds 0 when KegPrice is missing. For example, income 120,
            // TimeOn 240 and price 60 give 120/240*60 = 30 income per hour and (120-60)/240*60 =
            // 15 profit per hour.
            var rl = _unsortedReportItems.ToList();
            return rl;
        }

        public IEnumerable<MenuItem> GetSelectedProducts(string selectionCriteria)
        {
            // The key has to be built exactly as in ClassifyProducts. It reads _products from the
            // last classification.
            return _products.Where(p => (Math.Floor(p.MenuItemProductDetail.Beverage.Abv ?? 0d)).ToString() + "%" == selectionCriteria);
        }

        public void SetBeverageTypeList(IEnumerable<string> beverageTypes)
        {
            _beverageTypes = beverageTypes.ToList();
        }

        public void SetCategoryList(IEnumerable<string> beverageCategories)
        {
        }

        public void SetStyleList(IEnumerable<BeverageStyle> beverageStyles)
        {
            // A null argument becomes an empty list, so a later style lookup in ClassifyProducts
            // finds no match and First throws.
            _beverageStyleList = beverageStyles?.ToList() ?? new List<BeverageStyle>();
        }

        /// <summary>
        /// True when the keg's style or any style up its parent chain matches. Only parents found
        /// in _beverageStyleList are followed, and the parent links must not loop.
        /// </summary>
        private bool KegIsInStyle(Keg keg, BeverageStyle beerStyle)
        {
            bool returnValue = false;
            // The style comes from the keg's beverage, and a keg whose beverage has no style never
            // matches.
            BeverageStyle styleToCheck = keg.Beverage.BeverageStyle;

            if (styleToCheck == null) return false;

            if (styleToCheck.Id == beerStyle.Id)
                returnValue = true;
            else
            {
                while (styleToCheck != null)
                {
                    // Only the first style in list order whose Id appears in ParentIds is
                    // followed, so a style with several listed parents climbs a single branch.
                    BeverageStyle checkParentStyle = _beverageStyleList.FirstOrDefault(bs => styleToCheck.ParentIds.Contains(bs.Id));

                    if (checkParentStyle != null && beerStyle.Id == checkParentStyle.Id)
                    {
                        returnValue = true;
                        break;
                    }
                    // If no parent is found this becomes null and the loop ends with false.
                    styleToCheck = checkParentStyle;
                }
            }
            return returnValue;
        }
    }
}
