/*
 * Maps a beverage type name to its editor window and opens existing or new beverages through it.
 * The two Edit/New helpers first build the producer's beverage list from the current local state.
 * They then publish that list and the selected beverage or producer over the mediator, show the
 * window modally and return its dialog result. An unknown type, or a null producer for a new
 * beverage, returns null without sending anything.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using WPF.MVVMFramework.Services.Contracts;
using ZalroDex.Common.Models;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Views.BeerViews;
using ZalroDex.Operation.Views.CiderViews;
using ZalroDex.Operation.Views.KombuchaViews;
using ZalroDex.Operation.Views.HardSeltzerViews;
using ZalroDex.Operation.Views.MeadViews;
using ZalroDex.Operation.Views.SoftDrinkViews;
using ZalroDex.Operation.Views.CBDBeverageViews;
using ZalroDex.Operation.Views.WineViews;
using ZalroDex.Operation.Views.SakeViews;
using ZalroDex.Operation.Views.CoffeeViews;
using ZalroDex.Operation.Views.CustomBeverageViews;

namespace ZalroDex.Operation.Utilities
{
  public static class EditWindowFactory
  {
    /// <summary>
    /// Returns the producer editor for each type. Matching is exact and case-sensitive, and there
    /// is no "Custom" producer window, so that type returns null here.
    /// </summary>
    public static Window BeverageProducerEditWindow(string beverageType)
    {
      switch (beverageType)
      {
        case "Beer":
          return new BreweryWindow();

        case "Cider":
          return new CideryWindow();

        case "Kombucha":
          return new KombuchaMakerWindow();

        case "Hard Seltzer":
          return new HardSeltzerMakerWindow();

        case "Mead":
          return new MeaderyWindow();

        case "Soft Drink":
          return new SoftDrinkMakerWindow();

        case "CBD Beverage":
          return new CBDBeverageMakerWindow();

        case "Wine":
          return new WineryWindow();

        case "Sake":
          return new KuraWindow();

        case "Coffee":
          return new CoffeeProducerWindow();

        default:
          return null;
      }
    }

    /// <summary>
    /// Returns the beverage editor for each type, with the same exact matching as the producer
    /// windows plus "Custom"; unknown types give null.
    /// </summary>
    public static Window BeverageEditWindow(string beverageType)
    {
      switch (beverageType)
      {
        case "Beer":
          return new BeerWindow();

        case "Cider":
          return new CiderWindow();

        case "Kombucha":
          return new KombuchaWindow();

        case "Hard Seltzer":
          return new HardSeltzerWindow();

        case "Mead":
          return new MeadWindow();

        case "Soft Drink":
          return new SoftDrinkWindow();

        case "CBD Beverage":
          return new CBDBeverageWindow();

        case "Wine":
          return new WineWindow();

        case "Sake":
          return new SakeWindow();

        case "Coffee":
          return new CoffeeWindow();

        case "Custom":
          return new CustomBeverageWindow();

        default:
          return null;
      }
    }

    /// <summary>
    /// Opens the editor of an existing beverage: "selectbeveragelist" with the producer's other
    /// beverages, then "selectbeverage" + its type. True when the beverage was saved.
    /// </summary>
    public static bool? EditBeverage(IMediator mediator, Beverage beverage)
    {
      var window = BeverageEditWindow(beverage.BeverageType);
      // Null means the type has no editor, and no message is sent in that case.
      if (window == null) return null;
      // The window is created before the messages go out. ShowDialog blocks until the window
      // closes, so both messages must be sent before it is called.
      mediator.NotifyColleagues("selectbeveragelist", ProducerBeverages(beverage.BeverageProducerId));
      mediator.NotifyColleagues("selectbeverage" + beverage.BeverageType, beverage);
      return window.ShowDialog();
    }

    /// <summary>
    /// Opens the editor of a new beverage of the given type from the given producer. True when
    /// the beverage was saved.
    /// </summary>
    public static bool? NewBeverage(IMediator mediator, string beverageType, BeverageProducer producer)
    {
      var window = BeverageEditWindow(beverageType);
      // Both checks come before any notification, so a rejected call leaves the mediator
      // untouched.
      if (window == null || producer == null) return null;
      mediator.NotifyColleagues("selectbeveragelist", ProducerBeverages(producer.Id));
      // The key joins "selectbeverageproducer" with the type, for example
      // "selectbeverageproducerCider" for type Cider.
      mediator.NotifyColleagues("selectbeverageproducer" + beverageType, producer);
      return window.ShowDialog();
    }

    /// <summary>
    /// The beverages of one producer that this venue has on tap, on deck or in bottles.
    /// </summary>
    public static List<Beverage> ProducerBeverages(string producerId)
    {
      var state = CurrentLocalState.GetCurrentLocalState();
      // Null lists are skipped and every item must have a non-null product detail. Items without a
      // beverage are dropped, and Distinct removes a beverage listed in more than one of the four
      // lists.
      return new[] { state.CurrentKegs, state.BeveragesInKegQueue, state.CurrentBottles, state.BeveragesInBottleQueue }
        .Where(items => items != null)
        .SelectMany(items => items)
        .Select(item => item.MenuItemProductDetail.Beverage)
        .Where(b => b != null && b.BeverageProducerId == producerId)
        .Distinct()
        .ToList();
    }
  }
}
