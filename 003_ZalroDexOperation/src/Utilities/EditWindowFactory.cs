using System.Windows;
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

        case "Custom":
          return new CustomBeverageWindow();

        default:
          return null;
      }
    }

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
  }
}
