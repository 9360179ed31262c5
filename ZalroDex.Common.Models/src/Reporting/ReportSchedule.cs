/*
 * Defines the stored shapes for scheduled reports and for report result rows. ReportSchedule holds
 * a schedule's owner, recipients, report list and recurrence settings, and
 * GetNextReportScheduleDate turns those settings and a reference date into the next run time in
 * UTC. ReportScheduleLog records one run of a schedule. The other classes are flat row shapes for
 * individual reports, with no logic beyond constructors and MonthlyOrderReportItem's derived date.
 * Most of the classes skip unknown stored elements when read from MongoDB, and the next-run
 * calculation also reads the clock, so the same inputs can give different dates on different days.
 */
using System;
using System.Collections.Generic;
using MongoDB.Bson.Serialization.Attributes;
using ZalroDex.Common.Utilities;
using MongoDB.Bson.Serialization.IdGenerators;
using ZalroDex.Common.Serialization;

namespace ZalroDex.Common.Models.Reporting
{
    /// <summary>
    /// One entry per schedule run, with the schedule itself held as a property alongside when it
    /// ran, how long it took and whether it succeeded.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class ReportScheduleLog
    {
        /// <summary>
        /// With the MongoDB string ObjectId generator, an insert with a null or empty Id gets a new
        /// ObjectId written as a string.
        /// </summary>
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public ReportSchedule ReportSchedule { get; set; }
        public DateTime? RunTime { get; set; }
        public double ProcessingTime { get; set; }
        public bool SuccessfulRun { get; set; }
    }

    /// <summary>
    /// Both the stored schedule definition and the place its next run date is computed; the
    /// recurrence fields below only matter for the pattern named in RecurrencePattern.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class ReportSchedule
    {
        /// <summary>
        /// Day-of-month and day-of-year modes are on by default, so new monthly or yearly schedules
        /// use MonthDay until switched to a week index.
        /// </summary>
        public ReportSchedule()
        {
            OnDays = new List<string>();
            ReportDetails = new List<ReportScheduleDetail>();
            UseDayofMonth = true;
            UseDayofYear = true;
        }

        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public string ScheduleName { get; set; }
        public string CompanyId { get; set; }
        public string CompanyName { get; set; }
        public string LocationId { get; set; }
        public string LocationName { get; set; }
        public bool Active { get; set; }
        public DateTime? LastRan { get; set; }
        public bool RunImmediately { get; set; }
        public string EmailBody { get; set; }
        public string CoverPageNotes { get; set; }
        public List<ReportScheduleDetail> ReportDetails { get; set; }
        public string RecipientEmails { get; set; } 
        public string ReportScheduleTimeZone { get; set; }
        [BsonIgnore]
        public int ReportDetailCount => ReportDetails.Count;
        [BsonIgnore]
        public int RecipientCount => !string.IsNullOrEmpty(RecipientEmails) ? RecipientEmails.Split(';').Length : 0;

        //recurring dates
        public bool Recurring { get; set; }
        /// <summary>
        /// Matched case-sensitively against "Daily", "Weekly", "Monthly", "Yearly" and "Lunar" in
        /// GetNextReportScheduleDate; any other text gives the current time.
        /// </summary>
        public string RecurrencePattern { get; set; }

        //daily reccurence
        public int? DailyFrequency { get; set; }

        //weekly recurrence
        public int? WeeklyFrequency { get; set; }
        public List<string> OnDays { get; set; }

        //monthly recurrence        
        public bool UseDayofMonth { get; set; }
        /// <summary>
        /// Months to advance per step in the monthly search; null counts as 1.
        /// </summary>
        public int? MonthlyFrequency { get; set; }
        /// <summary>
        /// Shared by the monthly and yearly day-number modes, and clamped to the month's length, so
        /// 31 becomes 30 in April.
        /// </summary>
        public int? MonthDay { get; set; }
        public string WeekIndex { get; set; } // Day of Week Index for monthly and yearly
        public string MonthWeekDay { get; set; } //DayOfWeek (sunday-saturday) for monthly & yearly

        //yearly recurrence
        public bool UseDayofYear { get; set; }
        public int? YearlyFrequency { get; set; }
        public string YearMonth { get; set; }

        //lunar recurrence
        public int? LunarFrequency { get; set; }
        /// <summary>
        /// Passed unchanged to MoonPhaseCalculator.NextPhaseDate, which decides which texts it
        /// accepts.
        /// </summary>
        public string LunarPhase { get; set; }

        //end range
        public string RecurrenceRange { get; set; }
        public DateTime? EndByDate { get; set; }
        public int? EndAfterOccurrences { get; set; }
        public bool NoEndDate { get; set; }

        [PrivateApiData]
        public DateTime DateAdded { get; set; }
        [PrivateApiData]
        public string AddedById { get; set; }
        [PrivateApiData]
        public string AddedBy { get; set; }
        [PrivateApiData]
        public DateTime DateUpdated { get; set; }
        [PrivateApiData]
        public string UpdatedById { get; set; }
        [PrivateApiData]
        public string UpdatedBy { get; set; }

        /// <summary>
        /// currentDate is the reference point, usually the previous run; monthly and yearly results
        /// must land after it and not before today, while daily, weekly and lunar results are
        /// measured only from currentDate.
        /// </summary>
        public DateTime GetNextReportScheduleDate(DateTime currentDate)
        {
            // An unknown or null pattern returns the current time as the next run.
            DateTime nextDate = DateTime.Now;

            switch (RecurrencePattern)
            {
                case "Daily":
                    // Keeps the time of day of currentDate; with frequency 2, a date of the 3rd at
                    // 09:00 gives the 5th at 09:00.
                    nextDate = currentDate.AddDays(DailyFrequency ?? 1);
                    break;
                case "Weekly":
                    {
                        // A listed day later in the same week (weeks start on Monday) comes next.
                        // After the week's last listed day, whole weeks past the first are skipped:
                        // frequency 2 starts 8 days on, then walks forward to the first listed day.
                        var laterThisWeek = currentDate.HasListedDayLaterInWeek(OnDays);
                        // With frequency 1 and only Monday listed, a Monday start finds no later
                        // listed day, moves 1 day to Tuesday and walks on to the next Monday, 7
                        // days in all.
                        int daysUntilReportDay = laterThisWeek ? 1 : 7 * ((WeeklyFrequency ?? 1) - 1) + 1;
                        nextDate = currentDate.AddDays(daysUntilReportDay);
                        // With OnDays empty, the start date is used as is; names must match
                        // DayOfWeek text such as "Monday".
                        while (!OnDays.Contains(nextDate.DayOfWeek.ToString()) && OnDays.Count > 0)
                        {
                            nextDate = nextDate.AddDays(1);
                        }
                        break;
                    }
                case "Monthly":
                    {
                        bool foundDate = false;
                        // The search starts at the month of currentDate and each day-setting step
                        // below rebuilds the date from year, month and day, so the result is at
                        // midnight.
                        nextDate = currentDate.StartOfMonth();
                        do
                        {
                            // Before the first pass the month only advances when currentDate lies
                            // in the future, so a past date can still land in its own month.
                            if (currentDate > DateTime.Now.Date || foundDate) nextDate = nextDate.StartOfMonth().AddMonths(MonthlyFrequency ?? 1);

                            if (UseDayofMonth)
                                nextDate = new DateTime(nextDate.Year, nextDate.Month, Math.Min(MonthDay ?? 1, DateTime.DaysInMonth(nextDate.Year, nextDate.Month)));
                            else
                            {
                                int iWeekIndex = 1;
                                // An unparsable weekday leaves Sunday, the default DayOfWeek.
                                Enum.TryParse(MonthWeekDay, out DayOfWeek dayOfWeek);
                                // The index text is matched case-sensitively, so "First" is
                                // treated like an unknown index.
                                switch (WeekIndex)
                                {
                                    case "first": iWeekIndex = 1; break;
                                    case "second": iWeekIndex = 2; break;
                                    case "third": iWeekIndex = 3; break;
                                    case "fourth": iWeekIndex = 4; break;
                                    // Unknown or empty index text acts as "first".
                                    case "last": iWeekIndex = -1; break;
                                }

                                // Positive indexes count occurrences of the weekday forward from
                                // the start of the month; "last" instead steps back from the
                                // month's end.
                                if (iWeekIndex > 0)
                                {
                                    for (int i = 0; i < iWeekIndex; i++)
                                    {
                                        if (i == 0)
                                            nextDate = nextDate.Following(dayOfWeek, true);
                                        else
                                            nextDate = nextDate.Following(dayOfWeek, false);
                                    }
                                }
                                else
                                    nextDate = nextDate.EndOfMonth().Previous(dayOfWeek);
                            }
                            foundDate = true;
                        } while (nextDate <= currentDate || nextDate < DateTime.Now.Date);
                        break;
                    }
                case "Yearly":
                    {
                        int month = 1;
                        bool foundDate = false;
                        switch (YearMonth)
                        {
                            case "January": month = 1; break;
                            case "February": month = 2; break;
                            case "March": month = 3; break;
                            case "April": month = 4; break;
                            case "May": month = 5; break;
                            case "June": month = 6; break;
                            case "July": month = 7; break;
                            case "August": month = 8; break;
                            case "September": month = 9; break;
                            case "October": month = 10; break;
                            case "November": month = 11; break;
                            case "December": month = 12; break;
                        }
                        // An unknown month name falls back to January.
                        nextDate = new DateTime(currentDate.Year, month, 1);
                        do
                        {
                            // Same rule as the monthly case: the first pass stays in the current
                            // year unless currentDate is after today's midnight, and each later
                            // pass adds YearlyFrequency years, null meaning 1.
                            if (currentDate > DateTime.Now.Date || foundDate) nextDate = nextDate.StartOfMonth().AddYears(YearlyFrequency ?? 1);

                            if (UseDayofYear)
                                nextDate = new DateTime(nextDate.Year, nextDate.Month, Math.Min(MonthDay ?? 1, DateTime.DaysInMonth(nextDate.Year, nextDate.Month)));
                            else
                            {
                                int iWeekIndex = 1;
                                Enum.TryParse(MonthWeekDay, out DayOfWeek dayOfWeek);
                                // Week index and weekday work the same way as in the monthly case,
                                // applied within the chosen month.
                                switch (WeekIndex)
                                {
                                    case "first": iWeekIndex = 1; break;
                                    case "second": iWeekIndex = 2; break;
                                    case "third": iWeekIndex = 3; break;
                                    case "fourth": iWeekIndex = 4; break;
                                    case "last": iWeekIndex = -1; break;
                                }

                                if (iWeekIndex > 0)
                                {
                                    for (int i = 0; i < iWeekIndex; i++)
                                    {
                                        if (i == 0)
                                            nextDate = nextDate.Following(dayOfWeek, true);
                                        else
                                            nextDate = nextDate.Following(dayOfWeek, false);
                                    }
                                }
                                else
                                    nextDate = nextDate.EndOfMonth().Previous(dayOfWeek);
                            }
                            foundDate = true;
                        } while (nextDate <= currentDate || nextDate < DateTime.Now.Date);
                        break;
                    }
                case "Lunar":
                    // Starts from currentDate itself, with no check against today, so a past
                    // reference date can give a past phase date.
                    nextDate = currentDate;
                    // Each step moves to the next occurrence of the phase, so frequency 2 skips
                    // one cycle.
                    for (int i = 0; i < (LunarFrequency ?? 1); i++)
                    {
                        nextDate = MoonPhaseCalculator.NextPhaseDate(nextDate, LunarPhase);
                    }
                    break;

            }
            // The result is converted as if it were local time, whatever its Kind was.
            return nextDate.ToUniversalTime();
        }
    }

    /// <summary>
    /// Total spent with one distributor for one month at a location.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class MonthlyOrderReportItem
    {
        public string DistributorName { get; set; }
        public string DistributorId { get; set; }
        public string LocationId { get; set; }
        public int Month { get; set; }
        /// <summary>
        /// Year 2011 is only a holder so the month can be formatted as a date; its year is
        /// meaningless.
        /// </summary>
        public DateTime MonthDateTime { get { return new DateTime(2011, Month, 1); } }
        public double TotalSpent { get; set; }
    }

    /// <summary>
    /// Count of uses per operation screen, keyed by screen name.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class OperationScreenUsageSummary
    {
        public string ScreenName { get; set; }
        public int Count { get; set; }
    }

    /// <summary>
    /// One report within a schedule, with its time period and named parameters; ReportParameters
    /// starts as an empty dictionary.
    /// </summary>
    public class ReportScheduleDetail
    {
        public ReportScheduleDetail()
        {
            ReportParameters = new Dictionary<string, string>();
        }

        public string ReportName { get; set; }
        public bool UsesReportViewer { get; set; }
        public ReportTimePeriods ReportTimePeriod { get; set; }
        public Dictionary<string, string> ReportParameters { get; set; }
        public bool RegionalReport { get; set; }
        public string RegionId { get; set; }
    }

    /// <summary>
    /// One beverage's sales over several time periods, with its descriptive fields copied in so the
    /// row needs no lookups.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class SalesComparisonReportItem
    {
        public string BeverageId { get; set; }
        public string BeverageName { get; set; }
        public string BeverageType { get; set; }
        public string BeverageCategoy { get; set; }
        public int BeverageColor { get; set; }
        public string BeverageProducerId { get; set; }
        public string BeverageStyleId { get; set; }
        public List<SalesComparisionReportDetail> SalesComparisionReportDetails { get; set; }

        /// <summary>
        /// Sales, count, share of the day and rank for one time period of the enclosing beverage.
        /// </summary>
        public class SalesComparisionReportDetail
        {
            public DateTime TimePeriod { get; set; }
            public double Sales { get; set; }
            public int Count { get; set; }
            public double PercentOfDay { get; set; }
            public int Rank { get; set; }
        }
    }

    /// <summary>
    /// Sales and count for one weekday and hour, with HourLabel holding display text for Hour.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class SalesTimeReportItem
    {
        public DayOfWeek DayOfWeek { get; set; }
        public int Hour { get; set; }
        public string HourLabel { get; set; }
        public double Sales { get; set; }
        public double Count { get; set; }
        public string Event { get; set; }
        public bool Discounted { get; set; }
    }

    /// <summary>
    /// One container's time on a tap, comparing its stated size with the ounces actually consumed.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class LevelAccuracyReportItem
    {
        public string BeverageName { get; set; }
        public Guid ContainerId { get; set; }
        public DateTime DatePutOn { get; set; }
        public DateTime DatePulledOff { get; set; }
        public string TapId { get; set; }
        public double KegSize { get; set; }
        public double KegPrice { get; set; }
        public double ActualOzConsumed { get; set; }
        public double ActualSize { get; set; }
        public double DisplaySize { get; set; }
        public string DisplayName { get; set; }
        public double Count { get; set; }
    }

    /// <summary>
    /// One sold menu item line with size, quantity, price and cost, flagged when discounted.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class SalesSummaryReportItem
    {
        public string BeverageId { get; set; }
        public string BeverageName { get; set; }
        public string BeverageType { get; set; }
        public string BeverageCategory { get; set; }
        public Guid MenuItemProductId { get; set; }
        public double ActualCost { get; set; }
        public string DisplaySize { get; set; }
        public double Size { get; set; }
        public double Quantity { get; set; }
        public double Price { get; set; }
        public bool Discounted { get; set; }
        public double Cost { get; set; }
    }
}
