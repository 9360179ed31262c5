/*
 * Builds per-style performance rows for kombucha menu items. ClassifyProducts keeps kombucha
 * products that have a style and match the optional category. With a selected style it reports
 * that style's own products, followed by one row per direct child style; with no selection it
 * gives one row per style that IsLeafStyle accepts. Each child or accepted row averages keg
 * figures over the products in that style or below it. SetStyleList must run before
 * ClassifyProducts, and GetSelectedProducts maps a row's Classifier back to its products using the
 * state the last classification left.
 */
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.KombuchaModels;
using ZalroDex.Operation.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalroDex.Operation.BeveragePerformanceClassifiers
{
    public class KombuchaStylePerformanceClassifier : IBeveragePerformanceClassifier
    {
        List<MenuItem> _products;
        List<KombuchaStyle> _kombuchaStyleList;
        BeverageStyleTreeItem _selectedStyle;
        String _selectedCategory;

        public List<ReportItem> ClassifyProducts(IEnumerable<MenuItem> products, BeverageStyleTreeItem beverageStyleTreeItem, string beverageCategory)
        {
            _selectedStyle = beverageStyleTreeItem;
            _selectedCategory = beverageCategory;
            // Dropping items without a beverage or style here lets KegIsInStyle and IsLeafStyle
            // cast and read the style without null checks. This assignment must come before
            // IsLeafStyle runs, since that method reads _products.
            _products = products.Where(p => p.MenuItemProductDetail.Beverage != null && p.MenuItemProductDetail.BeverageType == "Kombucha" 
                && (String.IsNullOrEmpty(beverageCategory) || p.MenuItemProductDetail.BeverageCategory == _selectedCategory) 
                && ((Kombucha)p.MenuItemProductDetail.Beverage).KombuchaStyle != null).ToList();

            String selectedKombuchaStyleId = null;
            if (_selectedStyle != null)
                selectedKombuchaStyleId = _selectedStyle.BeverageStyleId;

            List<ReportItem> filteredItemList = new List<ReportItem>();

            List<KombuchaStyle> kombuchaStyles;
            if (beverageStyleTreeItem != null)
            {
                // Only products whose own style is the selected one, not its descendants; these
                // form a first row named after the tree item, and products of descendant styles
                // are left to the child rows built below.
                List<MenuItem> selectedStyleProducts = _products.Where(p => ((Kombucha)p.MenuItemProductDetail.Beverage).KombuchaStyle.Id == selectedKombuchaStyleId).ToList();

                if (selectedStyleProducts.Count > 0)
                {
                    ReportItem selectedStyleItem = new ReportItem()
                    {
                        Classifier = beverageStyleTreeItem.BeverageStyleName,
                        ClassifierId = beverageStyleTreeItem.BeverageStyleId,
                        AverageTimeOn = selectedStyleProducts.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn) / 60,
                        AverageGeneratedIncome = selectedStyleProducts.Average(a => ((Keg)a.MenuItemProductDetail).GeneratedIncome),
                        AverageIncomePerHour = selectedStyleProducts.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn > 0 ? ((Keg)a.MenuItemProductDetail).GeneratedIncome / ((Keg)a.MenuItemProductDetail).TimeOn * 60 : 0),
                        AverageProfitPerHour = selectedStyleProducts.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn > 0 && ((Keg)a.MenuItemProductDetail).KegPrice != null ? (((Keg)a.MenuItemProductDetail).GeneratedIncome - (double)((Keg)a.MenuItemProductDetail).KegPrice.Value) / ((Keg)a.MenuItemProductDetail).TimeOn * 60 : 0),
                        AveragePercentConsumptionBySample = selectedStyleProducts.Average(a => ((Keg)a.MenuItemProductDetail).PercentConsumedBySamples ?? 0) * 100,
                    };
                    filteredItemList.Add(selectedStyleItem);
                }

                // Direct children only: any style listing the selected id among its ParentIds.
                // Each becomes a row covering itself and its descendants.
                kombuchaStyles = _kombuchaStyleList.Where(bs => bs.ParentIds.Contains(selectedKombuchaStyleId)).ToList();
            }
            else
            {
                // With no selection, the candidate rows are the styles IsLeafStyle accepts for the
                // current products.
                kombuchaStyles = _kombuchaStyleList.Where(bs => IsLeafStyle(bs)).ToList();
            }

            foreach (KombuchaStyle kombuchaStyle in kombuchaStyles)
            {
                KombuchaStyle iKombuchaStyle = kombuchaStyle;
                List<MenuItem> styleItems = _products.Where(p => KegIsInStyle((Keg)p.MenuItemProductDetail, iKombuchaStyle)).ToList();
                // Styles with no matching products give no row, so the rows follow the style
                // list's order, after any selected-style row.
                if (styleItems.Count > 0)
                {
                    ReportItem reportItem = new ReportItem()
                    {
                        Classifier = iKombuchaStyle.StyleName,
                        ClassifierId = iKombuchaStyle.Id,
                        AverageTimeOn = styleItems.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn) / 60,
                        AverageGeneratedIncome = styleItems.Average(a => ((Keg)a.MenuItemProductDetail).GeneratedIncome),
                        AverageIncomePerHour = styleItems.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn > 0 ? ((Keg)a.MenuItemProductDetail).GeneratedIncome / ((Keg)a.MenuItemProductDetail).TimeOn * 60 : 0),
                        AverageProfitPerHour = styleItems.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn > 0 && ((Keg)a.MenuItemProductDetail).KegPrice != null ? (((Keg)a.MenuItemProductDetail).GeneratedIncome - (double)((Keg)a.MenuItemProductDetail).KegPrice.Value) / ((Keg)a.MenuItemProductDetail).TimeOn * 60 : 0),
                        AveragePercentConsumptionBySample = styleItems.Average(a => ((Keg)a.MenuItemProductDetail).PercentConsumedBySamples ?? 0) * 100,
                    };

                    filteredItemList.Add(reportItem);
                }
            }

            List<ReportItem> returnValue = filteredItemList.ToList();

            return returnValue;
        }

        public IEnumerable<MenuItem> GetSelectedProducts(string selectionCriteria)
        {
            // The selected-style row holds only exact-style products, so this branch repeats that
            // exact match instead of walking descendants.
            if (_selectedStyle != null && selectionCriteria == _selectedStyle.BeverageStyleName)
            {
                return _products.Where(p => p.MenuItemProductDetail.Beverage != null && p.MenuItemProductDetail.BeverageType == "Kombucha" && ((Kombucha)p.MenuItemProductDetail.Beverage).KombuchaStyle.Id == _selectedStyle.BeverageStyleId);
            }
            else
            {
                // Rows name styles by StyleName, so the first style with that name is taken. The
                // query is lazy and runs over the products of the last ClassifyProducts call.
                var detailKombuchaStyle = _kombuchaStyleList.FirstOrDefault(b=>b.StyleName == selectionCriteria);
                return _products.Where(p => KegIsInStyle((Keg)p.MenuItemProductDetail, detailKombuchaStyle));
            }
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
        /// True when the keg's style is the target, or an ancestor reached by repeatedly taking the
        /// first listed style among ParentIds. It assumes Beverage and its style are non-null, as
        /// ClassifyProducts ensures.
        /// </summary>
        private bool KegIsInStyle(Keg keg, KombuchaStyle kombuchaStyle)
        {
            bool kegInStyle = false;
            KombuchaStyle styleToCheck = ((Kombucha)keg.Beverage).KombuchaStyle;

            if (styleToCheck.Id == kombuchaStyle.Id)
                kegInStyle = true;
            else
            {
                while (styleToCheck != null)
                {
                    KombuchaStyle parentStyle = _kombuchaStyleList.FirstOrDefault(bs => styleToCheck.ParentIds.Contains(bs.Id));
                    if ((parentStyle != null) && (kombuchaStyle.Id == parentStyle.Id))
                    {
                        kegInStyle = true;
                        break;
                    }
                    styleToCheck = parentStyle;
                }
            }
            return kegInStyle;
        }

        /// <summary>
        /// Walks from the style up its first-parent chain, stopping before any style with no
        /// ParentIds, and returns true only if exactly one style on that path has products
        /// directly. With C under B under root A, products on C alone make C true and B false,
        /// since A is never checked. Products on both C and B make C false and B true, so B's row
        /// gathers both.
        /// </summary>
        private bool IsLeafStyle(KombuchaStyle kombuchaStyle)
        {
            bool returnValue = false;
            KombuchaStyle kombuchaStyleToCheck = kombuchaStyle;

            while (kombuchaStyleToCheck != null && kombuchaStyleToCheck.ParentIds.Count > 0)
            {
                bool styleHasItems = _products.Any(p => ((Kombucha)p.MenuItemProductDetail.Beverage).KombuchaStyle.Id == kombuchaStyleToCheck.Id);
                if (styleHasItems)
                {
                    if (!returnValue)
                        returnValue = true;
                    else
                    {
                        returnValue = false;
                        break;
                    }
                }
                kombuchaStyleToCheck = _kombuchaStyleList.FirstOrDefault(b => kombuchaStyleToCheck.ParentIds.Contains(b.Id));
            }
            return returnValue;
        }
    }
}
