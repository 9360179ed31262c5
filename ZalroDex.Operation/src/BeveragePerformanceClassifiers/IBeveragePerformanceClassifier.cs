/*
 * Contract for a classifier that takes type, style and category lists, turns menu items into
 * per-beverage report rows, and returns the products behind a chosen row.
 */
using System.Collections.Generic;
using ZalroDex.Common.Models;
using ZalroDex.Operation.Models;

namespace ZalroDex.Operation.BeveragePerformanceClassifiers
{
    public interface IBeveragePerformanceClassifier
    {
        List<ReportItem> ClassifyProducts(IEnumerable<MenuItem> products, BeverageStyleTreeItem selectedStyle, string selectedCategory);
        IEnumerable<MenuItem> GetSelectedProducts(string selectionCriteria);
        void SetBeverageTypeList(IEnumerable<string> beverageTypes);
        void SetStyleList(IEnumerable<BeverageStyle> beverageStyles);
        void SetCategoryList(IEnumerable<string> beverageCategories);

    }
}
