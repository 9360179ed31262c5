/*
 * Builds per-beverage performance rows for kombucha menu items. ClassifyProducts keeps kombucha
 * products that match the optional category and, when a style is chosen, that style or one below
 * it. It then groups them by full beverage name and averages the keg figures of each group.
 * SetStyleList must run first, since style filtering walks the stored style list.
 * GetSelectedProducts then reads the products kept by the last ClassifyProducts call to return the
 * items behind one row.
 */
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.KombuchaModels;
using ZalroDex.Operation.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalroDex.Operation.BeveragePerformanceClassifiers
{
    public class KombuchaFilteredPerformanceClassifier : IBeveragePerformanceClassifier
    {
        List<MenuItem> _products;
        List<KombuchaStyle> _kombuchaStyleList;
        BeverageStyleTreeItem _selectedStyle;
        String _selectedCategory;

        public List<ReportItem> ClassifyProducts(IEnumerable<MenuItem> products, BeverageStyleTreeItem beverageStyleTreeItem, string beverageCategory)
        {
            _selectedStyle = beverageStyleTreeItem;
            _selectedCategory = beverageCategory;

            if (_selectedStyle != null)
            {
                // First throws when the selected id is absent from the style list, and the list is
                // null until SetStyleList has run.
                KombuchaStyle iKombuchaStyle = _kombuchaStyleList.First(bs => bs.Id == _selectedStyle.BeverageStyleId);
                _products = new List<MenuItem>(products.Where(p => p.MenuItemProductDetail.BeverageType == "Kombucha" 
                    && (String.IsNullOrEmpty(beverageCategory) || p.MenuItemProductDetail.BeverageCategory == _selectedCategory)
                    && KegIsInStyle((Keg)p.MenuItemProductDetail, iKombuchaStyle)));
            }
            else
            {
                _products = new List<MenuItem>(products.Where(p => p.MenuItemProductDetail.BeverageType == "Kombucha" && (string.IsNullOrEmpty(beverageCategory) || p.MenuItemProductDetail.BeverageCategory == _selectedCategory)));
            }

            // Each group becomes one row, and the rates use a factor of 60: TimeOn 120 and income
            // 30 give AverageTimeOn 2 and income per hour 30 / 120 * 60 = 15. An item with TimeOn
            // 0, or with no KegPrice for profit, adds 0 to the average instead of being left out.
            // Every item's detail must be a Keg, or the cast throws.
            var groupBeers = _products.GroupBy(p => p.MenuItemProductDetail.FullBeverageName).Select(g => new ReportItem()
            {
                Classifier = g.Key,
                AverageTimeOn = g.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn) / 60,
                AverageGeneratedIncome = g.Average(a => ((Keg)a.MenuItemProductDetail).GeneratedIncome),
                AverageIncomePerHour = g.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn > 0 ? ((Keg)a.MenuItemProductDetail).GeneratedIncome / ((Keg)a.MenuItemProductDetail).TimeOn * 60 : 0),
                AverageProfitPerHour = g.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn > 0 && ((Keg)a.MenuItemProductDetail).KegPrice != null ? (((Keg)a.MenuItemProductDetail).GeneratedIncome - (double)((Keg)a.MenuItemProductDetail).KegPrice.Value) / ((Keg)a.MenuItemProductDetail).TimeOn * 60 : 0),
                AveragePercentConsumptionBySample = g.Average(a => ((Keg)a.MenuItemProductDetail).PercentConsumedBySamples ?? 0) * 100,
            });

            return groupBeers.ToList();
        }

        public IEnumerable<MenuItem> GetSelectedProducts(string selectionCriteria)
        {
            // Lazily filtered over the list kept by the last ClassifyProducts call; passing a
            // row's Classifier returns exactly that group's items.
            return _products.Where(p => p.MenuItemProductDetail.FullBeverageName == selectionCriteria);
        }

        public void SetBeverageTypeList(IEnumerable<String> beverageTypes)
        {
        }

        public void SetStyleList(IEnumerable<BeverageStyle> beverageStyles)
        {
            _kombuchaStyleList = beverageStyles.Cast<KombuchaStyle>().ToList();
        }

        public void SetCategoryList(IEnumerable<String> beveragCategories)
        {
        }

        /// <summary>
        /// Follows, one step at a time, the first style in the list that appears among the current
        /// style's ParentIds. With keg style C under B under A and target A, the walk reaches B and
        /// then A, so the result is true. A keg without a beverage has no style and gives false.
        /// </summary>
        private bool KegIsInStyle(Keg keg, KombuchaStyle kombuchaStyle)
        {
            bool kegInStyle = false;
            KombuchaStyle styleToCheck = ((Kombucha)keg.Beverage)?.KombuchaStyle;

            if (styleToCheck != null && styleToCheck.Id == kombuchaStyle.Id)
                kegInStyle = true;
            else
            {
                while (styleToCheck != null)
                {
                    KombuchaStyle parentStyle = _kombuchaStyleList.FirstOrDefault(bs => styleToCheck.ParentIds.Contains(bs.Id));
                    if (parentStyle != null && kombuchaStyle.Id == parentStyle.Id)
                    {
                        kegInStyle = true;
                        break;
                    }
                    styleToCheck = parentStyle;
                }
            }

            return kegInStyle;
        }
    }
}
