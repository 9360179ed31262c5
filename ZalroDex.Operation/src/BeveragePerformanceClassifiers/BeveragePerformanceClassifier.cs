/*
 * Filters menu items by category and beverage type, groups them by full beverage name and averages
 * keg figures into one report row per group. SetBeverageTypeList must run before ClassifyProducts,
 * which reads the stored type list. GetSelectedProducts then reads the products kept by the latest
 * ClassifyProducts call.
 */
using System.Collections.Generic;
using System.Linq;
using ZalroDex.Common.Models;
using ZalroDex.Operation.Models;

namespace ZalroDex.Operation.BeveragePerformanceClassifiers
{
    public class BeveragePerformanceClassifier : IBeveragePerformanceClassifier
    {
        private IEnumerable<ReportItem> _unsortedReportItems;
        private List<MenuItem> _products;
        private List<string> _beverageTypes;
        private string _selectedCategory;

        public List<ReportItem> ClassifyProducts(IEnumerable<MenuItem> products, BeverageStyleTreeItem beverageStyleTreeItem, string beverageCategory)
        {
            _selectedCategory = beverageCategory;
            // An empty or null category skips the category test. A product is kept only if its
            // beverage type equals an entry from SetBeverageTypeList. ToList fixes this snapshot
            // for later lookups.
            _products = products.Where<MenuItem>(p => 
                                                     (string.IsNullOrEmpty(beverageCategory) ||
                                                      p.MenuItemProductDetail.BeverageCategory== _selectedCategory) 
                                                 && _beverageTypes.Any(bt=>bt==p.MenuItemProductDetail.BeverageType)).ToList();

            // Each kept product's detail is cast to Keg, so each must be one. Products sharing a
            // FullBeverageName form one row keyed by that name.
            _unsortedReportItems = _products.GroupBy(p => p.MenuItemProductDetail.FullBeverageName).Select(g => new ReportItem
                                   {
                                       Classifier = g.Key,
                                       AverageTimeOn = g.Average(a => ((Keg) a.MenuItemProductDetail).TimeOn)/60d,
                                       AverageGeneratedIncome = g.Average(a => ((Keg) a.MenuItemProductDetail).GeneratedIncome),
                                       AverageIncomePerHour = g.Average(a => ((Keg) a.MenuItemProductDetail).TimeOn > 0.0
                                                                           ?  
                                                                           ((Keg) a.MenuItemProductDetail).GeneratedIncome /
                                                                           ((Keg) a.MenuItemProductDetail).TimeOn*60.0
                                                                           : 0d),
                                       AverageProfitPerHour = g.Average(a => 
                                                                            ((Keg)a.MenuItemProductDetail).TimeOn > 0.0 && ((Keg)a.MenuItemProductDetail).KegPrice.HasValue
                                                                           ?
                                                                           (((Keg)a.MenuItemProductDetail).GeneratedIncome - (double)((Keg)a.MenuItemProductDetail).KegPrice.Value) /
                                                                           ((Keg)a.MenuItemProductDetail).TimeOn * 60.0d
                                                                           : 0d),
                                       AveragePercentConsumptionBySample = g.Average(a => ((Keg)a.MenuItemProductDetail).PercentConsumedBySamples??0)*100d
                                   }
                               );

            // The grouping is deferred until this ToList builds the rows.
            return _unsortedReportItems.ToList();
        }
        public IEnumerable<MenuItem> GetSelectedProducts(string selectionCriteria)
        {
            // Lazily matches the Classifier key of a report row against the products from the last
            // ClassifyProducts call.
            return _products.Where(p => p.MenuItemProductDetail.FullBeverageName == selectionCriteria);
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

        }
    }
}
