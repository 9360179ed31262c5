/*
 * Checks that the next-date and date-list methods of four schedule kinds (Event, AdImage,
 * ReportSchedule, MenuDesignSchedule) follow the same recurrence rules. Next builds a schedule of
 * the named kind, lets the test set its fields through dynamic, and returns its next-date method
 * as a function. DailyDates does the same for the three listing kinds and returns their date
 * lists. Expectations are mostly computed from DateTime.Today, so the tests hold on whatever day
 * they run; the weekly test uses a fixed Monday instead. The setters skip UseDayofMonth and
 * UseDayofYear for MenuDesignSchedule.
 */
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
            // Any kind other than the first three names falls to the default branch, so
            // "MenuDesignSchedule" lands there.
            switch (kind)
            {
                // OnDays starts as an empty list here, so a setter can add listed days to it, as
                // the weekly test does.
                case "Event": { var e = new Event { OnDays = new List<string>() }; set(e); return e.GetNextEventDate; }
                case "AdImage": { var a = new AdImage { OnDays = new List<string>() }; set(a); return a.GetNextAdImageDate; }
                // The report schedule's date comes back in UTC (see ReportScheduleReturnsUtc), so
                // it is turned to local time to compare with the local dates the tests build.
                case "ReportSchedule": { var r = new ReportSchedule(); set(r); return d => r.GetNextReportScheduleDate(d).ToLocalTime(); }
                default: { var m = new MenuDesignSchedule { OnDays = new List<string>() }; set(m); return m.GetNextMenuDesignDate; }
            }
        }

        /// <summary>
        /// The dates of a daily schedule of one of the three listing kinds, starting at 18:30 on
        /// start, with the rest set by the caller.
        /// </summary>
        private static List<DateTime> DailyDates(string kind, DateTime start, Action<dynamic> set)
        {
            // The start date reaches the schedule as text in the current culture's short date
            // format, with the start time also as text.
            var startString = start.ToString("d", CultureInfo.CurrentCulture);
            switch (kind)
            {
                case "Event": { var e = new Event { EventStartDateString = startString, EventStartTimeString = "18:30", RecurrencePattern = "Daily" }; set(e); return e.GetRecurringEventDates(NoStoreHours); }
                case "AdImage": { var a = new AdImage { AdImageStartDateString = startString, AdImageStartTimeString = "18:30", RecurrencePattern = "Daily" }; set(a); return a.GetRecurringAdImageDates(NoStoreHours); }
                default: { var m = new MenuDesignSchedule { MenuDesignStartDateString = startString, MenuDesignStartTimeString = "18:30", RecurrencePattern = "Daily" }; set(m); return m.GetRecurringMenuDesignDates(NoStoreHours); }
            }
        }

        /// <summary>
        /// The term before + 7 is the number of days from the 1st to the first such weekday, and +
        /// 7 gives the second. Example: the 1st is a Thursday (4) and Monday (1) is wanted: (1 - 4
        /// + 7) % 7 = 4, + 7 = 11, so the 12th.
        /// </summary>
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
            // The weekday is today's, so the second such weekday falls on day 8 to 14; from day 8
            // onward it is today or earlier. Example: today is the 20th, a Wednesday, so this
            // month's second Wednesday is the 13th.
            var today = DateTime.Today;
            // Start where this period's second weekday is already past, so a second pass runs.
            var from = today.Day >= 8 ? today : today.StartOfMonth().AddDays(-1);
            var dow = today.DayOfWeek;
            var next = Next(kind, s =>
            {
                s.RecurrencePattern = pattern;
                s.WeekIndex = "second";
                s.MonthWeekDay = dow.ToString();
                // The yearly month is from's month, named in invariant culture, so the first
                // candidate period is from's own month.
                s.YearMonth = CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(from.Month);
                if (!(s is MenuDesignSchedule)) { s.UseDayofMonth = false; s.UseDayofYear = false; }
            });

            // Second weekdays of 24 consecutive months (or years) starting at from's month; the
            // expected date is the first one after from that is not before today.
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
            // The 1st of the first month within the next twelve that has fewer than 31 days. The
            // call starts the day before it, and day 31 must be clamped to that month's last day,
            // e.g. 28 for a 28-day month.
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

            // Each month end steps back to its Friday: an end on Sunday (0) gives (0 - 5 + 7) % 7
            // = 2, so two days back. Three months are tried because this month's last Friday may
            // be today or already past.
            var expected = Enumerable.Range(0, 3)
                .Select(i => today.StartOfMonth().AddMonths(i + 1).AddDays(-1))
                .Select(end => end.AddDays(-(((int)end.DayOfWeek - (int)DayOfWeek.Friday + 7) % 7)))
                .First(d => d > today);

            Assert.Equal(expected, next(today).Date);
        }

        [Theory]
        [InlineData("Event")]
        [InlineData("AdImage")]
        [InlineData("ReportSchedule")]
        [InlineData("MenuDesignSchedule")]
        public void WeeklyEveryTwoWeeksTakesTheListedDaysOfEveryOtherWeek(string kind)
        {
            var monday = new DateTime(2026, 12, 7);
            // A schedule with no listed day, to compare against the one that lists Monday and
            // Wednesday.
            var unlisted = Next(kind, s => { s.RecurrencePattern = "Weekly"; s.WeeklyFrequency = 2; });
            var next = Next(kind, s =>
            {
                s.RecurrencePattern = "Weekly";
                s.WeeklyFrequency = 2;
                s.OnDays.Add("Monday");
                s.OnDays.Add("Wednesday");
            });

            // With no day listed the date jumps 8 days. Monday and Wednesday give the Wednesday of
            // the same week, then the Monday two weeks on.
            Assert.Equal(monday.AddDays(8), unlisted(monday).Date);
            Assert.Equal(monday.AddDays(2), next(monday).Date);
            // From that Wednesday the next listed day is the Monday after the skipped week, 14
            // days after the start Monday.
            Assert.Equal(monday.AddDays(14), next(monday.AddDays(2)).Date);
        }

        [Fact]
        public void LunarRecurrenceStepsOnePhasePerFrequency()
        {
            var today = DateTime.Today;
            // LunarFrequency 2 should skip one full moon after the first one.
            var lunarEvent = new Event { RecurrencePattern = "Lunar", LunarPhase = "Full Moon", LunarFrequency = 2 };

            var next = lunarEvent.GetNextEventDate(today);

            var first = MoonPhaseCalculator.NextPhaseDate(today, "Full Moon");
            Assert.InRange((first - today).TotalDays, 1, 30);
            // The first full moon is 1 to 30 days off; the returned date is one lunar cycle, 29 to
            // 30 days, after it.
            Assert.InRange((next - first).TotalDays, 29, 30);
        }

        [Fact]
        public void ReportScheduleReturnsUtc()
        {
            var schedule = new ReportSchedule { RecurrencePattern = "Daily" };

            var next = schedule.GetNextReportScheduleDate(DateTime.Today);

            Assert.Equal(DateTimeKind.Utc, next.Kind);
            // A daily schedule asked from today's midnight gives tomorrow's midnight once turned
            // back to local time.
            Assert.Equal(DateTime.Today.AddDays(1), next.ToLocalTime());
        }

        [Theory]
        [InlineData("Event")]
        [InlineData("AdImage")]
        [InlineData("MenuDesignSchedule")]
        public void OpenEndedScheduleListsFourteenUpcomingDates(string kind)
        {
            var dates = DailyDates(kind, DateTime.Today.AddDays(-4), s =>
            {
                s.DailyFrequency = 2;
                s.NoEndDate = true;
            });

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
            var dates = DailyDates(kind, DateTime.Today.AddDays(1), s =>
            {
                s.DailyFrequency = 1;
                s.RecurrenceRange = "EndAfterNumberOccurences";
                s.EndAfterOccurrences = 3;
            });

            // Starting tomorrow, one per day, the list stops after three dates.
            Assert.Equal(Enumerable.Range(1, 3).Select(i => DateTime.Today.AddDays(i).AddHours(18.5).ToUniversalTime()), dates);
        }

        [Fact]
        public void SeveralTimesADayListTheFirstDaysTimesAsEachLaterDays()
        {
            var start = DateTime.Today.AddDays(1);
            var dates = DailyDates("MenuDesignSchedule", start, s =>
            {
                s.DailyFrequency = 1;
                s.RecurrenceRange = "EndAfterNumberOccurences";
                s.EndAfterOccurrences = 6;
                s.MultipleDailyOccurrences = true;
                s.MinuteFrequency = 30;
                s.MenuDesignStopTimeString = "19:30";
            });

            // Every 30 minutes from 18:30 up to the 19:30 stop time gives three times, stop time
            // included; six occurrences fill exactly two days of three times each.
            var times = new[] { 18.5, 19, 19.5 };
            Assert.Equal(new[] { 0, 1 }.SelectMany(day => times.Select(hours => start.AddDays(day).AddHours(hours).ToUniversalTime())), dates);
        }
    }
}
