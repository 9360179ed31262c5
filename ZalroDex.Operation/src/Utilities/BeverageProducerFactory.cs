/*
 * Two switches on the same exact beverage-type strings turn a type name into a producer class. One
 * switch makes an empty producer of that class. The other asks the dashboard service for a named
 * resource, reads it as a list of that class, and passes it to the caller's callback as producers.
 * Nothing is stored between calls. A new beverage type has to be added to both switches with the
 * same spelling.
 */
using System;
using System.Collections.Generic;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.BalsamicVinegarModels;
using ZalroDex.Common.Models.BeerModels;
using ZalroDex.Common.Models.CBDBeverageModels;
using ZalroDex.Common.Models.CiderModels;
using ZalroDex.Common.Models.CoffeeModels;
using ZalroDex.Common.Models.HardSeltzerModels;
using ZalroDex.Common.Models.KombuchaModels;
using ZalroDex.Common.Models.MeadModels;
using ZalroDex.Common.Models.OliveOilModels;
using ZalroDex.Common.Models.SakeModels;
using ZalroDex.Common.Models.SoftDrinkModels;
using ZalroDex.Common.Models.WineModels;
using ZalroDex.Services.ServiceInterfaces;

namespace ZalroDex.Operation.Utilities
{
  /// <summary>
  /// A new, empty producer of the kind that makes the given beverage type, under the same type
  /// names as <see cref="EditWindowFactory"/>; null for a type with no producer kind. Also loads
  /// the producers of a type.
  /// </summary>
  public static class BeverageProducerFactory
  {
    public static BeverageProducer BeverageProducer(string beverageType)
    {
      // Matching is ordinal and case-sensitive, so "beer", " Beer" or a null type all fall to
      // default and give null.
      switch (beverageType)
      {
        // Each case returns a concrete subclass typed as BeverageProducer, so callers must cast to
        // reach members of that subclass.
        case "Beer":
          return new Brewery();
        case "Cider":
          return new Cidery();
        case "Kombucha":
          return new KombuchaMaker();
        case "Hard Seltzer":
          return new HardSeltzerMaker();
        case "Mead":
          return new Meadery();
        case "Soft Drink":
          return new SoftDrinkMaker();
        case "CBD Beverage":
          return new CBDBeverageMaker();
        case "Wine":
          return new Winery();
        case "Sake":
          return new Kura();
        case "Coffee":
          return new CoffeeProducer();
        case "Olive Oil":
          return new OliveOilMaker();
        case "Balsamic Vinegar":
          return new BalsamicVinegarMaker();
        default:
          return null;
      }
    }

    /// <summary>
    /// Loads the producers of the kind that makes the given beverage type, the whole list as the
    /// service keeps it, and hands them to setBeverageProducers; a type not listed here starts no
    /// fetch. The order placeholder and the new keg and bottle windows pick their producer from it.
    /// </summary>
    public static void GetBeverageProducers(IDashboardService dashboardService, string beverageType, Action<IEnumerable<BeverageProducer>> setBeverageProducers)
    {
      // Each call passes a resource name, the list type to read the reply as, and a callback that
      // casts the reply to that type. The cast converts to IEnumerable<BeverageProducer> because
      // IEnumerable<T> is covariant and each of these classes is a BeverageProducer, as the switch
      // above shows.
      switch (beverageType)
      {
        case "Beer":
          // Beer reads the plural resource "Breweries", while every other case passes its class's
          // own singular name. A resource name therefore can't be built from the class name.
          dashboardService.CallDashboardGetMethod("Breweries", typeof(IEnumerable<Brewery>)
            , (o => setBeverageProducers((IEnumerable<Brewery>)o)));
          break;
        case "Cider":
          dashboardService.CallDashboardGetMethod("Cidery", typeof(IEnumerable<Cidery>)
            , (o => setBeverageProducers((IEnumerable<Cidery>)o)));
          break;
        case "Mead":
          dashboardService.CallDashboardGetMethod("Meadery", typeof(IEnumerable<Meadery>)
            , (o => setBeverageProducers((IEnumerable<Meadery>)o)));
          break;
        case "Hard Seltzer":
          dashboardService.CallDashboardGetMethod("HardSeltzerMaker", typeof(IEnumerable<HardSeltzerMaker>)
            , (o => setBeverageProducers((IEnumerable<HardSeltzerMaker>)o)));
          break;
        case "Soft Drink":
          dashboardService.CallDashboardGetMethod("SoftDrinkMaker", typeof(IEnumerable<SoftDrinkMaker>)
            , (o => setBeverageProducers((IEnumerable<SoftDrinkMaker>)o)));
          break;
        case "CBD Beverage":
          dashboardService.CallDashboardGetMethod("CBDBeverageMaker", typeof(IEnumerable<CBDBeverageMaker>)
            , (o => setBeverageProducers((IEnumerable<CBDBeverageMaker>)o)));
          break;
        case "Wine":
          dashboardService.CallDashboardGetMethod("Winery", typeof(IEnumerable<Winery>)
            , (o => setBeverageProducers((IEnumerable<Winery>)o)));
          break;
        // These cases are in a different order from the switch above; order has no effect, since
        // each case is matched by its string alone.
        case "Kombucha":
          dashboardService.CallDashboardGetMethod("KombuchaMaker", typeof(IEnumerable<KombuchaMaker>)
            , (o => setBeverageProducers((IEnumerable<KombuchaMaker>)o)));
          break;
        case "Sake":
          dashboardService.CallDashboardGetMethod("Kura", typeof(IEnumerable<Kura>)
            , (o => setBeverageProducers((IEnumerable<Kura>)o)));
          break;
        case "Coffee":
          dashboardService.CallDashboardGetMethod("CoffeeProducer", typeof(IEnumerable<CoffeeProducer>)
            , (o => setBeverageProducers((IEnumerable<CoffeeProducer>)o)));
          break;
        case "Olive Oil":
          dashboardService.CallDashboardGetMethod("OliveOilMaker", typeof(IEnumerable<OliveOilMaker>)
            , (o => setBeverageProducers((IEnumerable<OliveOilMaker>)o)));
          break;
        // If a type is added above but not here, new producers of that type can be made, but their
        // list is never loaded and the callback never runs.
        case "Balsamic Vinegar":
          dashboardService.CallDashboardGetMethod("BalsamicVinegarMaker", typeof(IEnumerable<BalsamicVinegarMaker>)
            , (o => setBeverageProducers((IEnumerable<BalsamicVinegarMaker>)o)));
          break;
      }
    }
  }
}
