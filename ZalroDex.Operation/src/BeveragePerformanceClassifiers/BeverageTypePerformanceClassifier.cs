/*
 * Builds one performance row per beverage type from the products kept by the last ClassifyProducts
 * call. SetBeverageTypeList must run first, because ClassifyProducts keeps only products whose
 * type is in that list and whose category matches when a category is given. GetSelectedProducts
 * then lists the kept products behind a row by matching the type name that labels it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalroDex.Common.Models;
using ZalroDex.Operation.Models;

namespace ZalroDex.Operation.BeveragePerformanceClassifiers
{
    public class BeverageTypePerformanceClassifier : IBeveragePerformanceClassifier
    {
        private IEnumerable<ReportItem> _unsortedReportItems;
        private List<MenuItem> _products;
        private List<String> _beverageTypes;
        private String _selectedCategory;
     
        public List<ReportItem> ClassifyProducts(IEnumerable<MenuItem> products, BeverageStyleTreeItem beverageStyleTreeItem, String beverageCategory)
        {
            _selectedCategory = beverageCategory;
            // Each kept detail is cast to Keg in the averages below, and a detail that is not a
            // Keg throws there.
            _products = products
                .Where(p => (String.IsNullOrEmpty(beverageCategory) || p.MenuItemProductDetail.BeverageCategory == _selectedCategory) &&
                            _beverageTypes.Any(bt => bt == p.MenuItemProductDetail.BeverageType)).ToList();
            // Groups follow the order in which each type first appears, and GroupBy yields no
            // empty group, so every Average has items. Rows carry no ClassifierId; the type name
            // in Classifier is their only key.
            _unsortedReportItems = _products.GroupBy(p => p.MenuItemProductDetail.BeverageType)
                .Select(g => new ReportItem
                {
                    Classifier = g.Key, 
                    AverageTimeOn = g.Average(a => ((Keg) a.MenuItemProductDetail).TimeOn) / 60.0, 
                    AverageGeneratedIncome = g.Average(a => ((Keg) a.MenuItemProductDetail).GeneratedIncome), 
                    AverageIncomePerHour = g.Average(a => ((Keg) a.MenuItemProductDetail).TimeOn > 0 ? ((Keg) a.MenuItemProductDetail).GeneratedIncome/((Keg) a.MenuItemProductDetail).TimeOn*60 : 0),
                    AverageProfitPerHour = g.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn > 0 && ((Keg) a.MenuItemProductDetail).KegPrice != null ? (((Keg)a.MenuItemProductDetail).GeneratedIncome - ((Keg) a.MenuItemProductDetail).KegPrice.Value)/((Keg)a.MenuItemProductDetail).TimeOn*60 : 0), 
                    AveragePercentConsumptionBySample = g.Average(a => ((Keg) a.MenuItemProductDetail).PercentConsumedBySamples ?? 0)*100
                }).ToList();
            return _unsortedReportItems.ToList();
        }

        public IEnumerable<MenuItem> GetSelectedProducts(String selectionCriteria)
        {
            // This is a lazy filter over the kept products, and _products is null until
            // ClassifyProducts has run.
            return _products.Where(p => p.MenuItemProductDetail.BeverageType == selectionCriteria);
        }

        public void SetBeverageTypeList(IEnumerable<String> beverageTypes)
        {
            _beverageTypes = beverageTypes.ToList();
        }

        public void SetStyleList(IEnumerable<BeverageStyle> beverageStyles)
        {
        }

        public void SetCategoryList(IEnumerable<String> beveragCategories)
        {
        }
    }
}
