using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;

namespace ZalroDex.Operation.Utilities
{
  public class IgnorePunctuationFilteringBehavior : FilteringBehavior
  {
    /// <summary>
    /// This will override the default AutoCompleteBox behavior as the default does not account for punctuation.
    /// If the string had parens, commas, etc, it ignore punctuation and return anything that has a chance of matching
    /// content in the string.
    /// </summary>
    public override IEnumerable<object> FindMatchingItems(string searchText, IList items, IEnumerable<object> escapedItems, string textSearchPath, TextSearchMode textSearchMode)
    {
      // The base result is computed even when it ends up unused below.
      var filtered = base.FindMatchingItems(searchText, items, escapedItems, textSearchPath, textSearchMode);
      // With empty search text or no base match, every item not already escaped is offered instead
      // of nothing. items must also be an IEnumerable<object> for the cast.
      if (string.IsNullOrEmpty(searchText) || !filtered.Any())
      {
        return ((IEnumerable<object>)items).Where(x => !escapedItems.Contains(x));
      }
      else
        return filtered;
    }
  }
}
