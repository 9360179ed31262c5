/*
 * Builds per-style performance rows for sake menu items and later returns the items behind a
 * chosen row. SetStyleList has to run first, because both the classification pass and the lookups
 * read the stored style list. ClassifyProducts filters the products, stores them with the
 * selection, and emits one averaged ReportItem per style that has matching products.
 * GetSelectedProducts then reuses that stored state, so it only gives meaningful results after
 * ClassifyProducts. Style membership is decided by walking up the parent chain through the stored
 * style list.
 */
using System.Collections.Generic;
using System.Linq;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.SakeModels;
using ZalroDex.Operation.Models;

namespace ZalroDex.Operation.BeveragePerformanceClassifiers
{
    public class SakeStylePerformanceClassifier : IBeveragePerformanceClassifier
    {
        /// <summary>
        /// Filtered items from the last ClassifyProducts call; GetSelectedProducts and IsLeafStyle
        /// both read it.
        /// </summary>
        private List<MenuItem> _products;
        private List<SakeStyle> _sakeStyleList;
        /// <summary>
        /// Selection from the last ClassifyProducts call; null means no style was selected.
        /// </summary>
        private BeverageStyleTreeItem _selectedStyle;
        private string _selectedCategory;

        public List<ReportItem> ClassifyProducts(IEnumerable<MenuItem> products, BeverageStyleTreeItem beverageStyleTreeItem, string beverageCategory)
        {
            _selectedStyle = beverageStyleTreeItem;
            _selectedCategory = beverageCategory;

            // An empty or null category keeps every category; otherwise only an exact category
            // match passes.
            _products = products.Where(p =>
                p.MenuItemProductDetail.Beverage != null &&
                p.MenuItemProductDetail.BeverageType == "Sake" &&
                (string.IsNullOrEmpty(beverageCategory) || (p.MenuItemProductDetail.BeverageCategory == _selectedCategory))
                && ((Sake)p.MenuItemProductDetail.Beverage).SakeStyle != null).ToList();

            // Stays null when no style is selected, and is then only used on the branch that has a
            // selection.
            string selectedSakeStyleId = null;
            if (_selectedStyle != null) selectedSakeStyleId = _selectedStyle.BeverageStyleId;

            var retVal = new List<ReportItem>();
            List<SakeStyle> sakeStylesToClassify;
            // With a selection, the first row covers items placed directly in the selected style,
            // and the next rows cover each direct child. Without a selection, the rows cover the
            // styles that IsLeafStyle accepts.
            if (beverageStyleTreeItem != null)
            {
                // If the all beverages are of the style selected, but there are style children defined, we need to show the row for the selected style
                var productsInSelectedAlleStyle = _products.Where(p => ((Sake)p.MenuItemProductDetail.Beverage).SakeStyle.Id == selectedSakeStyleId).ToList();
                // The guard matters because Average throws on an empty sequence.
                if (productsInSelectedAlleStyle.Count > 0)
                {
                    // Items with zero TimeOn count as 0 per hour but still lower the average. For
                    // example, incomes of 120 and 0 over TimeOn values of 60 and 0 give (120/60*60
                    // + 0)/2 = 60. Items without a KegPrice add 0 to the profit average. A
                    // PercentConsumedBySamples value of 0.25 reports as 25.
                    ReportItem ri = new ReportItem
                    {
                        Classifier = beverageStyleTreeItem.BeverageStyleName,
                        ClassifierId = beverageStyleTreeItem.BeverageStyleId,
                        AverageTimeOn = (productsInSelectedAlleStyle.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn)) / 60, // Converts this to minutes
                        AverageGeneratedIncome = productsInSelectedAlleStyle.Average(a => ((Keg)a.MenuItemProductDetail).GeneratedIncome),
                        AverageIncomePerHour = productsInSelectedAlleStyle.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn > 0 ? ((Keg) a.MenuItemProductDetail).GeneratedIncome / ((Keg) a.MenuItemProductDetail).TimeOn * 60 : 0),
                        AverageProfitPerHour = productsInSelectedAlleStyle.Average(a => ((Keg) a.MenuItemProductDetail).TimeOn > 0 && ((Keg) a.MenuItemProductDetail).KegPrice.HasValue ? (((Keg) a.MenuItemProductDetail).GeneratedIncome - (double) ((Keg) a.MenuItemProductDetail).KegPrice.Value) / ((Keg) a.MenuItemProductDetail).TimeOn * 60 : 0),
                        AveragePercentConsumptionBySample = productsInSelectedAlleStyle.Average(a => ((Keg) a.MenuItemProductDetail).PercentConsumedBySamples.GetValueOrDefault()) * 100
                    };
                    retVal.Add(ri);
                }
                // Only direct children are taken, because ParentIds must contain the selected id.
                // Deeper descendants are still counted in each child's row through KegIsInStyle.
                sakeStylesToClassify = _sakeStyleList.Where(bs => bs.ParentIds.Contains(selectedSakeStyleId)).ToList();
            }
            else
            {
                // All Selected
                sakeStylesToClassify = _sakeStyleList.Where(IsLeafStyle).ToList();
            }

            foreach (SakeStyle iSakeStyle in sakeStylesToClassify)
            {
                // One item can land in several rows when those styles lie on the same ancestor
                // chain.
                var productsInSakeStyle = _products.Where(p => KegIsInStyle((Keg)p.MenuItemProductDetail, iSakeStyle)).ToList();
                if (productsInSakeStyle.Count > 0)
                {
                    ReportItem ri = new ReportItem { Classifier = iSakeStyle.StyleName,
                                                     ClassifierId = iSakeStyle.Id,
                                                     AverageTimeOn = (productsInSakeStyle.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn))/60, // Converts this to minutes
                                                     AverageGeneratedIncome = productsInSakeStyle.Average(a => ((Keg)a.MenuItemProductDetail).GeneratedIncome),
                                                     AverageIncomePerHour = productsInSakeStyle.Average(a => ((Keg) a.MenuItemProductDetail).TimeOn > 0 ? ((Keg) a.MenuItemProductDetail).GeneratedIncome / ((Keg) a.MenuItemProductDetail).TimeOn * 60 : 0),
                                                     AverageProfitPerHour = productsInSakeStyle.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn > 0 && ((Keg)a.MenuItemProductDetail).KegPrice.HasValue ? (((Keg)a.MenuItemProductDetail).GeneratedIncome - (double)((Keg)a.MenuItemProductDetail).KegPrice.Value) / ((Keg)a.MenuItemProductDetail).TimeOn * 60 : 0),
                                                     AveragePercentConsumptionBySample = productsInSakeStyle.Average(a => ((Keg)a.MenuItemProductDetail).PercentConsumedBySamples.GetValueOrDefault()) * 100};
                    retVal.Add(ri);
                }
            }

            // The caller receives a new list, separate from the one built here.
            return retVal.ToList();
        }

        public IEnumerable<MenuItem> GetSelectedProducts(string selectionCriteria)
        {
            // A name equal to the selected style returns only the items placed directly in that
            // style, which mirrors the first row built by ClassifyProducts.
            if (_selectedStyle is not null && selectionCriteria == _selectedStyle.BeverageStyleName)
            {
                return _products.Where(p =>
                    p.MenuItemProductDetail.Beverage is not null &&
                    p.MenuItemProductDetail.BeverageType == "Sake" &&
                    ((Sake)p.MenuItemProductDetail.Beverage).SakeStyle.Id == _selectedStyle.BeverageStyleId);
            }

            // The first style with a matching name is used, so a duplicate style name resolves to
            // whichever comes first in the stored list.
            SakeStyle detailSakeStyle = _sakeStyleList.FirstOrDefault(b => b.StyleName == selectionCriteria);

            return _products.Where(p => KegIsInStyle((Keg)p.MenuItemProductDetail, detailSakeStyle));
        }

        public void SetBeverageTypeList(IEnumerable<string> beverageTypes)
        {
        }

        public void SetStyleList(IEnumerable<BeverageStyle> beverageStyles)
        {
            // Cast throws InvalidCastException if any element is not a SakeStyle.
            _sakeStyleList = beverageStyles.Cast<SakeStyle>().ToList();
        }

        public void SetCategoryList(IEnumerable<string> beveragCategories)
        {
        }

        /// <summary>
        /// Checks if a passed Keg is in a given SakeStyle
        /// </summary>
        /// <param name="keg">The keg to check</param>
        /// <param name="sakeStyle">The SakeStyle to check keg against</param>
        private bool KegIsInStyle(Keg keg, SakeStyle sakeStyle)
        {
            // Returns true if the keg's own style matches, or if any ancestor reached by
            // repeatedly taking the first listed parent matches.
            bool kegIsInStyle = false;

            var styleToCheck = ((Sake)keg.Beverage).SakeStyle;

            // i.e. 'Diablo' matches 'Diablo' ('Diablo' is the the style of the keg 'Diablo')
            if (styleToCheck.Id == sakeStyle.Id)
            {
                kegIsInStyle = true;
            }
            else
            {
                // The walk ends when no parent is found in the style list, which includes reaching
                // a style without parents.
                while (styleToCheck is not null)
                {
                    //gets the parent
                    var parentStyle = _sakeStyleList.FirstOrDefault(bs => styleToCheck.ParentIds.Contains(bs.Id)); 

                    if (parentStyle is not null && sakeStyle.Id == parentStyle.Id)
                    {
                        kegIsInStyle = true;
                        break;       
                    }

                    styleToCheck = parentStyle;
                }
            }

            return kegIsInStyle;
        }

        /// <summary>
        /// Walks from the given style upward, stopping before the first style that has no
        /// ParentIds, and counts the styles on that path that have products placed directly in
        /// them. It returns true only when exactly one such style exists. For example, take the
        /// chain Junmai, then Ginjo, then a root style. If only Ginjo has products, Junmai returns
        /// true; if both Junmai and Ginjo have products, Junmai returns false.
        /// </summary>
        private bool IsLeafStyle(SakeStyle sakeStyle)
        {
            bool isLeaf = false;

            var sakeStyleToCheck = sakeStyle;

            // A style with no parents never enters the loop, so it returns false.
            while (sakeStyleToCheck is not null && sakeStyleToCheck.ParentIds.Count > 0)
            {
                var thereArePeersToThisStyle = _products.Any(p => ((Sake)p.MenuItemProductDetail.Beverage).SakeStyle.Id == sakeStyleToCheck.Id);

                if (thereArePeersToThisStyle)
                {
                    if (isLeaf == false)
                    {
                        isLeaf = true;
                    }
                    else
                    {
                        // A second style with its own products ends the walk early with false.
                        isLeaf = false;
                        break;
                    }
                }

                //gets the parent
                sakeStyleToCheck = _sakeStyleList.FirstOrDefault(bs => sakeStyleToCheck.ParentIds.Contains(bs.Id));
            }

            return isLeaf;
        }
    }
}
