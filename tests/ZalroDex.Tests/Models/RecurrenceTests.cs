using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xunit;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.Reporting;
using ZalroDex.Common.Utilities;

namespace ZalroDex.Tests.Models
{
    public class RecurrenceTests
    {
        private static readonly List<StoreHours> NoStoreHours = new List<StoreHours>();

        /// <summary>
        /// Sets one recurrence on any of the four schedule kinds and returns its next-date call.
        /// </summary>
        private static Func<DateTime, DateTime> Next(string kind, Action<dynamic> set)
        {
            switch (kind)
            {
                case "Event": { var e = new Event { OnDays = new List<string>() }; set(e); return e.GetNextEventDate; }
                case "AdImage": { var a = new AdImage { OnDays = new List<string>() }; set(a); return a.GetNextAdImageDate; }
                case "ReportSchedule": { var r = new ReportSchedule(); set(r); return d => r.GetNextReportScheduleDate(d).ToLocalTime(); }
                default: { var m = new MenuDesignSchedule { OnDays = new List<string>() }; set(m); return m.GetNextMenuDesignDate; }
            }
        }

        private static DateTime SecondWeekday(int year, int month, DayOfWeek dayOfWeek)
        {
            var first = new DateTime(year, month, 1);
            return first.AddDays(((int)dayOfWeek - (int)first.DayOfWeek + 7) % 7 + 7);
        }

        [Theory]
        [InlineData("Event", "Monthly")]
        [InlineData("AdImage", "Monthly")]
        [InlineData("ReportSchedule", "Monthly")]
        [InlineData("MenuDesignSchedule", "Monthly")]
        [InlineData("Event", "Yearly")]
        [InlineData("AdImage", "Yearly")]
        [InlineData("ReportSchedule", "Yearly")]
        [InlineData("MenuDesignSchedule", "Yearly")]
        public void SecondWeekdayDoesNotDriftOnLaterPasses(string kind, string pattern)
        {
            var today = DateTime.Today;
            // Start where this period's second weekday is already past, so a second pass runs.
            var from = today.Day >= 8 ? today : today.StartOfMonth().AddDays(-1);
            var dow = today.DayOfWeek;
            var next = Next(kind, s =>
            {
                s.RecurrencePattern = pattern;
                s.WeekIndex = "second";
                s.MonthWeekDay = dow.ToString();
                s.YearMonth = CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(from.Month);
                if (!(s is MenuDesignSchedule)) { s.UseDayofMonth = false; s.UseDayofYear = false; }
            });

            var expected = Enumerable.Range(0, 24)
                .Select(i => pattern == "Monthly" ? from.StartOfMonth().AddMonths(i) : from.StartOfMonth().AddYears(i))
                .Select(d => SecondWeekday(d.Year, d.Month, dow))
                .First(d => d > from && d >= today);

            Assert.Equal(expected, next(from).Date);
        }

        [Theory]
        [InlineData("Event")]
        [InlineData("AdImage")]
        [InlineData("ReportSchedule")]
        [InlineData("MenuDesignSchedule")]
        public void MonthlyDayPastTheMonthsEndFallsOnItsLastDay(string kind)
        {
            var shortMonth = Enumerable.Range(1, 12).Select(i => DateTime.Today.StartOfMonth().AddMonths(i))
                .First(month => DateTime.DaysInMonth(month.Year, month.Month) < 31);
            var next = Next(kind, s =>
            {
                s.RecurrencePattern = "Monthly";
                s.MonthDay = 31;
                if (!(s is MenuDesignSchedule)) s.UseDayofMonth = true;
            });

            Assert.Equal(shortMonth.AddMonths(1).AddDays(-1), next(shortMonth.AddDays(-1)).Date);
        }

        [Theory]
        [InlineData("Event")]
        [InlineData("AdImage")]
        [InlineData("ReportSchedule")]
        [InlineData("MenuDesignSchedule")]
        public void LastWeekdayOfMonthWalksBackFromMonthEnd(string kind)
        {
            var today = DateTime.Today;
            var next = Next(kind, s =>
            {
                s.RecurrencePattern = "Monthly";
                s.WeekIndex = "last";
                s.MonthWeekDay = "Friday";
                if (!(s is MenuDesignSchedule)) s.UseDayofMonth = false;
            });

            var expected = Enumerable.Range(0, 3)
                .Select(i => today.StartOfMonth().AddMonths(i + 1).AddDays(-1))
                .Select(end => end.AddDays(-(((int)end.DayOfWeek - (int)DayOfWeek.Friday + 7) % 7)))
                .First(d => d > today);

            Assert.Equal(expected, next(today).Date);
        }

        [Theory]
        [InlineData("Event", 0, 8)]
        [InlineData("AdImage", 0, 8)]
        [InlineData("ReportSchedule", 0, 8)]
        [InlineData("MenuDesignSchedule", 0, 8)]
        [InlineData("Event", 10, 10)]
        [InlineData("MenuDesignSchedule", 10, 10)]
        public void WeeklyEveryTwoWeeksJumpsEightDaysThenWalksToAListedDay(string kind, int listedDayOffset, int expectedDays)
        {
            var today = DateTime.Today;
            var next = Next(kind, s =>
            {
                s.RecurrencePattern = "Weekly";
                s.WeeklyFrequency = 2;
                if (listedDayOffset > 0) s.OnDays.Add(today.AddDays(listedDayOffset).DayOfWeek.ToString());
            });

            Assert.Equal(today.AddDays(expectedDays), next(today).Date);
        }

        [Fact]
        public void LunarRecurrenceStepsOnePhasePerFrequency()
        {
            var today = DateTime.Today;
            var lunarEvent = new Event { RecurrencePattern = "Lunar", LunarPhase = "Full Moon", LunarFrequency = 2 };

            var next = lunarEvent.GetNextEventDate(today);

            var first = MoonPhaseCalculator.NextPhaseDate(today, "Full Moon");
            Assert.InRange((first - today).TotalDays, 1, 30);
            Assert.InRange((next - first).TotalDays, 29, 30);
        }

        [Fact]
        public void ReportScheduleReturnsUtc()
        {
            var schedule = new ReportSchedule { RecurrencePattern = "Daily" };

            var next = schedule.GetNextReportScheduleDate(DateTime.Today);

            Assert.Equal(DateTimeKind.Utc, next.Kind);
            Assert.Equal(DateTime.Today.AddDays(1), next.ToLocalTime());
        }

        [Theory]
        [InlineData("Event")]
        [InlineData("AdImage")]
        [InlineData("MenuDesignSchedule")]
        public void OpenEndedScheduleListsFourteenUpcomingDates(string kind)
        {
            var start = DateTime.Today.AddDays(-4);
            var startString = start.ToString("d", CultureInfo.CurrentCulture);
            List<DateTime> dates;
            switch (kind)
            {
                case "Event":
                    dates = new Event { EventStartDateString = startString, EventStartTimeString = "18:30", RecurrencePattern = "Daily", DailyFrequency = 2, NoEndDate = true }
                        .GetRecurringEventDates(NoStoreHours);
                    break;
                case "AdImage":
                    dates = new AdImage { AdImageStartDateString = startString, AdImageStartTimeString = "18:30", RecurrencePattern = "Daily", DailyFrequency = 2, NoEndDate = true }
                        .GetRecurringAdImageDates(NoStoreHours);
                    break;
                default:
                    dates = new MenuDesignSchedule { MenuDesignStartDateString = startString, MenuDesignStartTimeString = "18:30", RecurrencePattern = "Daily", DailyFrequency = 2, NoEndDate = true }
                        .GetRecurringMenuDesignDates(NoStoreHours);
                    break;
            }

            // Start - 4 and start - 2 are past and dropped; today is the first kept date.
            var expected = Enumerable.Range(0, 14).Select(i => DateTime.Today.AddDays(2 * i).AddHours(18.5).ToUniversalTime());
            Assert.Equal(expected, dates);
        }

        [Theory]
        [InlineData("Event")]
        [InlineData("AdImage")]
        [InlineData("MenuDesignSchedule")]
        public void ScheduleEndingAfterThreeOccurrencesListsThree(string kind)
        {
            var startString = DateTime.Today.AddDays(1).ToString("d", CultureInfo.CurrentCulture);
            dynamic schedule = kind == "Event" ? new Event { EventStartDateString = startString, EventStartTimeString = "18:30" }
                : kind == "AdImage" ? new AdImage { AdImageStartDateString = startString, AdImageStartTimeString = "18:30" }
                : (object)new MenuDesignSchedule { MenuDesignStartDateString = startString, MenuDesignStartTimeString = "18:30" };
            schedule.RecurrencePattern = "Daily";
            schedule.DailyFrequency = 1;
            schedule.RecurrenceRange = "EndAfterNumberOccurences";
            schedule.EndAfterOccurrences = 3;

            List<DateTime> dates = kind == "Event" ? schedule.GetRecurringEventDates(NoStoreHours)
                : kind == "AdImage" ? schedule.GetRecurringAdImageDates(NoStoreHours)
                : schedule.GetRecurringMenuDesignDates(NoStoreHours);

            Assert.Equal(Enumerable.Range(1, 3).Select(i => DateTime.Today.AddDays(i).AddHours(18.5).ToUniversalTime()), dates);
        }
    }
}
