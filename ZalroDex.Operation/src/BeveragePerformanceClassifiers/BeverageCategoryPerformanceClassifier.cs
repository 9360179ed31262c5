/*
 * Averages keg performance figures per beverage category over products whose beverage type is in a
 * list given beforehand. SetBeverageTypeList has to run before ClassifyProducts, and
 * ClassifyProducts before GetSelectedProducts, because each reads what the earlier call stored in
 * a field. The style and category arguments and setters do not change the report this classifier
 * builds.
 */
using System.Collections.Generic;
using System.Linq;
using ZalroDex.Common.Models;
using ZalroDex.Operation.Models;

namespace ZalroDex.Operation.BeveragePerformanceClassifiers
{
    public class BeverageCategoryPerformanceClassifier : IBeveragePerformanceClassifier
    {
        private IEnumerable<ReportItem> _unsortedReportItems;
        private List<MenuItem> _products;
        private List<string> _beverageTypes;
        private List<string> _beverageCategories;
        private string _selectedCategory;

        public List<ReportItem> ClassifyProducts(IEnumerable<MenuItem> products, BeverageStyleTreeItem beverageStyleTreeItem, string beverageCategory)
        {
            // Keeps products whose type matches an entry in _beverageTypes, and stores that list
            // so GetSelectedProducts can pick from the same set later.
            _products = products.Where(p => _beverageTypes.Any(bt => bt == p.MenuItemProductDetail.BeverageType)).ToList();

            // Each product detail is cast to Keg, so any other detail type throws. Rates are
            // GeneratedIncome / TimeOn * 60, and a zero TimeOn counts as 0 but still enters the
            // average. For example, income 120 over TimeOn 240 gives 30, and a second keg with
            // TimeOn 0 pulls the group average to 15. Profit subtracts KegPrice first and is 0
            // when no price is set.
            _unsortedReportItems = _products.GroupBy(p => p.MenuItemProductDetail.BeverageCategory).Select(g => new ReportItem
            {
                Classifier = g.Key,
                AverageTimeOn = g.Average(a => ((Keg) a.MenuItemProductDetail).TimeOn) / 60,
                AverageGeneratedIncome = g.Average(a => ((Keg) a.MenuItemProductDetail).GeneratedIncome),
                AverageIncomePerHour = g.Average(a => ((Keg) a.MenuItemProductDetail).TimeOn > 0 ? ((Keg) a.MenuItemProductDetail).GeneratedIncome / ((Keg) a.MenuItemProductDetail).TimeOn * 60 : 0),
                AverageProfitPerHour = g.Average(a => (((Keg) a.MenuItemProductDetail).TimeOn > 0 && ((Keg) a.MenuItemProductDetail).KegPrice.HasValue) ? (((Keg) a.MenuItemProductDetail).GeneratedIncome - (double) ((Keg) a.MenuItemProductDetail).KegPrice.Value) / ((Keg) a.MenuItemProductDetail).TimeOn * 60 : 0),
                AveragePercentConsumptionBySample = g.Average(a => ((Keg) a.MenuItemProductDetail).PercentConsumedBySamples.GetValueOrDefault()) * 100
            }).ToList();

            return _unsortedReportItems.ToList();
        }

        public IEnumerable<MenuItem> GetSelectedProducts(string selectionCriteria)
        {
            // Matches on BeverageCategory, the same key used as Classifier above, so a report
            // row's Classifier returns the products behind it.
            return _products.Where(p => p.MenuItemProductDetail.BeverageCategory == selectionCriteria);
        }

        public void SetBeverageTypeList(IEnumerable<string> beverageTypes)
        {
            _beverageTypes = beverageTypes.ToList();
        }

        public void SetStyleList(IEnumerable<BeverageStyle> beverageStyles)
        {
        }

        public void SetCategoryList(IEnumerable<string> beverageCategories)
        {
            _beverageCategories = beverageCategories.ToList();
        }
    }
}
