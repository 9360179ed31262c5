/*
 * Tests the date helpers, Simplify, the moon-phase calculator, the epoch conversions and the
 * process-wide ByteTransferTotal counter. The counter test runs in its own collection with
 * parallel runs turned off, because its totals are static and any other counting at the same time
 * would skew them.
 */
using System;
using System.Threading.Tasks;
using Xunit;
using ZalroDex.Common.netfx.System;
using ZalroDex.Common.Utilities;

namespace ZalroDex.Tests.Models
{
    public class UtilityTests
    {
        /// <summary>
        /// EndOfMonth drops the time and lands on the last day, which is the 29th in a leap-year
        /// February. StartOfMonth steps back Day − 1 days from that day's midnight.
        /// </summary>
        [Theory]
        [InlineData("2024-02-10 15:30", "2024-02-29")]
        [InlineData("2023-02-28 23:59", "2023-02-28")]
        [InlineData("2024-12-01", "2024-12-31")]
        public void EndOfMonthIsTheLastDayAtMidnight(string date, string expected)
        {
            Assert.Equal(DateTime.Parse(expected), DateTime.Parse(date).EndOfMonth());
            Assert.Equal(DateTime.Parse(date).Date.AddDays(1 - DateTime.Parse(date).Day), DateTime.Parse(date).StartOfMonth());
        }

        /// <summary>
        /// With includeStart, a matching weekday returns the day itself; without it, the answer is
        /// a week later or earlier. From a Tuesday, the following Friday is 3 days on and the
        /// previous one 4 days back.
        /// </summary>
        [Theory]
        [InlineData("2024-01-09", DayOfWeek.Tuesday, true, "2024-01-09", "2024-01-09")]
        [InlineData("2024-01-09", DayOfWeek.Tuesday, false, "2024-01-16", "2024-01-02")]
        [InlineData("2024-01-09", DayOfWeek.Friday, true, "2024-01-12", "2024-01-05")]
        public void FollowingAndPreviousIncludeTheStartDayOnlyWhenAsked(string date, DayOfWeek dayOfWeek, bool includeStart, string following, string previous)
        {
            Assert.Equal(DateTime.Parse(following), DateTime.Parse(date).Following(dayOfWeek, includeStart));
            Assert.Equal(DateTime.Parse(previous), DateTime.Parse(date).Previous(dayOfWeek, includeStart));
        }

        [Fact]
        public void SimplifyKeepsLowerCaseLettersAndDigits()
        {
            // Spaces, punctuation and the apostrophe are dropped, and letters are lower-cased.
            Assert.Equal("stannsbrewingco2", "St. Ann's Brewing Co. #2".Simplify());
        }

        /// <summary>
        /// Starting on a new-moon day returns the next new moon about 29 days later, because the
        /// result must be strictly after the day. A one-day tolerance allows for rounding against
        /// the published dates.
        /// </summary>
        [Theory]
        [InlineData("2024-01-10", "New Moon", "2024-01-11")]
        [InlineData("2024-01-11", "New Moon", "2024-02-09")]
        [InlineData("2024-01-10", "First Quarter", "2024-01-18")]
        [InlineData("2024-01-10", "Full Moon", "2024-01-25")]
        [InlineData("2024-01-10", "Last Quarter", "2024-02-02")]
        public void NextPhaseDateIsTheNextPhaseStrictlyAfterTheDay(string from, string phase, string published)
        {
            var next = MoonPhaseCalculator.NextPhaseDate(DateTime.Parse(from), phase);

            Assert.True(next > DateTime.Parse(from));
            Assert.InRange((next - DateTime.Parse(published)).TotalDays, -1, 1);
        }

        [Fact]
        public void EpochSecondsAreUtc()
        {
            // One billion seconds after the epoch, given as UTC.
            var utc = new DateTime(2001, 9, 9, 1, 46, 40, DateTimeKind.Utc);

            Assert.Equal(1000000000L, utc.ToEpochTime());
            Assert.Equal(utc, 1000000000L.ToDateTimeFromEpoch());
            // Results from ToDateTimeFromEpoch are marked as UTC.
            Assert.Equal(DateTimeKind.Utc, 0L.ToDateTimeFromEpoch().Kind);
        }
    }

    [CollectionDefinition("ByteTransferTotal", DisableParallelization = true)]
    public class ByteTransferTotalCollection
    {
    }

    [Collection("ByteTransferTotal")]
    public class ByteTransferTotalTests
    {
        [Fact]
        public void CountsFromManyThreadsAndResets()
        {
            // Reset first, since the static totals may hold counts from earlier calls in the
            // process.
            ByteTransferTotal.Reset();

            // 1000 calls of 10 bytes each must total 10000 bytes and 1000 accesses, with no update
            // lost between threads.
            Parallel.For(0, 1000, i => ByteTransferTotal.AddBytes(10, 1));

            Assert.Equal(10000L, ByteTransferTotal.TotalBytesTransferred);
            Assert.Equal(1000, ByteTransferTotal.TotalApiAccessCount);
            // Reset sets both totals back to zero.
            ByteTransferTotal.Reset();
            Assert.Equal(0L, ByteTransferTotal.TotalBytesTransferred);
            Assert.Equal(0, ByteTransferTotal.TotalApiAccessCount);
        }
    }
}
