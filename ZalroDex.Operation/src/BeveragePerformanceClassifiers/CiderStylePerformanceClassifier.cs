/*
 * Groups cider menu items by cider style and averages their keg figures into report rows.
 * SetStyleList must supply the style list before ClassifyProducts runs, because both the
 * classification and its helpers read _ciderStyleList. ClassifyProducts first filters the products
 * and stores the selection in fields. It then picks styles, either the children of a selected
 * style or the styles IsLeafStyle accepts, and matches each product to a style through
 * KegIsInStyle's walk up the parent chain. GetSelectedProducts reuses the filtered products and
 * the selection left by the last ClassifyProducts call to list the items behind a row.
 */
using System.Collections.Generic;
using ZalroDex.Common.Models;
using ZalroDex.Operation.Models;
using System.Linq;
using ZalroDex.Common.Models.CiderModels;
namespace ZalroDex.Operation.BeveragePerformanceClassifiers
{
    public class CiderStylePerformanceClassifier : IBeveragePerformanceClassifier
    {
        /// <summary>
        /// Cider items kept by the last ClassifyProducts call; GetSelectedProducts and IsLeafStyle
        /// read this list rather than the caller's input.
        /// </summary>
        List<MenuItem>                             _products;
        /// <summary>
        /// Filled by SetStyleList; every style lookup by id, parent or name goes through this list.
        /// </summary>
        List<CiderStyle>                           _ciderStyleList;
        /// <summary>
        /// Selection from the last ClassifyProducts call; null means no style was chosen and leaf
        /// styles are reported instead.
        /// </summary>
        BeverageStyleTreeItem                      _selectedStyle;
        string                                     _selectedCategory;

        public List<ReportItem> ClassifyProducts(IEnumerable<MenuItem> products, BeverageStyleTreeItem beverageStyleTreeItem, string beverageCategory)
        {
            _selectedStyle = beverageStyleTreeItem;
            _selectedCategory = beverageCategory;
            // Keeps items whose type is "Cider" and that have a style, limited to the given
            // category unless it is null or empty. The && order means the cast to Cider runs only
            // on items that already passed the type test.
            _products = (from p in products
                         where p.MenuItemProductDetail.Beverage != null && p.MenuItemProductDetail.BeverageType == "Cider" &&
                         (string.IsNullOrEmpty(beverageCategory) || p.MenuItemProductDetail.BeverageCategory == _selectedCategory) &&
                         ((Cider)p.MenuItemProductDetail.Beverage).CiderStyle != null
                         select p).ToList();
            string selectedCiderStyleId = null;
            if (_selectedStyle != null)
                selectedCiderStyleId = _selectedStyle.BeverageStyleId;
            List<ReportItem> reportItemList = new List<ReportItem>();
            List <CiderStyle> ciderStyleList;
            if (beverageStyleTreeItem != null)
            //Show at least the top level style, if it has ciders associated with it even if it is not a leaf style
            {
                // Only items assigned directly to the selected style count in this row; items in
                // its descendant styles appear in the child rows built below.
                var styleProds = (from p in _products
                                  where ((Cider)p.MenuItemProductDetail.Beverage).CiderStyle.Id == selectedCiderStyleId
                                  select p).ToList();
                if (styleProds.Count > 0)
                {
                    // Every detail is cast to Keg, so callers must pass keg items. A keg with
                    // TimeOn 120 and GeneratedIncome 240 adds 2 to AverageTimeOn and 240 / 120 *
                    // 60 = 120 to AverageIncomePerHour. A zero TimeOn adds 0 to the hourly
                    // averages but still counts in the divisor; profit also uses 0 when KegPrice
                    // is null. A missing sample share counts as 0, and the mean is scaled by 100.
                    ReportItem reportItem = new ReportItem
                    {
                        Classifier                  = beverageStyleTreeItem.BeverageStyleName,
                        ClassifierId                = beverageStyleTreeItem.BeverageStyleId,
                        AverageTimeOn               = styleProds.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn) / 60.0,
                        AverageGeneratedIncome      = styleProds.Average(a => ((Keg)a.MenuItemProductDetail).GeneratedIncome),
                        AverageIncomePerHour        = styleProds.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn > 0 ? ((Keg)a.MenuItemProductDetail).GeneratedIncome / ((Keg)a.MenuItemProductDetail).TimeOn * 60 : 0),
                        AverageProfitPerHour        = styleProds.Average(a => (((Keg)a.MenuItemProductDetail).TimeOn > 0) && (((Keg)a.MenuItemProductDetail).KegPrice != null) ? 
                                                                   (((Keg)a.MenuItemProductDetail).GeneratedIncome - ((Keg)a.MenuItemProductDetail).KegPrice.Value) / ((Keg)a.MenuItemProductDetail).TimeOn * 60 : 0),
                        AveragePercentConsumptionBySample 
                                                    = styleProds.Average(a => ((Keg)a.MenuItemProductDetail).PercentConsumedBySamples ?? 0) * 100
                    };
                    reportItemList.Add(reportItem);
                }
                // Direct children only: styles that list the selected id among their ParentIds.
                ciderStyleList = (from bs in _ciderStyleList
                                      where bs.ParentIds.Contains(selectedCiderStyleId)
                                      select bs).ToList();
            }
            else{
            // With no selection, rows come from the styles IsLeafStyle accepts. A root style never
            // passes, so items assigned only to a root style get no row.
            ciderStyleList = (from b in _ciderStyleList
                                where IsLeafStyle(b)
                                select b).ToList();
            }
            foreach(CiderStyle iCiderStyle in ciderStyleList)
            {
                // An item belongs to a row when its own style or one of its ancestors is that
                // style, so a parent's row includes its descendants' items.
                List<MenuItem> styleProducts = (from p in _products
                                        where KegIsInStyle((Keg)p.MenuItemProductDetail,iCiderStyle)
                                         select p).ToList();
                // Styles with no matching items produce no row.
                if (styleProducts.Count > 0)
                {
                    ReportItem reportItem = new ReportItem
                    {
                        Classifier                  = iCiderStyle.StyleName,
                        ClassifierId                = iCiderStyle.Id,
                        AverageTimeOn               = styleProducts.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn) / 60.0,
                        AverageGeneratedIncome      = styleProducts.Average(a => ((Keg)a.MenuItemProductDetail).GeneratedIncome),
                        AverageIncomePerHour        = styleProducts.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn > 0 ? ((Keg)a.MenuItemProductDetail).GeneratedIncome / ((Keg)a.MenuItemProductDetail).TimeOn * 60 : 0),
                        AverageProfitPerHour        = styleProducts.Average(a => (((Keg)a.MenuItemProductDetail).TimeOn > 0) && (((Keg)a.MenuItemProductDetail).KegPrice != null) ? 
                                                                   (((Keg)a.MenuItemProductDetail).GeneratedIncome - ((Keg)a.MenuItemProductDetail).KegPrice.Value) / ((Keg)a.MenuItemProductDetail).TimeOn * 60 : 0),
                        AveragePercentConsumptionBySample 
                                                    = styleProducts.Average(a => ((Keg)a.MenuItemProductDetail).PercentConsumedBySamples ?? 0) * 100
                    };
                    reportItemList.Add(reportItem);
                }
            }
            List<ReportItem> returnList = reportItemList.ToList();
            return returnList;
        }
        /// <summary>
        /// A name equal to the selected style returns only directly assigned items, matching how
        /// that row was computed. Any other name is looked up by StyleName, and the first match
        /// wins. The returned sequence is lazy and filters only when enumerated.
        /// </summary>
        public IEnumerable<MenuItem> GetSelectedProducts(string selectionCriteria)
        {
            if ((_selectedStyle != null) && (selectionCriteria == _selectedStyle.BeverageStyleName))
            {
                return _products.Where(p=>p.MenuItemProductDetail.Beverage!=null&&p.MenuItemProductDetail.BeverageType == "Cider" && 
                      ((Cider)p.MenuItemProductDetail.Beverage).CiderStyle.Id == _selectedStyle.BeverageStyleId);
            }
            CiderStyle detailCiderStyle = _ciderStyleList.FirstOrDefault(b => b.StyleName == selectionCriteria);
            return _products.Where(p => KegIsInStyle((Keg)p.MenuItemProductDetail, detailCiderStyle));
        }
        public void SetBeverageTypeList(IEnumerable<string> beverageTypes)
        {
        }
        public void SetStyleList(IEnumerable<BeverageStyle> beverageStyles)
        {
            // Cast throws InvalidCastException if any style in the input is not a CiderStyle.
            _ciderStyleList = beverageStyles.Cast<CiderStyle>().ToList();
        }
        public void SetCategoryList(IEnumerable<string> beveragCategories)
        {
        }
        /// <summary>
        /// Returns true when the keg's cider style is the target or the target is reached by
        /// following parents. At each level, only the first style in _ciderStyleList whose id is in
        /// ParentIds is followed, and the walk ends when none is found.
        /// </summary>
        bool KegIsInStyle(Keg keg, CiderStyle ciderStyle)
         {
             bool beerInStyle = false;
             CiderStyle styleToCheck = ((Cider)keg.Beverage).CiderStyle;
             if (styleToCheck.Id == ciderStyle.Id)
                 beerInStyle = true;
            else{ 
            //Go up the tree from the style of the cider, looking for a match with target cider style
             while (styleToCheck != null)
             {
                     CiderStyle parentStyle = _ciderStyleList.FirstOrDefault(bs => styleToCheck.ParentIds.Contains(bs.Id));
                     if (parentStyle != null && ciderStyle.Id == parentStyle.Id)
                     {
                         beerInStyle = true;
                         break;
                     }
                     styleToCheck = parentStyle;
             }
            }
            return beerInStyle;
         }
        /// <summary>
        /// Returns true only when exactly one style on the walk from this style up to, but not
        /// including, the root has items assigned directly. With the chain Root &lt; B &lt; C and
        /// items only in B, both B and C return true, and Root returns false because the loop never
        /// runs for it. With items in both B and C, C returns false and B returns true.
        /// </summary>
        bool IsLeafStyle(CiderStyle ciderStyle)
        {
            bool isLeaf = false;
            CiderStyle ciderStyleToCheck = ciderStyle;
            while ((ciderStyleToCheck != null)  && (ciderStyleToCheck.ParentIds.Count > 0))//CiderStyle is a root, stop checking
            {
                bool styleIsInProducts = _products.Any(p => ((Cider)p.MenuItemProductDetail.Beverage).CiderStyle.Id == ciderStyleToCheck.Id);
                if (styleIsInProducts)//The leaf style has been found
                {
                    if (!isLeaf)
                        isLeaf = true;
                    else
                    {
                        isLeaf = false;
                        break;//No need to check further
                    }
                }
                // Moves to the first listed parent; a null result ends the loop.
                ciderStyleToCheck = _ciderStyleList.FirstOrDefault(bs => ciderStyleToCheck.ParentIds.Contains(bs.Id));
            }
            return isLeaf;
        }
    }
}
