/*
 * Builds beer performance rows grouped by style, walking a style tree whose links run upward
 * through ParentIds. SetStyleList must run before ClassifyProducts. ClassifyProducts keeps beer
 * kegs that have a style, then reports either the selected style and its direct children or every
 * style that IsLeafStyle accepts. KegIsInStyle decides which kegs fall under a style row.
 * GetSelectedProducts reuses the kept kegs and the stored selection to list the kegs behind a
 * row's name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.BeerModels;
using ZalroDex.Operation.Models;

namespace ZalroDex.Operation.BeveragePerformanceClassifiers
{
    public class BeerStylePerformanceClassifier : IBeveragePerformanceClassifier
    {
        private List<MenuItem> _products;
        private List<BeerStyle> _beerStyleList;
        private BeverageStyleTreeItem _selectedStyle;
        private String _selectedCategory;

        public List<ReportItem> ClassifyProducts(IEnumerable<MenuItem> products, BeverageStyleTreeItem beverageStyleTreeItem, String beverageCategory)
        {
            _selectedStyle = beverageStyleTreeItem;
            _selectedCategory = beverageCategory;
            // A null Beverage is checked before the Beer cast, and an empty or null category turns
            // the category filter off. Every kept detail is later cast to Keg, so a detail that is
            // not a Keg throws.
            _products = products.Where(p =>
                p.MenuItemProductDetail.Beverage != null &&
                p.MenuItemProductDetail.BeverageType == "Beer" &&
                (String.IsNullOrEmpty(beverageCategory) || p.MenuItemProductDetail.BeverageCategory == _selectedCategory) &&
                ((Beer) p.MenuItemProductDetail.Beverage).BeerStyle != null).ToList();

            String selectedBeerStyleId = null;
            if (_selectedStyle != null)
                selectedBeerStyleId = _selectedStyle.BeverageStyleId;
            var reportItems = new List<ReportItem>();

            List<BeerStyle> matchingStyles;

            // The first row counts only kegs whose style is exactly the selected one; the selected
            // style's children follow in the loop below.
            if (beverageStyleTreeItem != null)
            {
                var matchingProducts = _products.Where(p => ((Beer) p.MenuItemProductDetail.Beverage).BeerStyle.Id == selectedBeerStyleId).ToList();
                // Average throws on an empty sequence, so a row is built only when at least one
                // keg matches.
                if (matchingProducts.Count > 0)
                {
                    // Per-hour figures divide by TimeOn and multiply by 60. A keg with TimeOn of
                    // zero or less, or with no KegPrice for profit, adds 0 to the average instead
                    // of being skipped. Example: income 360, KegPrice 120 and TimeOn 120 give 180
                    // income per hour and 120 profit per hour.
                    var newReportItem = new ReportItem
                    {
                        Classifier = beverageStyleTreeItem.BeverageStyleName,
                        ClassifierId = beverageStyleTreeItem.BeverageStyleId,
                        AverageTimeOn = matchingProducts.Average(a => ((Keg) a.MenuItemProductDetail).TimeOn) / 60.0,
                        AverageGeneratedIncome = matchingProducts.Average(a => ((Keg) a.MenuItemProductDetail).GeneratedIncome),
                        AverageIncomePerHour = matchingProducts.Average(a => ((Keg) a.MenuItemProductDetail).TimeOn > 0 ? ((Keg) a.MenuItemProductDetail).GeneratedIncome / ((Keg) a.MenuItemProductDetail).TimeOn * 60 : 0),
                        AverageProfitPerHour = matchingProducts.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn > 0 && ((Keg) a.MenuItemProductDetail).KegPrice != null? (((Keg)a.MenuItemProductDetail).GeneratedIncome - ((Keg) a.MenuItemProductDetail).KegPrice.Value)/((Keg)a.MenuItemProductDetail).TimeOn*60 : 0),
                        AveragePercentConsumptionBySample = matchingProducts.Average(a => ((Keg)a.MenuItemProductDetail).PercentConsumedBySamples ?? 0) * 100
                    };
                    reportItems.Add(newReportItem);
                }

                // Only direct children are taken here; kegs of deeper styles are counted inside
                // their child's row through KegIsInStyle.
                matchingStyles = _beerStyleList.Where(bs => bs.ParentIds.Contains(selectedBeerStyleId)).ToList();
            }
            else
            {
               // Styles with no parents never pass IsLeafStyle, so they get no row here.
               matchingStyles = _beerStyleList.Where(IsLeafStyle).ToList();
            }

            foreach (var iBeerStyle in matchingStyles)
            {
                var matchingProducts = _products.Where(p => KegIsInStyle((Keg)p.MenuItemProductDetail, iBeerStyle)).ToList(); 
                if (matchingProducts.Count > 0)
                {
                    var newReportItem = new ReportItem
                    {
                        Classifier = iBeerStyle.StyleName,
                        ClassifierId = iBeerStyle.Id,
                        AverageTimeOn = matchingProducts.Average(a => ((Keg) a.MenuItemProductDetail).TimeOn) / 60.0,
                        AverageGeneratedIncome = matchingProducts.Average(a => ((Keg) a.MenuItemProductDetail).GeneratedIncome),
                        AverageIncomePerHour = matchingProducts.Average(a => ((Keg) a.MenuItemProductDetail).TimeOn > 0 ? ((Keg) a.MenuItemProductDetail).GeneratedIncome / ((Keg) a.MenuItemProductDetail).TimeOn * 60 : 0),
                        AverageProfitPerHour = matchingProducts.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn > 0 && ((Keg) a.MenuItemProductDetail).KegPrice != null ? (((Keg)a.MenuItemProductDetail).GeneratedIncome - ((Keg) a.MenuItemProductDetail).KegPrice.Value)/((Keg)a.MenuItemProductDetail).TimeOn*60 : 0),
                        AveragePercentConsumptionBySample = matchingProducts.Average(a => ((Keg)a.MenuItemProductDetail).PercentConsumedBySamples ?? 0) * 100
                    };
                    reportItems.Add(newReportItem);
                }
            }

            var returnList = reportItems.ToList();

            return returnList;
        }

        /// <summary>
        /// A name equal to the selected style returns only that style's own kegs, matching the
        /// first row. Any other name picks the first style with that name and returns the kegs in
        /// it or below it.
        /// </summary>
        public IEnumerable<MenuItem> GetSelectedProducts(String selectionCriteria)
        {
            if (_selectedStyle != null && selectionCriteria == _selectedStyle.BeverageStyleName)
                return
                    _products.Where(p => p.MenuItemProductDetail.Beverage != null &&
                                         p.MenuItemProductDetail.BeverageType == "Beer" &&
                                         ((Beer) p.MenuItemProductDetail.Beverage).BeerStyle.Id ==
                                         _selectedStyle.BeverageStyleId);

            var detailBeerStyle = _beerStyleList.FirstOrDefault(b => b.StyleName == selectionCriteria);
            return _products.Where(p => KegIsInStyle((Keg) p.MenuItemProductDetail, detailBeerStyle));
        }

        /// <summary>
        /// Returns true when beerStyle is the keg's own style, or is reached by repeatedly stepping
        /// to the first listed style whose Id appears in the current ParentIds. Only that first
        /// parent is followed, and the walk stops when no parent is found.
        /// </summary>
        private bool KegIsInStyle(Keg keg, BeerStyle beerStyle)
        {
            bool returnValue = false;
            var styleToCheck = ((Beer) keg.Beverage).BeerStyle;
            if (styleToCheck.Id == beerStyle.Id)
                returnValue = true;
            else
            {
                while (styleToCheck != null)
                {
                    styleToCheck = _beerStyleList.FirstOrDefault(bs => styleToCheck.ParentIds.Contains(bs.Id));
                    if (styleToCheck != null && beerStyle.Id == styleToCheck.Id)
                    {
                        returnValue = true;
                        break;
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Counts the styles from beerStyle upward that are exactly some kept keg's style, stopping
        /// before the first style with no parents, and returns true only when that count is one.
        /// Example: with root R, child B and grandchild C, kegs of C alone make C pass and B fail,
        /// while kegs of both B and C make B pass and C fail.
        /// </summary>
        private bool IsLeafStyle(BeerStyle beerStyle)
        {
            bool returnValue = false;
            var beerStyleToCheck = beerStyle;
            while (beerStyleToCheck != null && beerStyleToCheck.ParentIds.Count > 0)
            {
                var styleFoundInProducts =   
                    _products.Any(p => ((Beer) p.MenuItemProductDetail.Beverage).BeerStyle.Id == beerStyleToCheck.Id);
                if (styleFoundInProducts)
                {
                    if (returnValue == false)
                        returnValue = true;
                    else
                    {
                        returnValue = false;
                        break;
                    }
                }
                beerStyleToCheck = _beerStyleList.FirstOrDefault(bs => beerStyleToCheck.ParentIds.Contains(bs.Id));
            }

            return returnValue;
        }

        public void SetBeverageTypeList(IEnumerable<String> beverageTypes)
        {
        }

        public void SetStyleList(IEnumerable<BeverageStyle> beverageStyles)
        {
            // ToList forces the Cast here, so an item that is not a BeerStyle throws at this call.
            _beerStyleList = beverageStyles.Cast<BeerStyle>().ToList();
        }

        public void SetCategoryList(IEnumerable<String> beveragCategories)
        {
        }
    }
}
