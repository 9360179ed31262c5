/*
 * Picks out hard seltzer menu items, optionally limited to one category and to a selected style or
 * any style descending from it. It then collapses them into one report row per full beverage name
 * holding averaged keg figures. A style selection depends on the list passed to SetStyleList
 * beforehand. ClassifyProducts also keeps the filtered items for later name lookups through
 * GetSelectedProducts. The type and category setters have empty bodies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.HardSeltzerModels;
using ZalroDex.Operation.Models;

namespace ZalroDex.Operation.BeveragePerformanceClassifiers
{
    public class HardSeltzerFilteredPerformanceClassifier : IBeveragePerformanceClassifier
    {
        /// <summary>
        /// Result of the last ClassifyProducts filter, which GetSelectedProducts reads; null before
        /// the first call.
        /// </summary>
        private List<MenuItem> _products;
        private List<HardSeltzerStyle> _hardSeltzerStyleList;
        private BeverageStyleTreeItem _selectedStyle;
        private string _selectedCategory;

        public List<ReportItem> ClassifyProducts(IEnumerable<MenuItem> products,
            BeverageStyleTreeItem beverageStyleTreeItem, string beverageCategory)
        {
            _selectedStyle = beverageStyleTreeItem;
            _selectedCategory = beverageCategory;

            if (_selectedStyle != null)
            {
                // Throws InvalidOperationException if the stored style list has no entry with the
                // selected id.
                var iHardSeltzerStyle =  _hardSeltzerStyleList.First(bs => bs.Id == _selectedStyle.BeverageStyleId);
                // Beverage type must equal "Hard Seltzer"; when the category argument is null or
                // empty, every category passes. Style membership casts each detail to Keg.
                _products = new List<MenuItem>(products
                    .Where(p => p.MenuItemProductDetail.BeverageType == "Hard Seltzer" && 
                                (string.IsNullOrEmpty(beverageCategory) ||  p.MenuItemProductDetail.BeverageCategory == _selectedCategory) &&
                                KegIsInStyle((Keg)p.MenuItemProductDetail, iHardSeltzerStyle)));
            }
            else
            {
                _products = new List<MenuItem>(products
                    .Where(p => p.MenuItemProductDetail.BeverageType == "Hard Seltzer" && 
                                (string.IsNullOrEmpty(beverageCategory) || p.MenuItemProductDetail.BeverageCategory == _selectedCategory)));
            }

            // Rows group by FullBeverageName. For TimeOn 30 and income 45, income per hour is 45 /
            // 30 * 60 = 90 and AverageTimeOn contributes 0.5. A zero TimeOn yields 0 in place of a
            // division, as does a null KegPrice for profit. A null sample fraction averages as 0
            // before the result is multiplied by 100.
            var res = _products
                .GroupBy(p => p.MenuItemProductDetail.FullBeverageName)
                .Select(g =>
                        new ReportItem
                        {
                            Classifier = g.Key,
                            AverageTimeOn = g.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn) / 60,
                            AverageGeneratedIncome = g.Average(a => ((Keg)a.MenuItemProductDetail).GeneratedIncome),
                            AverageIncomePerHour = g.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn > 0? ((Keg)a.MenuItemProductDetail).GeneratedIncome / ((Keg)a.MenuItemProductDetail).TimeOn * 60 : 0),
                            AverageProfitPerHour = g.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn > 0 && ((Keg)a.MenuItemProductDetail).KegPrice != null ? (((Keg)a.MenuItemProductDetail).GeneratedIncome - (double)((Keg)a.MenuItemProductDetail).KegPrice) / ((Keg)a.MenuItemProductDetail).TimeOn * 60 : 0),
                            AveragePercentConsumptionBySample = g.Average(a => ((Keg)a.MenuItemProductDetail).PercentConsumedBySamples.GetValueOrDefault())*100
                        }
                    );

            return res.ToList();
        }

        public IEnumerable<MenuItem> GetSelectedProducts(string selectionCriteria)
        {
            // Given a report row's Classifier, returns the stored items that were grouped into
            // that row.
            return _products.Where(p => p.MenuItemProductDetail.FullBeverageName == selectionCriteria);
        }

        public void SetBeverageTypeList(IEnumerable<string> beverageTypes)
        {
        }

        public void SetStyleList(IEnumerable<BeverageStyle> beverageStyles)
        {
            // Every element must be a HardSeltzerStyle, or the Cast throws while the list is being
            // built.
            _hardSeltzerStyleList = new List<HardSeltzerStyle>(beverageStyles.Cast<HardSeltzerStyle>());
        }

        public void SetCategoryList(IEnumerable<string> beveragCategories)
        {
        }

        /// <summary>
        /// Checks the keg's style against the target directly, then ancestor by ancestor.
        /// </summary>
        private bool KegIsInStyle(Keg keg, HardSeltzerStyle HardSeltzerStyle)
        {
            bool isIn = false;
            HardSeltzerStyle styleToCheck = ((HardSeltzer)keg.Beverage)?.HardSeltzerStyle;
            // A keg without a style, or with a null Beverage, is never in any style.
            if (styleToCheck == null)
                return isIn;
            
            if (styleToCheck.Id == HardSeltzerStyle.Id)
                isIn = true;
            else
            {
                while (styleToCheck != null)
                {
                    // Moves to the first listed style found among the current style's ParentIds,
                    // ending with false when none is found. With a keg style X whose parent is Y
                    // and a target of Y, one step reaches Y and returns true.
                    styleToCheck = _hardSeltzerStyleList.FirstOrDefault(bs => styleToCheck.ParentIds.Contains(bs.Id));
                    if (styleToCheck!=null && HardSeltzerStyle.Id == styleToCheck.Id)
                    {
                        isIn = true;
                        break;
                    }
                }
            }

            return isIn;
        }
    }
}
