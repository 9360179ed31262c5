/*
 * Sums the items' keg deposits, treating a null deposit as zero; each item's product detail must
 * be a Keg.
 */
using ZalroDex.Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace ZalroDex.Operation.Utilities
{
  public static class Aggregates
  {
    public static double TotalDeposits<TSource>(IEnumerable<MenuItem> menuItems)
    {
      return menuItems.Sum(mi => ((Keg)mi.MenuItemProductDetail).KegDeposit ?? 0);
    }
  }
}
