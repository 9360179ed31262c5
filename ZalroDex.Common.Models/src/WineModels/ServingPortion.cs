/*
 * Describes one serving: its name, an optional whole-number price and the servings per bottle.
 */
namespace ZalroDex.Common.Models.WineModels
{
    public class ServingPortion
    {
        public string Name { get; set; }
        public int? Price { get; set; }
        public double ServingsPerBottle { get; set; }
    }
}
