/*
 * Builds performance report rows for sake menu items, one row per distinct full beverage name.
 * SetStyleList must supply the sake style list first. ClassifyProducts filters by type, by
 * category and, when a style is selected, by that style and its descendants, then stores the
 * result. GetSelectedProducts later returns the stored items behind one row's name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.SakeModels;
using ZalroDex.Operation.Models;

namespace ZalroDex.Operation.BeveragePerformanceClassifiers
{
    public class SakeFilteredPerformanceClassifier: IBeveragePerformanceClassifier
    {
        private List<MenuItem> _products;
        private List<SakeStyle> _sakeStyleList;
        private BeverageStyleTreeItem _selectedStyle;
        private string _selectedCategory;
        
        public List<ReportItem> ClassifyProducts (IEnumerable<MenuItem> products, 
                                                  BeverageStyleTreeItem beverageStyleTreeItem,
                                                  string beverageCategory)
        {
            _selectedStyle = beverageStyleTreeItem;
            _selectedCategory = beverageCategory;

            if (_selectedStyle != null)
            {
                // The selected style's id must be present in the style list, or First throws.
                // Items without a beverage fail the style test because KegIsInStyle then starts
                // from a null style.
                var iSakeStyle = _sakeStyleList.First(bs => bs.Id == _selectedStyle.BeverageStyleId);
                _products = new List<MenuItem>(products.Where(p => p.MenuItemProductDetail.BeverageType == "Sake" && (string.IsNullOrEmpty(beverageCategory) || p.MenuItemProductDetail.BeverageCategory == _selectedCategory) && KegIsInStyle((Keg)p.MenuItemProductDetail, iSakeStyle)));
            }
            else
            {
                // Without a selected style, every sake item in the category is kept.
                _products = new List<MenuItem>(products.Where(p => p.MenuItemProductDetail.BeverageType == "Sake" && (string.IsNullOrEmpty(beverageCategory) || p.MenuItemProductDetail.BeverageCategory == _selectedCategory)));
            }

            // Rows are grouped by FullBeverageName in first-seen order and carry no ClassifierId.
            // The averages use the same formulas as the coffee classifier, so an item with TimeOn
            // 0 adds 0 to the per-hour figures, and each detail must be a Keg.
            var reportItems = _products.GroupBy(p => p.MenuItemProductDetail.FullBeverageName).Select(g => new ReportItem {
                Classifier = g.Key, 
                AverageTimeOn = g.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn) / 60,
                AverageGeneratedIncome = g.Average(a => ((Keg)a.MenuItemProductDetail).GeneratedIncome),
                AverageIncomePerHour = g.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn > 0 ? (((Keg)a.MenuItemProductDetail).GeneratedIncome / ((Keg)a.MenuItemProductDetail).TimeOn) * 60 : 0),
                AverageProfitPerHour = g.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn > 0 && ((Keg)a.MenuItemProductDetail).KegPrice != null ? (((Keg)a.MenuItemProductDetail).GeneratedIncome - (double)((Keg)a.MenuItemProductDetail).KegPrice.Value) / ((Keg)a.MenuItemProductDetail).TimeOn * 60 : 0),
                AveragePercentConsumptionBySample = (g.Average(a => ((Keg)a.MenuItemProductDetail).PercentConsumedBySamples.GetValueOrDefault())*100)
            });
            
            return reportItems.ToList();
        }

        public IEnumerable<MenuItem> GetSelectedProducts(string selectionCriteria)
        {
            // The name is the row key, so this returns every stored item in that group; the filter
            // runs only when the result is enumerated.
            return _products.Where(p => p.MenuItemProductDetail.FullBeverageName == selectionCriteria);
        }


        public void SetBeverageTypeList(IEnumerable<string> beverageTypes)
        {
            // n/a
        }

        public void SetStyleList(IEnumerable<BeverageStyle> beverageStyles)
        {
            _sakeStyleList = beverageStyles.Cast<SakeStyle>().ToList();
        }


        public void SetCategoryList(IEnumerable<string> beveragCategories)
        {
            // n/a
        }

        /// <summary>
        /// This is the same upward walk as in the coffee classifier, following the first listed
        /// parent at each level. The null-conditional access lets a keg without a beverage start
        /// from a null style and return false without entering the loop.
        /// </summary>
        private bool KegIsInStyle(Keg keg, SakeStyle sakeStyle)
        {
            var bFound = false;
            SakeStyle styleToCheck = ((Sake)keg.Beverage)?.SakeStyle;
            if (styleToCheck != null && styleToCheck.Id == sakeStyle.Id)
                bFound = true;
            else
            {
                while (styleToCheck != null)
                {
                    styleToCheck = _sakeStyleList.FirstOrDefault(bs => styleToCheck.ParentIds.Contains(bs.Id));
                    if (styleToCheck != null)
                    {
                        if (sakeStyle.Id == styleToCheck.Id)
                        {
                            bFound = true;
                            break;
                        }
                    }
                }
            }
            return bFound;
        }
    }
}
