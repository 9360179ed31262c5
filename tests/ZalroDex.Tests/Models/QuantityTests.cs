/*
 * Checks the quantities that Keg, PlantShipment and BottleSupply derive from their stored values,
 * with both keg-like classes giving the same time estimates.
 */
using Xunit;
using ZalroDex.Common.Models;

namespace ZalroDex.Tests.Models
{
    public class QuantityTests
    {
        /// <summary>
        /// Time left extrapolates the rate so far. At 60 minutes on and 25 percent full, 75 percent
        /// went in 60 minutes, which leaves 20. At 50 percent after 90 minutes, 90 remain. Full or
        /// over-full gives zero.
        /// </summary>
        [Theory]
        [InlineData(60, 0.25, 20)]
        [InlineData(90, 0.5, 90)]
        [InlineData(60, 1.0, 0)]
        [InlineData(60, 1.5, 0)]
        public void KegAndPlantShipmentEstimateTheTimeLeftFromTheRateSoFar(double timeOn, double percentFull, int expectedMinutes)
        {
            // The int cast truncates the minutes.
            Assert.Equal(expectedMinutes, (int)new Keg { TimeOn = timeOn, PercentFull = percentFull }.EstimatedKegLeftDuration.TotalMinutes);
            Assert.Equal(expectedMinutes, (int)new PlantShipment { TimeOn = timeOn, PercentFull = percentFull }.EstimatedKegLeftDuration.TotalMinutes);
        }

        [Fact]
        public void OuncesLeftAndIncomePerMinute()
        {
            // 1984 − 500 = 1484 and 1000 − 300 = 700 ounces left; income per minute is 100 / 40 =
            // 2.5, and null with no time on.
            Assert.Equal(1484, new Keg { KegSize = 1984, OuncesConsumed = 500 }.EstimatedOzLeft);
            Assert.Equal(700, new PlantShipment { BatchSize = 1000, OuncesConsumed = 300 }.EstimatedOzLeft);
            Assert.Equal(2.5, new PlantShipment { TimeOn = 40, GeneratedIncome = 100 }.IncomePerMinuteOn);
            Assert.Null(new PlantShipment { TimeOn = 0, GeneratedIncome = 100 }.IncomePerMinuteOn);
        }

        /// <summary>
        /// 6 of 24 left is 0.25; a zero or negative start gives 0 rather than dividing by it.
        /// </summary>
        [Theory]
        [InlineData(24, 6, 0.25)]
        [InlineData(0, 6, 0)]
        [InlineData(-1, 6, 0)]
        public void BottleSupplyPercentLeftGuardsAnEmptyStart(double starting, double inventory, double expected)
        {
            var supply = new BottleSupply { StartingInventory = starting, Inventory = inventory };

            Assert.Equal(expected, supply.PercentLeft);
        }
    }
}
