/*
 * Builds one performance row per producer from the products kept by the last ClassifyProducts
 * call. It filters by the type list from SetBeverageTypeList, which must be set first, and by the
 * category when one is given. Rows are labelled with the producer's name, and GetSelectedProducts
 * finds a row's kegs by comparing that name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalroDex.Common.Models;
using ZalroDex.Operation.Models;

namespace ZalroDex.Operation.BeveragePerformanceClassifiers
{
    public class ProducerPerformanceClassifier : IBeveragePerformanceClassifier
    {
        private IEnumerable<ReportItem> _unsortedReportItems;
        private List<MenuItem> _products;
        private List<String> _beverageTypes;
        private String _selectedCategory;

        public List<ReportItem> ClassifyProducts(IEnumerable<MenuItem> products, BeverageStyleTreeItem beverageStyleTreeItem, String beverageCategory)
        {
            _selectedCategory = beverageCategory;
            // Beverage is not checked for null here, yet grouping reads its BeverageProducer. Each
            // kept product therefore needs a Beverage and a producer, and its detail must be a Keg
            // for the casts below.
            _products = products.Where(p => (String.IsNullOrEmpty(beverageCategory) || p.MenuItemProductDetail.BeverageCategory == _selectedCategory) && 
	            							_beverageTypes.Any(bt => bt == p.MenuItemProductDetail.BeverageType)).ToList();
            // Rows are keyed by the producer object using its equality but named by ProducerName,
            // so two producer objects that are not equal yet share a name give two rows with the
            // same label. The query stays lazy until the ToList below.
            _unsortedReportItems = _products.GroupBy(p => p.MenuItemProductDetail.Beverage.BeverageProducer)
                .Select(g => new ReportItem
                {
                    Classifier = g.Key.ProducerName,
                    AverageTimeOn = g.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn) / 60.0, 
                    AverageGeneratedIncome = g.Average(a => ((Keg)a.MenuItemProductDetail).GeneratedIncome), 
                    AverageIncomePerHour = g.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn > 0 ? ((Keg) a.MenuItemProductDetail).GeneratedIncome/((Keg) a.MenuItemProductDetail).TimeOn*60 : 0),
                    AverageProfitPerHour = g.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn > 0 && ((Keg) a.MenuItemProductDetail).KegPrice != null ? (((Keg)a.MenuItemProductDetail).GeneratedIncome - ((Keg) a.MenuItemProductDetail).KegPrice.Value)/((Keg)a.MenuItemProductDetail).TimeOn*60 : 0), 
                    AveragePercentConsumptionBySample = g.Average(a => ((Keg) a.MenuItemProductDetail).PercentConsumedBySamples ?? 0)*100
                });           
            return _unsortedReportItems.ToList();
        }

        /// <summary>
        /// Because matching is by name, selecting a row also returns the kegs of any other producer
        /// with the same name.
        /// </summary>
        public IEnumerable<MenuItem> GetSelectedProducts(String selectionCriteria)
        {
            // Compares the selection with the producer's name, as the rows are named, on the kegs
            // kept by the last ClassifyProducts call. The result is lazy.
            return _products.Where(p => p.MenuItemProductDetail.Beverage.BeverageProducer.ProducerName == selectionCriteria);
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
