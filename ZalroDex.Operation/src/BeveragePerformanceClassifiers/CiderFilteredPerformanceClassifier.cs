/*
 * Turns cider menu items into one row of performance averages per full beverage name, optionally
 * narrowed to a category and to a selected style together with all its descendant styles.
 * SetStyleList must be called before ClassifyProducts with a selected style, because the style
 * lookup and the ancestor walk both read that list. ClassifyProducts keeps its filtered items, and
 * GetSelectedProducts draws on them later.
 */
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.BeerModels;
using ZalroDex.Common.Models.CiderModels;
using ZalroDex.Operation.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalroDex.Operation.BeveragePerformanceClassifiers
{
    public class CiderFilteredPerformanceClassifier : IBeveragePerformanceClassifier
    {
        private List<MenuItem> _products;
        private List<CiderStyle> _ciderStyleList;
        private BeverageStyleTreeItem _selectedStyle;
        private string _selectedCategory;

        public List<ReportItem> ClassifyProducts(IEnumerable<MenuItem> products, BeverageStyleTreeItem beverageStyleTreeItem, string beverageCategory)
        {
            this._selectedStyle = beverageStyleTreeItem;
            this._selectedCategory = beverageCategory;
            if (this._selectedStyle != null)
            {
                // First throws if the selected style id is not in the list given to SetStyleList.
                CiderStyle iCiderStyle = this._ciderStyleList.First(bs => bs.Id == _selectedStyle.BeverageStyleId);
                // An empty category disables the category filter. Each product detail is cast to
                // Keg for the style check.
                this._products = new List<MenuItem>(products.Where(p => p.MenuItemProductDetail.BeverageType == "Cider" && (string.IsNullOrEmpty(beverageCategory) || p.MenuItemProductDetail.BeverageCategory == _selectedCategory)  && KegIsInStyle((Keg)p.MenuItemProductDetail, iCiderStyle)));
            }
            else
                this._products = new List<MenuItem>(products.Where(p => p.MenuItemProductDetail.BeverageType == "Cider" && (string.IsNullOrEmpty(beverageCategory) || p.MenuItemProductDetail.BeverageCategory == _selectedCategory)));

            // Items with TimeOn 0 still count, adding 0 to the hourly averages. For example,
            // income 120 over TimeOn 240 gives 30 per hour, and a keg without a price adds 0 to
            // the profit average. A null sample fraction counts as 0, and the fraction is scaled
            // to a percent.
            var classifiedProducts = this._products.GroupBy(p => p.MenuItemProductDetail.FullBeverageName)
                    .Select(g => new ReportItem()
                    {
                        Classifier = g.Key,
                        AverageTimeOn = g.Average(a => a.MenuItemProductDetail.TimeOn) / 60,
                        AverageGeneratedIncome = g.Average(a => a.MenuItemProductDetail.GeneratedIncome),
                        AverageIncomePerHour = g.Average(a => a.MenuItemProductDetail.TimeOn > 0 ? (a.MenuItemProductDetail.GeneratedIncome / a.MenuItemProductDetail.TimeOn * 60) : 0),
                        AverageProfitPerHour = g.Average(a => a.MenuItemProductDetail.TimeOn > 0 && a.MenuItemProductDetail.KegPrice.HasValue ? (a.MenuItemProductDetail.GeneratedIncome - a.MenuItemProductDetail.KegPrice.Value) / a.MenuItemProductDetail.TimeOn * 60 : 0),
                        AveragePercentConsumptionBySample = g.Average(a => a.MenuItemProductDetail.PercentConsumedBySamples ?? 0) * 100
                    });
            return classifiedProducts.ToList();
        }

        /// <summary>
        /// Reads the items kept by the most recent ClassifyProducts call, lazily, when the result
        /// is enumerated.
        /// </summary>
        public IEnumerable<MenuItem> GetSelectedProducts(string selectionCriteria)
        {
            return this._products.Where(p => p.MenuItemProductDetail.FullBeverageName == selectionCriteria);
        }

        public void SetBeverageTypeList(IEnumerable<string> beverageTypes)
        {
        }

        public void SetStyleList(IEnumerable<BeverageStyle> beverageStyles)
        {
            // Cast throws if any style is not a CiderStyle.
            this._ciderStyleList = beverageStyles.Cast<CiderStyle>().ToList();
        }


        public void SetCategoryList(IEnumerable<string> beveragCategories)
        {

        }

        /// <summary>
        /// Matches the keg's own style first, then climbs the chain of parents until the target id
        /// matches or no parent is found. Example: keg style A, parent B, grandparent C; selecting
        /// C matches on the second step.
        /// </summary>
        private bool KegIsInStyle(Keg keg, CiderStyle ciderStyle)
        {
            bool kegIsInStyle = false;

            CiderStyle styleToCheck = ((Cider)keg.Beverage)?.CiderStyle;
            if(styleToCheck != null && styleToCheck.Id == ciderStyle.Id)
                kegIsInStyle = true;
            else
            {
                while (styleToCheck != null)
                {
                    // When several parent ids match, only the first style found in the list is
                    // followed.
                    CiderStyle parentStyle = this._ciderStyleList.FirstOrDefault(bs => styleToCheck.ParentIds.Contains(bs.Id));
                    if(parentStyle != null && ciderStyle.Id == parentStyle.Id)
                    {
                        kegIsInStyle = true;
                        break;
                    }
                    styleToCheck = parentStyle;
                }
            }
            

            return kegIsInStyle;

        }
    }
}
