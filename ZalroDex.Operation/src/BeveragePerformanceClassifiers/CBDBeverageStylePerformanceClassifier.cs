/*
 * Groups CBD beverage menu items by style into report rows of averaged keg metrics. SetStyleList
 * must supply the style hierarchy before classifying. ClassifyProducts filters the products and
 * stores them with the selection. It then emits a row for the selected style's exact matches plus
 * one per direct child style, or, with no selection, one per style passing IsLeafStyle. A style's
 * row also counts products whose style reaches it through parent links. GetSelectedProducts reuses
 * the state left by the last ClassifyProducts call to list the products behind a row chosen by
 * name.
 */
using System.Collections.Generic;
using System.Linq;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.CBDBeverageModels;
using ZalroDex.Operation.Models;

namespace ZalroDex.Operation.BeveragePerformanceClassifiers
{
    public class CBDBeverageStylePerformanceClassifier : IBeveragePerformanceClassifier
    {
        /// <summary>
        /// Filtered products from the last ClassifyProducts call, read later by GetSelectedProducts
        /// and IsLeafStyle.
        /// </summary>
        private List<MenuItem> _products;
        /// <summary>
        /// Style hierarchy set by SetStyleList; parent links are resolved by looking up ParentIds
        /// in this list.
        /// </summary>
        private List<CBDBeverageStyle> _cbdBeverageStyleList;
        private BeverageStyleTreeItem _selectedStyle;
        private string _selectedCategory;

        public List<ReportItem> ClassifyProducts(IEnumerable<MenuItem> products,
            BeverageStyleTreeItem beverageStyleTreeItem, string beverageCategory)
        {
            _selectedStyle = beverageStyleTreeItem;
            _selectedCategory = beverageCategory;
            // Keeps CBD beverages that have a style and, when a category is given, exactly that
            // category; a null or empty category keeps all categories.
            _products = products.Where(p => p.MenuItemProductDetail.Beverage != null &&
                                            p.MenuItemProductDetail.BeverageType == "CBD Beverage" &&
                                            (string.IsNullOrEmpty(beverageCategory) ||
                                             p.MenuItemProductDetail.BeverageCategory == _selectedCategory) &&
                                            ((CBDBeverage) p.MenuItemProductDetail.Beverage).CBDBeverageStyle != null)
                .ToList();

            string selectedCBDBeverageStyleId = null;
            if (_selectedStyle != null)
                selectedCBDBeverageStyleId = _selectedStyle.BeverageStyleId;

            var reportItems = new List<ReportItem>();
            List<CBDBeverageStyle> cbdBeverageStylesToClassify;
            // With a selection, rows are built for the selected style itself and then for styles
            // listing its id in ParentIds; without one, only IsLeafStyle styles are used.
            if (beverageStyleTreeItem != null)
            {
                // add exact CBDBeverageStyle where possible
                var productsInCBDBeverageStyle = _products
                    .Where(p => ((CBDBeverage)p.MenuItemProductDetail.Beverage).CBDBeverageStyle.Id == selectedCBDBeverageStyleId)
                    .ToList();
                // A row is built only for a non-empty group, because Average throws on an empty
                // sequence.
                if (productsInCBDBeverageStyle.Count > 0)
                {
                    // Assumes each detail is a Keg. Example for one keg with TimeOn 120,
                    // GeneratedIncome 30 and KegPrice 18: time 120/60 = 2, income per hour
                    // 30/120*60 = 15, profit per hour (30-18)/120*60 = 6. A zero TimeOn or missing
                    // price yields 0 rather than dividing.
                    var reportItem = new ReportItem
                    {
                        Classifier = beverageStyleTreeItem.BeverageStyleName,
                        ClassifierId = beverageStyleTreeItem.BeverageStyleId,
                        AverageTimeOn = productsInCBDBeverageStyle.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn)/60d,
                        AverageGeneratedIncome = productsInCBDBeverageStyle.Average(a => ((Keg)a.MenuItemProductDetail).GeneratedIncome),
                        AverageIncomePerHour = productsInCBDBeverageStyle.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn > 0 ? ((Keg)a.MenuItemProductDetail).GeneratedIncome / ((Keg)a.MenuItemProductDetail).TimeOn * 60 : 0),
                        AverageProfitPerHour = productsInCBDBeverageStyle.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn > 0 && ((Keg)a.MenuItemProductDetail).KegPrice != null ? (((Keg)a.MenuItemProductDetail).GeneratedIncome - (double)((Keg)a.MenuItemProductDetail).KegPrice.Value) / ((Keg)a.MenuItemProductDetail).TimeOn * 60 : 0),
                        AveragePercentConsumptionBySample = productsInCBDBeverageStyle.Average(a => ((Keg)a.MenuItemProductDetail).PercentConsumedBySamples ?? 0) * 100d,
                    };
                    reportItems.Add(reportItem);
                }

                // add child CBDBeverageStyles
                cbdBeverageStylesToClassify = _cbdBeverageStyleList.Where(bs => bs.ParentIds.Contains(selectedCBDBeverageStyleId)).ToList();
            }
            else
            {
                // add leaf beverage styles
                cbdBeverageStylesToClassify = _cbdBeverageStyleList.Where(IsLeafStyle).ToList();
            }

            // add CBDBeverageStyles
            foreach (var iCBDBeverageStyle in cbdBeverageStylesToClassify)
            {
                // Counts products in this style or in any style below it.
                var productsInCBDBeverageStyle = _products
                    .Where(p => KegIsInStyle((Keg)p.MenuItemProductDetail, iCBDBeverageStyle)).ToList();
                if (productsInCBDBeverageStyle.Count > 0)
                {
                    var reportItem = new ReportItem
                    {
                        Classifier = iCBDBeverageStyle.StyleName,
                        ClassifierId = iCBDBeverageStyle.Id,
                        AverageTimeOn = productsInCBDBeverageStyle.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn)/60d,
                        AverageGeneratedIncome = productsInCBDBeverageStyle.Average(a => ((Keg)a.MenuItemProductDetail).GeneratedIncome),
                        AverageIncomePerHour = productsInCBDBeverageStyle.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn > 0 ? ((Keg)a.MenuItemProductDetail).GeneratedIncome / ((Keg)a.MenuItemProductDetail).TimeOn * 60 : 0),
                        AverageProfitPerHour = productsInCBDBeverageStyle.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn > 0 && ((Keg)a.MenuItemProductDetail).KegPrice != null ? (((Keg)a.MenuItemProductDetail).GeneratedIncome - (double)((Keg)a.MenuItemProductDetail).KegPrice.Value) / ((Keg)a.MenuItemProductDetail).TimeOn * 60 : 0),
                        AveragePercentConsumptionBySample = productsInCBDBeverageStyle.Average(a => ((Keg)a.MenuItemProductDetail).PercentConsumedBySamples ?? 0) * 100d,
                    };
                    reportItems.Add(reportItem);
                }
            }

            // Returns a new list rather than the working one.
            var result = reportItems.ToList();
            return result;
        }

        public IEnumerable<MenuItem> GetSelectedProducts(string selectionCriteria)
        {
            // The exact-style row uses the selected style's name, so a matching name returns only
            // products tagged with that style, not its descendants.
            if (_selectedStyle != null &&
                selectionCriteria == _selectedStyle.BeverageStyleName)
            {
                // Deferred: the predicate reads _selectedStyle when enumerated, so a later
                // ClassifyProducts call changes the result.
                return _products.Where(p => p.MenuItemProductDetail.Beverage != null && p.MenuItemProductDetail.BeverageType == "CBD Beverage" &&
                                            ((CBDBeverage)p.MenuItemProductDetail.Beverage).CBDBeverageStyle.Id == _selectedStyle.BeverageStyleId);
            }
            else
            {
                // Takes the first style with this name, then includes products in it and in its
                // descendants.
                var detailCBDBeverageStyle = _cbdBeverageStyleList.FirstOrDefault(b => b.StyleName == selectionCriteria);
                return _products.Where(p => KegIsInStyle(((Keg)p.MenuItemProductDetail), detailCBDBeverageStyle));
            }
        }

        public void SetBeverageTypeList(IEnumerable<string> beverageTypes)
        {
            // no-op
        }

        public void SetStyleList(IEnumerable<BeverageStyle> beverageStyles)
        {
            // Cast throws if any element is not a CBDBeverageStyle.
            _cbdBeverageStyleList = beverageStyles.Cast<CBDBeverageStyle>().ToList();
        }

        /// <summary>
        /// Category filtering comes only from the beverageCategory argument of ClassifyProducts.
        /// </summary>
        public void SetCategoryList(IEnumerable<string> beveragCategories)
        {
            // no-op
        }

        /// <summary>
        /// Returns true when the keg's own style is the target or an ancestor of it. With chain
        /// C→B→A and target A, it checks C, then B, then A.
        /// </summary>
        private bool KegIsInStyle(Keg keg, CBDBeverageStyle cbdBeverageStyle)
        {
            var result = false;
            var styleToCheck = ((CBDBeverage)keg.Beverage).CBDBeverageStyle;
            if (styleToCheck.Id == cbdBeverageStyle.Id) result = true;
            else
            {
                while (styleToCheck != null)
                {
                    // Only the first parent found in the list is followed, so of several parents
                    // only one path is walked; the loop ends once no parent is found.
                    var parentStyle =
                        _cbdBeverageStyleList.FirstOrDefault(bs => styleToCheck.ParentIds.Contains(bs.Id));
                    if (parentStyle != null && cbdBeverageStyle.Id == parentStyle.Id)
                    {
                        result = true;
                        break;
                    }

                    styleToCheck = parentStyle;
                }
            }

            return result;
        }

        /// <summary>
        /// Walks up from the style and counts styles on the chain that hold a product directly. The
        /// result is true only when exactly one such style is found.
        /// </summary>
        private bool IsLeafStyle(CBDBeverageStyle cbdBeverageStyle)
        {
            var result = false;
            var cbdBeverageStyleToCheck = cbdBeverageStyle;

            // The loop stops at a style with no ParentIds, so a top style is never counted and
            // always yields false when tested itself.
            while (cbdBeverageStyleToCheck != null && cbdBeverageStyleToCheck.ParentIds.Count > 0)
            {
                var anyKegInStyle = _products.Any(p => ((CBDBeverage)p.MenuItemProductDetail.Beverage).CBDBeverageStyle.Id == cbdBeverageStyleToCheck.Id);
                if (anyKegInStyle)
                {
                    // A second style holding products means the chain is not leaf-like, so the
                    // walk stops with false.
                    if (!result)
                        result = true;
                    else
                    {
                        result = false;
                        break;
                    }
                }
                cbdBeverageStyleToCheck = _cbdBeverageStyleList.FirstOrDefault(bs =>
                    cbdBeverageStyleToCheck.ParentIds.Contains(bs.Id));
            }

            return result;
        }
    }
}
