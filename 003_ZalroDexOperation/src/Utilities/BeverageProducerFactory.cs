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

namespace ZalroDex.Operation.Utilities
{
  /// <summary>
  /// A new, empty producer of the kind that makes the given beverage type, under the same type
  /// names as <see cref="EditWindowFactory"/>; null for a type with no producer kind.
  /// </summary>
  public static class BeverageProducerFactory
  {
    public static BeverageProducer BeverageProducer(string beverageType)
    {
      switch (beverageType)
      {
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
  }
}
