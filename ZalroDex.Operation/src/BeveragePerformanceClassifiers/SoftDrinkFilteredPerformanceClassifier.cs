/*
 * Builds per-beverage performance averages for soft-drink menu items, optionally narrowed to a
 * category and to a selected style plus every style beneath it. SetStyleList stores the style list
 * that ClassifyProducts uses to resolve the selected style and that KegIsInStyle walks to find
 * ancestors, so it must run before any classification with a style selected. ClassifyProducts
 * keeps the filtered items in _products, which GetSelectedProducts then searches by full beverage
 * name, so those two must be called in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalroDex.Common;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.SoftDrinkModels;
using ZalroDex.Operation;
using ZalroDex.Operation.Models;

namespace ZalroDex.Operation.BeveragePerformanceClassifiers
{
    public class SoftDrinkFilteredPerformanceClassifier : IBeveragePerformanceClassifier
    {
        /// <summary>
        /// Items kept by the most recent ClassifyProducts call; GetSelectedProducts reads from this
        /// list.
        /// </summary>
        private List<MenuItem> _products;
        private List<SoftDrinkStyle> _softDrinkStyleList;
        private BeverageStyleTreeItem _selectedStyle;
        private String _selectedCategory;

        public List<ReportItem> ClassifyProducts(IEnumerable<MenuItem> products, BeverageStyleTreeItem beverageStyleTreeItem, String beverageCategory)
        {
            _selectedStyle = beverageStyleTreeItem;
            _selectedCategory = beverageCategory;

            // With no style selected, the beverage type and the category filter. The null
            // checks on beverage and style are skipped.
            if (_selectedStyle != null)
            {
                // The selected style's id must appear in the list set by SetStyleList; First
                // throws InvalidOperationException when no entry matches.
                SoftDrinkStyle iSoftDrinkStyle = _softDrinkStyleList.First(bs => bs.Id == _selectedStyle.BeverageStyleId);
                // Each detail is cast to Keg for the style test, so a matching item whose detail
                // is not a Keg throws InvalidCastException.
                _products = new List<MenuItem>(products.Where(p => p.MenuItemProductDetail.BeverageType == "Soft Drink" && (string.IsNullOrEmpty(beverageCategory) || p.MenuItemProductDetail.BeverageCategory == _selectedCategory) && p.MenuItemProductDetail.Beverage != null && ((SoftDrink)p.MenuItemProductDetail.Beverage).SoftDrinkStyle != null && KegIsInStyle((Keg)p.MenuItemProductDetail, iSoftDrinkStyle)));
            }
            else
            {
                _products = new List<MenuItem>(products.Where(p => p.MenuItemProductDetail.BeverageType == "Soft Drink" && (string.IsNullOrEmpty(beverageCategory) || p.MenuItemProductDetail.BeverageCategory == _selectedCategory)));
            }
            // One ReportItem per full beverage name. Example group with TimeOn 120 and 240, income
            // 90 and 150, keg price 30: AverageTimeOn is 180 / 60 = 3, income per hour averages 45
            // and 37.5 to 41.25, and profit per hour averages 30 and 30 to 30. Items with TimeOn
            // 0, or no keg price for profit, add 0 but still count in the divisor; a sample share
            // of 0.25 becomes 25.
            IEnumerable<ReportItem> classifiedProducts = _products
                .GroupBy(p => p.MenuItemProductDetail.FullBeverageName)
                .Select(g => new ReportItem
                {
                    Classifier = g.Key,
                    AverageTimeOn = g.Average(a => a.MenuItemProductDetail.TimeOn) / 60,
                    AverageGeneratedIncome = g.Average(a => a.MenuItemProductDetail.GeneratedIncome),
                    AverageIncomePerHour = g.Average(a => a.MenuItemProductDetail.TimeOn > 0 ? a.MenuItemProductDetail.GeneratedIncome / a.MenuItemProductDetail.TimeOn * 60 : 0),
                    AverageProfitPerHour = g.Average(a => a.MenuItemProductDetail.TimeOn > 0 && a.MenuItemProductDetail.KegPrice.HasValue ? (a.MenuItemProductDetail.GeneratedIncome - Convert.ToDouble(a.MenuItemProductDetail.KegPrice.Value)) / a.MenuItemProductDetail.TimeOn * 60 : 0),
                    AveragePercentConsumptionBySample = g.Average(a => a.MenuItemProductDetail.PercentConsumedBySamples ?? 0d) * 100,
                });

            return classifiedProducts.ToList();
        }

        public IEnumerable<MenuItem> GetSelectedProducts(string selectionCriteria)
        {
            // Matches the same key ClassifyProducts used as Classifier, so a report row's
            // Classifier returns that row's items; the query is deferred and reads _products when
            // enumerated.
            return _products.Where(p => p.MenuItemProductDetail.FullBeverageName == selectionCriteria);
        }

        public void SetBeverageTypeList(IEnumerable<string> beverageTypes)
        {
            //We don't filter on beverage type (always soft drinks)
        }

        public void SetStyleList(IEnumerable<BeverageStyle> beverageStyles)
        {
            // Cast throws InvalidCastException if any element is not a SoftDrinkStyle.
            _softDrinkStyleList = beverageStyles.Cast<SoftDrinkStyle>().ToList();
        }

        public void SetCategoryList(IEnumerable<string> beveragCategories)
        {
            //We don't filter on beverage category (always soft drinks)
        }

        /// <summary>
        /// Walks from the keg's own style up through its ancestors, following at each step the
        /// first listed style whose id is in the current ParentIds. Example: with C under B under A
        /// and A chosen, C fails the exact test, B is not A, then B's parent A matches. Returns
        /// false once no parent is found in the list.
        /// </summary>
        private Boolean KegIsInStyle(Keg keg, SoftDrinkStyle softDrinkStyle)
        {
            Boolean kegIsInChosenStyle = false;
            SoftDrinkStyle styleToCheck = ((SoftDrink)keg.Beverage).SoftDrinkStyle;
            if (styleToCheck.Id == softDrinkStyle.Id)
                kegIsInChosenStyle = true;  //Exact match of style - keg has selected style
            else
            {
                while (styleToCheck != null)
                {
                    SoftDrinkStyle parentsoftDrinkStyle = _softDrinkStyleList.FirstOrDefault(bs => styleToCheck.ParentIds.Contains(bs.Id));
                    if (parentsoftDrinkStyle != null && softDrinkStyle.Id == parentsoftDrinkStyle.Id)  //Its parent is the chosen style
                    {
                        kegIsInChosenStyle = true;
                        break;
                    }
                    styleToCheck = parentsoftDrinkStyle;
                }
            }

            return kegIsInChosenStyle;
        }

    }
}
