/*
 * Narrows menu items to CBD beverages, optionally by category and by a selected style together
 * with every style beneath it in the parent chain. It then groups the surviving items by full
 * beverage name and averages keg metrics per group into report rows. SetStyleList has to run
 * before ClassifyProducts whenever a style is selected, because the style lookup reads the stored
 * list. ClassifyProducts stores its filtered items, and GetSelectedProducts searches those same
 * items by name, so it must run first. The type and category setters leave the object unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.CBDBeverageModels;
using ZalroDex.Operation.Models;

namespace ZalroDex.Operation.BeveragePerformanceClassifiers
{
    public class CBDBeverageFilteredPerformanceClassifier : IBeveragePerformanceClassifier
    {
        /// <summary>
        /// Items kept by the most recent ClassifyProducts call; null until that call has run.
        /// </summary>
        private List<MenuItem> _products;
        private List<CBDBeverageStyle> _cbdBeverageStyleList;
        private BeverageStyleTreeItem _selectedStyle;
        private string _selectedCategory;

        public List<ReportItem> ClassifyProducts(IEnumerable<MenuItem> products,
            BeverageStyleTreeItem beverageStyleTreeItem, string beverageCategory)
        {
            _selectedStyle = beverageStyleTreeItem;
            _selectedCategory = beverageCategory;

            if (_selectedStyle != null)
            {
                // First throws when no stored style carries the selected id, so the style list
                // must contain it.
                var iCBDBeverageStyle =  _cbdBeverageStyleList.First(bs => bs.Id == _selectedStyle.BeverageStyleId);
                // Keeps items whose type is exactly "CBD Beverage"; a null or empty category
                // disables the category test, and each detail is cast to Keg.
                _products = new List<MenuItem>(products
                    .Where(p => p.MenuItemProductDetail.BeverageType == "CBD Beverage" && 
                                (string.IsNullOrEmpty(beverageCategory) ||  p.MenuItemProductDetail.BeverageCategory == _selectedCategory) &&
                                KegIsInStyle((Keg)p.MenuItemProductDetail, iCBDBeverageStyle)));
            }
            else
            {
                _products = new List<MenuItem>(products
                    .Where(p => p.MenuItemProductDetail.BeverageType == "CBD Beverage" && 
                                (string.IsNullOrEmpty(beverageCategory) || p.MenuItemProductDetail.BeverageCategory == _selectedCategory)));
            }

            // TimeOn is divided by 60 for hours, so income over TimeOn times 60 is income per
            // hour: income 120 over TimeOn 90 gives 80. A keg with zero TimeOn, or with no
            // KegPrice for profit, adds 0 to its group's average. A missing sample share counts as
            // 0, and the fraction is scaled by 100 to a percent.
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
            // Uses the same key that ClassifyProducts groups by, so a report row's Classifier
            // returns exactly that row's items.
            return _products.Where(p => p.MenuItemProductDetail.FullBeverageName == selectionCriteria);
        }

        public void SetBeverageTypeList(IEnumerable<string> beverageTypes)
        {
        }

        public void SetStyleList(IEnumerable<BeverageStyle> beverageStyles)
        {
            // Cast throws if any supplied style is not a CBDBeverageStyle.
            _cbdBeverageStyleList = new List<CBDBeverageStyle>(beverageStyles.Cast<CBDBeverageStyle>());
        }

        public void SetCategoryList(IEnumerable<string> beveragCategories)
        {
        }

        /// <summary>
        /// True when the keg's own style is the target, or when the target is reached by climbing
        /// parent styles from it.
        /// </summary>
        private bool KegIsInStyle(Keg keg, CBDBeverageStyle CBDBeverageStyle)
        {
            bool isIn = false;
            // The ?. handles only a null Beverage; a Beverage of another type makes the cast
            // throw.
            CBDBeverageStyle styleToCheck = ((CBDBeverage)keg.Beverage)?.CBDBeverageStyle;
            
            if (styleToCheck != null && styleToCheck.Id == CBDBeverageStyle.Id)
                isIn = true;
            else
            {
                while (styleToCheck != null)
                {
                    // Each step takes the first stored style whose id is in the current ParentIds,
                    // so one parent path is followed. For a keg style C with parent B, B under A,
                    // and target A, the steps go C to B to A and return true. The loop ends with
                    // false once no parent is found.
                    styleToCheck = _cbdBeverageStyleList.FirstOrDefault(bs => styleToCheck.ParentIds.Contains(bs.Id));
                    if (styleToCheck!=null && CBDBeverageStyle.Id == styleToCheck.Id)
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
