/*
 * Supplies a fixed set of 28 attribute labels as a ready-filled list of strings.
 */
using System.Collections.Generic;

namespace ZalroDex.Common.Models.BeerModels
{
    public class BeerAttributes : List<string>
    {
        public BeerAttributes()
        {
            var attributes = new List<string>()
            {
                "Bottle"
                , "Caramel"
                , "Chocolate"
                , "Citrus"
                , "Creamy"
                , "Fruity"
                , "Hops"
                , "Light"
                , "Malt"
                , "Nutty"
                , "Pumpkin"
                , "Sour"
                , "Spicy"
                , "Strong"
                , "Wheat"
                , "No Free"
                , "Bogo"
                , "Club"
                , "Featured"
                , "Kill the Keg"
                , "Limited Release"
                , "Local"
                , "Staff Pick"
                , "Special"
                , "Special (Gift)"
                , "Special (Star)"
                , "Special (Crown)"
                , "Gone"
            };

            // AddRange keeps the listed order, and each new instance gets its own copy, so editing
            // one list leaves the others untouched.
            AddRange(attributes);
        }
    }
}
