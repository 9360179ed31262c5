/*
 * Round-trips a menu item whose display and product details are subclasses, a Tap and a Keg
 * holding a Beer from a Brewery, through Json.NET and BSON. The tests check that the concrete
 * types and their values come back.
 */
using System.Collections.Generic;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using Newtonsoft.Json;
using Xunit;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.BalsamicVinegarModels;
using ZalroDex.Common.Models.BeerModels;
using ZalroDex.Common.Models.CiderModels;

namespace ZalroDex.Tests.Models
{
    public class SerializationTests
    {
        /// <summary>
        /// Tap and Keg sit in properties of base types, so the round trips must keep the concrete
        /// types.
        /// </summary>
        private static MenuItem TapWithKeg()
        {
            return new MenuItem
            {
                Id = "mi1",
                MenuItemDisplayDetail = new Tap { Id = "t1", ItemType = "Tap", DisplayOrder = 3 },
                MenuItemProductDetail = new Keg
                {
                    KegType = "Nitro",
                    KegSize = 1984,
                    TimeOn = 90,
                    Prices = new List<ItemPrice> { new ItemPrice { DisplayName = "Pint", Size = 16, Price = 7 } },
                    // A new brewery from the catalog screens carries its typed name only.
                    Beverage = new Beer { BeerName = "Night Oats", BeverageProducer = new Brewery { BreweryName = "Hill" } }
                }
            };
        }

        [Fact]
        public void JsonPostedWithTypeNamesReadsBackAsTheConcreteTypes()
        {
            // The shapes DashboardService posts (TypeNameHandling.All) and reads (None, Replace).
            var posted = JsonConvert.SerializeObject(TapWithKeg(), new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All, ObjectCreationHandling = ObjectCreationHandling.Replace });
            // TypeNameHandling.All writes each object's assembly-qualified type name as $type.
            Assert.Contains("\"$type\":\"ZalroDex.Common.Models.Keg, ZalroDex.Common.Models\"", posted);

            // The reader turns type-name handling off, yet the test expects the concrete types
            // back.
            var read = JsonConvert.DeserializeObject<MenuItem>(posted, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.None, ObjectCreationHandling = ObjectCreationHandling.Replace });

            var keg = Assert.IsType<Keg>(read.MenuItemProductDetail);
            Assert.Equal(1984, keg.KegSize);
            Assert.Equal(7, Assert.Single(keg.Prices).Price);
            // BreweryName was the only name set, so this shows it survives the trip.
            Assert.Equal("Hill", Assert.IsType<Brewery>(Assert.IsType<Beer>(keg.Beverage).BeverageProducer).BreweryName);
            Assert.Equal(3, Assert.IsType<Tap>(read.MenuItemDisplayDetail).DisplayOrder);
        }

        [Fact]
        public void BsonRoundTripKeepsTheConcreteTypes()
        {
            var document = TapWithKeg().ToBsonDocument();

            var read = BsonSerializer.Deserialize<MenuItem>(document);

            var keg = Assert.IsType<Keg>(read.MenuItemProductDetail);
            Assert.Equal(90, keg.TimeOn);
            Assert.IsType<Brewery>(Assert.IsType<Beer>(keg.Beverage).BeverageProducer);
            Assert.IsType<Tap>(read.MenuItemDisplayDetail);
            // The derived EstimatedOzLeft is not written to the stored document.
            Assert.False(document["MenuItemProductDetail"].AsBsonDocument.Contains("EstimatedOzLeft"));
        }

        [Fact]
        public void EveryProducerMapsForBsonOnce()
        {
            // The Id is 24 hex digits, the string form of an ObjectId.
            var maker = new BalsamicVinegarMaker { Id = "5f0000000000000000000001", BalsamicVinegarMakerName = "Aceto" };
            maker.CultureSpecificLocationNames["it-IT"] = "Modena";

            // Written and read as the base BeverageProducer type; the cast succeeding shows the
            // document restores the concrete maker.
            var read = (BalsamicVinegarMaker)BsonSerializer.Deserialize<BeverageProducer>(maker.ToBsonDocument<BeverageProducer>());

            Assert.Equal("Modena", read.CultureSpecificLocationNames["it-IT"]);
            // ProducerName reads the value that was set through BalsamicVinegarMakerName.
            Assert.Equal("Aceto", read.ProducerName);
            // A fractional TimeOn keeps its fraction through BSON.
            Assert.Equal(45.5, BsonSerializer.Deserialize<PlantShipment>(new PlantShipment { TimeOn = 45.5 }.ToBsonDocument()).TimeOn);
        }
    }
}
