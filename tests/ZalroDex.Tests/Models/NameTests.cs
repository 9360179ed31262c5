/*
 * Tests how producer and style names follow a culture. InUiCulture sets CurrentUICulture for one
 * read, because the name properties without a culture argument are expected to follow it, while
 * the Specified... methods take the culture as an argument; several tests check that both give the
 * same answer. The rule asserted: a culture found exactly in the type's own name map wins,
 * otherwise the plain name is used. A language-only culture such as fr does not match fr-CA, and
 * en-US returns the plain name even when the map has an en-US entry.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Xunit;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.BalsamicVinegarModels;
using ZalroDex.Common.Models.BeerModels;
using ZalroDex.Common.Models.CBDBeverageModels;
using ZalroDex.Common.Models.CiderModels;
using ZalroDex.Common.Models.CoffeeModels;
using ZalroDex.Common.Models.CustomBeverageModels;
using ZalroDex.Common.Models.HardSeltzerModels;
using ZalroDex.Common.Models.KombuchaModels;
using ZalroDex.Common.Models.MeadModels;
using ZalroDex.Common.Models.OliveOilModels;
using ZalroDex.Common.Models.SakeModels;
using ZalroDex.Common.Models.SoftDrinkModels;
using ZalroDex.Common.Models.WineModels;

namespace ZalroDex.Tests.Models
{
    public class NameTests
    {
        /// <summary>
        /// The saved culture is restored in finally, so a failing read does not leave the thread in
        /// the test's culture.
        /// </summary>
        private static T InUiCulture<T>(string culture, Func<T> read)
        {
            var saved = CultureInfo.CurrentUICulture;
            CultureInfo.CurrentUICulture = new CultureInfo(culture);
            try
            {
                return read();
            }
            finally
            {
                CultureInfo.CurrentUICulture = saved;
            }
        }

        [Fact]
        public void BeverageListsItsProducersInTheMenuCulture()
        {
            // A brewery with a fr-CA name and one cidery collaborator.
            var beer = new Beer
            {
                BeverageProducer = new Brewery { ProducerName = "Hill Brewing", CultureSpecificBreweryNames = { ["fr-CA"] = "Brasserie Colline" } },
                Collaborators = new List<BeverageProducer> { new Cidery { ProducerName = "Orchard", CideryName = "Orchard" } }
            };

            // The list joins the producer and collaborators with a slash. fr-CA uses the mapped
            // brewery name and en-US the plain one, while a beverage with no producer reads
            // "missing".
            Assert.Equal("Brasserie Colline/Orchard", InUiCulture("fr-CA", () => beer.FullProducerList));
            Assert.Equal("Hill Brewing/Orchard", InUiCulture("en-US", () => beer.FullProducerList));
            Assert.Equal("missing", new Beer().FullProducerList);
        }

        [Theory]
        [InlineData(typeof(CBDBeverage), typeof(CBDBeverageMaker))]
        [InlineData(typeof(HardSeltzer), typeof(HardSeltzerMaker))]
        [InlineData(typeof(Kombucha), typeof(KombuchaMaker))]
        [InlineData(typeof(Mead), typeof(Meadery))]
        [InlineData(typeof(OliveOil), typeof(OliveOilMaker))]
        [InlineData(typeof(Sake), typeof(Kura))]
        [InlineData(typeof(SoftDrink), typeof(SoftDrinkMaker))]
        public void ProducerListNamesTheBeverageProducer(Type beverageType, Type producerType)
        {
            // Each beverage family is built by reflection from the row's types.
            var beverage = (Beverage)Activator.CreateInstance(beverageType);
            beverage.BeverageProducer = (BeverageProducer)Activator.CreateInstance(producerType);
            beverage.BeverageProducer.ProducerName = "Hill";
            // Some producers name themselves by their own property, e.g. Kura.KuraName.
            producerType.GetProperty(producerType.Name + "Name")?.SetValue(beverage.BeverageProducer, "Hill");

            // With one producer and no collaborators, the list is that producer's name alone, the
            // same from the current culture and from an explicit one.
            Assert.Equal("Hill", InUiCulture("en-US", () => beverage.FullProducerList));
            Assert.Equal("Hill", beverage.SpecifiedCultureFullProducerList("en-US"));
        }

        [Theory]
        [InlineData("en-US", "Hill Brewing")]
        [InlineData("fr-CA", "Brasserie Colline")]
        [InlineData("fr", "Hill Brewing")]
        [InlineData(null, "Hill Brewing")]
        public void ProducerNameFallsBackToThePlainName(string mappedCulture, string expected)
        {
            // The null-map row checks that a missing map falls back to the plain name.
            var brewery = new Brewery { ProducerName = "Hill Brewing", CultureSpecificBreweryNames = null };
            if (mappedCulture != null)
            {
                brewery.CultureSpecificBreweryNames = new Dictionary<string, string> { ["en-US"] = "Hill (US)", ["fr-CA"] = "Brasserie Colline" };
            }

            // The null row asks for fr-CA against the null map and still expects the plain name.
            var asked = mappedCulture ?? "fr-CA";
            Assert.Equal(expected, brewery.SpecifiedCultureAwareBeverageProducerName(asked));
            Assert.Equal(expected, InUiCulture(asked, () => brewery.CultureAwareBeverageProducerName));
        }

        /// <summary>
        /// Each producer type keeps its names in a map named after it; the custom producer's map is
        /// CultureSpecificProducerNames.
        /// </summary>
        [Theory]
        [InlineData(typeof(Brewery), "CultureSpecificBreweryNames")]
        [InlineData(typeof(Cidery), "CultureSpecificCideryNames")]
        [InlineData(typeof(Meadery), "CultureSpecificMeaderyNames")]
        [InlineData(typeof(HardSeltzerMaker), "CultureSpecificHardSeltzerMakerNames")]
        [InlineData(typeof(CBDBeverageMaker), "CultureSpecificCBDBeverageMakerNames")]
        [InlineData(typeof(SoftDrinkMaker), "CultureSpecificSoftDrinkMakerNames")]
        [InlineData(typeof(Winery), "CultureSpecificWineryNames")]
        [InlineData(typeof(KombuchaMaker), "CultureSpecificKombuchaMakerNames")]
        [InlineData(typeof(Kura), "CultureSpecificKuraNames")]
        [InlineData(typeof(CoffeeProducer), "CultureSpecificCoffeeProducerNames")]
        [InlineData(typeof(OliveOilMaker), "CultureSpecificOliveOilMakerNames")]
        [InlineData(typeof(BalsamicVinegarMaker), "CultureSpecificBalsamicVinegarMakerNames")]
        [InlineData(typeof(CustomBeverageProducer), "CultureSpecificProducerNames")]
        public void EveryProducerAnswersFromItsOwnNameMap(Type producerType, string mapName)
        {
            var producer = (BeverageProducer)Activator.CreateInstance(producerType);
            // The test writes into the map at once, so a new producer is expected to hold a map
            // already.
            var map = (Dictionary<string, string>)producerType.GetProperty(mapName).GetValue(producer);
            map["de-DE"] = "Lokaler Name";

            Assert.Equal("Lokaler Name", producer.SpecifiedCultureAwareBeverageProducerName("de-DE"));
            // A culture that is not in the map gives ProducerName.
            Assert.Equal(producer.ProducerName, producer.SpecifiedCultureAwareBeverageProducerName("it-IT"));
        }

        [Theory]
        [InlineData("en-US", "Stout")]
        [InlineData("de-DE", "Starkbier")]
        [InlineData("de", "Stout")]
        public void StyleNameFollowsTheSameRule(string culture, string expected)
        {
            // de has no exact key, and en-US gives the plain name even though it is mapped.
            var style = new BeerStyle { StyleName = "Stout", CultureSpecificStyleNames = { ["de-DE"] = "Starkbier", ["en-US"] = "Stout (US)" } };

            Assert.Equal(expected, InUiCulture(culture, () => style.CultureAwareStyleName));
            // A null style map falls back to the plain name.
            Assert.Equal("Stout", InUiCulture("de-DE", () => new BeerStyle { StyleName = "Stout", CultureSpecificStyleNames = null }.CultureAwareStyleName));
        }
    }
}
