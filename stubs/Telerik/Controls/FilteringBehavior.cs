// Stand-in for the vendor's auto-complete filtering (Telerik.Windows.Controls.FilteringBehavior,
// TextSearchMode): finds the items whose text at TextSearchPath matches the typed text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// How the typed text must match an item's text (both ignore case).
    /// </summary>
    public enum TextSearchMode
    {
        Contains,
        StartsWith
    }

    /// <summary>
    /// Chooses the items <see cref="RadAutoCompleteBox"/> offers for the typed text.
    /// </summary>
    public class FilteringBehavior
    {
        /// <summary>
        /// The items, less the escaped ones, whose text at <paramref name="textSearchPath"/> contains
        /// (or starts with) <paramref name="searchText"/>; none when nothing is typed.
        /// </summary>
        public virtual IEnumerable<object> FindMatchingItems(string searchText, IList items, IEnumerable<object> escapedItems, string textSearchPath, TextSearchMode textSearchMode)
        {
            if (string.IsNullOrEmpty(searchText) || items == null) return Enumerable.Empty<object>();
            var escaped = new HashSet<object>(escapedItems ?? Enumerable.Empty<object>());
            return items.Cast<object>().Where(item =>
            {
                if (escaped.Contains(item)) return false;
                var text = GetText(item, textSearchPath);
                return textSearchMode == TextSearchMode.StartsWith
                    ? text.StartsWith(searchText, StringComparison.CurrentCultureIgnoreCase)
                    : text.IndexOf(searchText, StringComparison.CurrentCultureIgnoreCase) >= 0;
            }).ToList();
        }

        /// <summary>
        /// The text of the item at a dotted property path (the item itself when the path is empty).
        /// </summary>
        internal static string GetText(object item, string path)
        {
            object value = item;
            if (!string.IsNullOrEmpty(path))
            {
                foreach (var name in path.Split('.'))
                {
                    if (value == null) break;
                    value = value.GetType().GetProperty(name)?.GetValue(value, null);
                }
            }
            return Convert.ToString(value, CultureInfo.CurrentCulture) ?? "";
        }
    }
}
