/*
 * Builds performance averages grouped by soft-drink style, either for the tree below a selected
 * style or, with none selected, for leaf styles decided by which styles actually hold products.
 * ClassifyProducts filters the items into _products and emits one ReportItem for the selected
 * style's own items, followed by one per direct child style covering that child and its
 * descendants. KegIsInStyle and IsLeafStyle both walk upward through the list set by SetStyleList,
 * and GetSelectedProducts reads _products, so SetStyleList and ClassifyProducts must run before
 * it.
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
    public class SoftDrinkStylePerformanceClassifier : IBeveragePerformanceClassifier
    {
        private List<MenuItem> _products;
        private List<SoftDrinkStyle> _softDrinkStyleList;
        private BeverageStyleTreeItem _selectedStyle;
        private String _selectedCategory;

        public List<ReportItem> ClassifyProducts(IEnumerable<MenuItem> products, BeverageStyleTreeItem beverageStyleTreeItem, String beverageCategory)
        {
            _selectedStyle = beverageStyleTreeItem;
            _selectedCategory = beverageCategory;
            // Every kept item has a non-null beverage and style, which the later casts and
            // SoftDrinkStyle.Id reads depend on; each detail must also be a Keg for the casts in
            // KegIsInStyle.
            _products = products.Where(p => p.MenuItemProductDetail.Beverage != null && p.MenuItemProductDetail.BeverageType == "Soft Drink" && (string.IsNullOrEmpty(beverageCategory) || p.MenuItemProductDetail.BeverageCategory == _selectedCategory) && ((SoftDrink)p.MenuItemProductDetail.Beverage).SoftDrinkStyle != null).ToList();

            String selectedSoftDrinkStyleId = null;
            if (_selectedStyle != null)
                selectedSoftDrinkStyleId = _selectedStyle.BeverageStyleId;

            List<ReportItem> classifiedProducts = new List<ReportItem>();
            List<SoftDrinkStyle> childSoftDrinkStyleList;

            if (beverageStyleTreeItem != null)
            {
                //First add the products in the parent style
                List<MenuItem> parentStyleProducts = _products.Where(p => ((SoftDrink)p.MenuItemProductDetail.Beverage).SoftDrinkStyle.Id == selectedSoftDrinkStyleId).ToList();
                // Only items whose style is exactly the selected one count here; items in
                // descendant styles are reported under their child row instead. No row is added
                // when none match.
                if (parentStyleProducts.Count > 0)
                {
                    // Same averages as the per-beverage report: TimeOn averaged then divided by
                    // 60, income and profit per hour computed per item as value / TimeOn * 60 with
                    // 0 when TimeOn is 0 (or, for profit, when the keg price is missing), and
                    // sample share times 100.
                    ReportItem parentStyle = new ReportItem
                    {
                        Classifier = beverageStyleTreeItem.BeverageStyleName,
                        ClassifierId = beverageStyleTreeItem.BeverageStyleId,
                        AverageTimeOn = parentStyleProducts.Average(a => a.MenuItemProductDetail.TimeOn) / 60,
                        AverageGeneratedIncome = parentStyleProducts.Average(a => a.MenuItemProductDetail.GeneratedIncome),
                        AverageIncomePerHour = parentStyleProducts.Average(a => a.MenuItemProductDetail.TimeOn > 0 ? a.MenuItemProductDetail.GeneratedIncome / a.MenuItemProductDetail.TimeOn * 60 : 0),
                        AverageProfitPerHour = parentStyleProducts.Average(a => a.MenuItemProductDetail.TimeOn > 0 && a.MenuItemProductDetail.KegPrice.HasValue ? (a.MenuItemProductDetail.GeneratedIncome - Convert.ToDouble(a.MenuItemProductDetail.KegPrice.Value)) / a.MenuItemProductDetail.TimeOn * 60 : 0),
                        AveragePercentConsumptionBySample = parentStyleProducts.Average(a => a.MenuItemProductDetail.PercentConsumedBySamples ?? 0d) * 100,
                    };
                    classifiedProducts.Add(parentStyle);
                }

                //Now just select child styles
                childSoftDrinkStyleList = _softDrinkStyleList.Where(bs => bs.ParentIds.Contains(selectedSoftDrinkStyleId)).ToList();
            }
            else
            {
                // With no selection, the candidate rows come from styles IsLeafStyle accepts,
                // which depends on the _products just filtered.
                childSoftDrinkStyleList = _softDrinkStyleList.Where(IsLeafStyle).ToList();
            }

            // A candidate style gets a row only when KegIsInStyle places at least one item in it
            // or under it.
            foreach (SoftDrinkStyle iSoftDrinkStyle in childSoftDrinkStyleList)
            {
                List<MenuItem> childStyleProducts = _products.Where(p => KegIsInStyle((Keg)p.MenuItemProductDetail, iSoftDrinkStyle)).ToList();             
                if (childStyleProducts.Count > 0)
                {
                    var childStyle = new ReportItem
                    {
                        Classifier = iSoftDrinkStyle.StyleName,
                        ClassifierId = iSoftDrinkStyle.Id,
                        AverageTimeOn = childStyleProducts.Average(a => a.MenuItemProductDetail.TimeOn) / 60,
                        AverageGeneratedIncome = childStyleProducts.Average(a => a.MenuItemProductDetail.GeneratedIncome),
                        AverageIncomePerHour = childStyleProducts.Average(a => a.MenuItemProductDetail.TimeOn > 0 ? a.MenuItemProductDetail.GeneratedIncome / a.MenuItemProductDetail.TimeOn * 60 : 0),
                        AverageProfitPerHour = childStyleProducts.Average(a => a.MenuItemProductDetail.TimeOn > 0 && a.MenuItemProductDetail.KegPrice.HasValue ? (a.MenuItemProductDetail.GeneratedIncome - Convert.ToDouble(a.MenuItemProductDetail.KegPrice.Value)) / a.MenuItemProductDetail.TimeOn * 60 : 0),
                        AveragePercentConsumptionBySample = childStyleProducts.Average(a => a.MenuItemProductDetail.PercentConsumedBySamples ?? 0d) * 100,
                    };
                    classifiedProducts.Add(childStyle);
                }
            }
            
            return classifiedProducts.ToList();
        }

        public IEnumerable<MenuItem> GetSelectedProducts(string selectionCriteria)
        {
            // The selected style's row is recognized by its name, and only items whose style is
            // exactly that style are returned, matching the parent row built in ClassifyProducts.
            if (_selectedStyle != null && selectionCriteria == _selectedStyle.BeverageStyleName)  // Parent style was selected, return all products in parent style
            {
                return _products.Where(p => p.MenuItemProductDetail.Beverage != null && p.MenuItemProductDetail.BeverageType == "Soft Drink" && ((SoftDrink)p.MenuItemProductDetail.Beverage).SoftDrinkStyle.Id == _selectedStyle.BeverageStyleId);
            }
            else  // Child style was selected, return products in child style (and all their child ids)
            {
                // Child rows are resolved by StyleName, so the first style in the list with that
                // name is used; the result is deferred and evaluated against _products when
                // enumerated.
                SoftDrinkStyle detailSoftDrinkStyle = _softDrinkStyleList.FirstOrDefault(b => b.StyleName == selectionCriteria);
                return _products.Where(p => KegIsInStyle((Keg)p.MenuItemProductDetail, detailSoftDrinkStyle));
            }
        }

        public void SetBeverageTypeList(IEnumerable<string> beverageTypes)
        {
            //We don't filter on beverage type (always soft drinks)
        }

        public void SetStyleList(IEnumerable<BeverageStyle> beverageStyles)
        {
            _softDrinkStyleList = beverageStyles.Cast<SoftDrinkStyle>().ToList();
        }

        public void SetCategoryList(IEnumerable<string> beveragCategories)
        {
            //We don't filter on beverage category (always soft drinks)
        }

        /// <summary>
        /// Checks the keg's own style, then each ancestor, following at each step the first listed
        /// style whose id is in the current ParentIds; returns false once no further parent is
        /// found.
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

        /// <summary>
        /// Returns true when exactly one style on the path from this style up to, but excluding,
        /// the first style with no parents has items directly assigned. Example: with C under B
        /// under A, A having no parents, and only B holding items, both C and B are leaves; if C
        /// held items too, only B would be. A style with no parents is never a leaf.
        /// </summary>
        private Boolean IsLeafStyle(SoftDrinkStyle softDrinkStyle)
        {
            Boolean IsLeafStyle = false;
            SoftDrinkStyle softDrinkStyleToCheck = softDrinkStyle;
            while (softDrinkStyleToCheck != null && softDrinkStyleToCheck.ParentIds.Count > 0)  //Check until the style parent since we can consider all softdrinks even at parent level as leafs
            {
                // Compares exact style ids, so an item counts only for its own style, not for the
                // ancestors being walked.
                bool hasChildrenKegs = _products.Any(p => ((SoftDrink)p.MenuItemProductDetail.Beverage).SoftDrinkStyle.Id == softDrinkStyleToCheck.Id);
                if (hasChildrenKegs)
                {
                    if (!IsLeafStyle)  //We only want the first style with kegs to be a leaf one.
                        IsLeafStyle = true;
                    else  //We already have found a style with kegs, so this one is not a leaf one
                    {  
                        IsLeafStyle = false;
                        break;
                    }
                }
                softDrinkStyleToCheck = _softDrinkStyleList.FirstOrDefault(bs => softDrinkStyleToCheck.ParentIds.Contains(bs.Id)); ;  //Get the parent style
            }
            return IsLeafStyle;
        }
    }
}
