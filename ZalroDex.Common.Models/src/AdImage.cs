using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using ZalroDex.Common.Serialization;
using ZalroDex.Common.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalroDex.Common.Models
{
    /// <summary>
    /// Stored in MongoDB; unknown fields in stored documents are skipped on read instead of failing
    /// deserialization.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class AdImage
    {
        /// <summary>
        /// Both Use flags default to true, so a new monthly or yearly ad picks a fixed MonthDay
        /// unless a week-of-month rule is chosen.
        /// </summary>
        public AdImage()
        {
            OnDays = new List<string>();
            MenusToDisplayOn = new List<string>();
            UseDayofMonth = true;
            UseDayofYear = true;
        }

        /// <summary>
        /// The id is kept as a string but generated as an ObjectId when it is empty on insert.
        /// </summary>
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }
        public string CompanyId { get; set; }
        public string CompanyName { get; set; }
        public string LocationId { get; set; }
        public string LocationName { get; set; }
        public string ImageName { get; set; }
        public string ImageUrl { get; set; }
        public int AdImageBackgroundColor { get; set; }
        public bool Active { get; set; }
        [PrivateApiData]
        public TimeSpan? DisplayDuration { get; set; }
        [PrivateApiData]
        public List<string> MenusToDisplayOn { get; set; }
        public bool DisplayOnMobile { get; set; }
        public string AdSpaceId { get; set; }
        public DateTime AdImageStartDate { get; set; }
        /// <summary>
        /// Stored with Unspecified kind so the time of day is read back as written rather than
        /// shifted to local time.
        /// </summary>
        [BsonDateTimeOptions(Kind = DateTimeKind.Unspecified)]
        public DateTime AdImageStartTime { get; set; }
        public bool StartIsAllDay { get; set; }
        public DateTime AdImageStopDate { get; set; }
        [BsonDateTimeOptions(Kind = DateTimeKind.Unspecified)]
        public DateTime AdImageStopTime { get; set; }
        public bool StopIsAllDay { get; set; }
        public TimeSpan Duration { get; set; }
        public string AdImageStartDateString { get; set; }
        public string AdImageStartTimeString { get; set; }
        public string AdImageStopDateString { get; set; }
        public string AdImageStopTimeString { get; set; }
        // Time zone fields
        public string AdImageTimeZone { get; set; }
        public bool UseOpeningForStartTime { get; set; }
        public bool UseClosingForStopTime { get; set; }
        public bool UseSunsetForStartTime { get; set; }
        public bool UseSunsetForStopTime { get; set; }
        /// <summary>
        /// Minutes added to sunset when a sunset start or stop is used; may be negative.
        /// </summary>
        public int SunsetMinuteOffset { get; set; }
        // Reccurence fields.
        public bool Recurring { get; set; }
        /// <summary>
        /// Read as "Daily", "Weekly", "Monthly", "Yearly" or "Lunar"; any other value makes
        /// GetNextAdImageDate return the current time.
        /// </summary>
        public string RecurrencePattern { get; set; }
        public int? DailyFrequency { get; set; }
        public int? WeeklyFrequency { get; set; }
        public List<string> OnDays { get; set; }
        public bool UseDayofMonth { get; set; }
        public int? MonthlyFrequency { get; set; }
        public int? MonthDay { get; set; }
        public string WeekIndex { get; set; }
        public string MonthWeekDay { get; set; }
        public bool UseDayofYear { get; set; }
        public int? YearlyFrequency { get; set; }
        public string YearMonth { get; set; }
        public int? LunarFrequency { get; set; }
        public string LunarPhase { get; set; }
        public string RecurrenceRange { get; set; }
        public DateTime? EndByDate { get; set; }
        public int? EndAfterOccurrences { get; set; }
        public bool NoEndDate { get; set; }
        #region Standarad fields.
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
        #endregion


        // used to get the next show date when a recurring ad image needs to be shown
        public DateTime GetNextAdImageDate(DateTime currentDate)
        {
            // Stays the current time only when RecurrencePattern matches no case.
            var displayDate = DateTime.Now;
            switch (RecurrencePattern)
            {
                case "Daily":
                    // A null DailyFrequency means every day, e.g. the 3rd plus a frequency of 2
                    // gives the 5th.
                    displayDate = currentDate.AddDays(DailyFrequency ?? 1);
                    break;
                case "Weekly":
                    // A listed day later in the same week (weeks start on Monday) comes next. After
                    // the week's last listed day, a null WeeklyFrequency gives 7 * 0 + 1, the next
                    // day; a frequency of 2 skips one week, e.g. a Monday moves to the next Tuesday.
                    var laterThisWeek = currentDate.HasListedDayLaterInWeek(OnDays);
                    displayDate = currentDate.AddDays(laterThisWeek ? 1 : 7 * ((WeeklyFrequency - 1) ?? 0) + 1);
                    // The Count check stops the scan when no days are chosen; day names must match
                    // DayOfWeek names such as "Monday".
                    while (!OnDays.Contains(displayDate.DayOfWeek.ToString()) && OnDays.Count > 0)
                    {
                        displayDate = displayDate.AddDays(1);
                    }
                    break;
                case "Monthly":
                    bool stop = false;
                    // Find first occurrence this month
                    displayDate = currentDate.StartOfMonth();
                    do
                    {
                        // The first pass stays in the current month only when currentDate is today
                        // or earlier; later passes always step forward.
                        if (currentDate > DateTime.Now.Date || stop)
                        {
                            displayDate = displayDate.StartOfMonth().AddMonths(MonthlyFrequency ?? 1);
                        }
                        if (UseDayofMonth)
                        {
                            // Throws when MonthDay is null. A day past the end of the month is
                            // clamped, e.g. 31 in April gives the 30th.
                            displayDate = new DateTime(displayDate.Year, displayDate.Month, Math.Min(MonthDay.Value, DateTime.DaysInMonth(displayDate.Year, displayDate.Month)));
                        }
                        else
                        {
                            var weekIndex = 1;
                            // An unparsed MonthWeekDay leaves todayDay as Sunday.
                            Enum.TryParse(MonthWeekDay, out DayOfWeek todayDay);
                            var index = WeekIndex;
                            // An unknown WeekIndex falls back to the first week.
                            switch (index)
                            {
                                case "first":
                                    weekIndex = 1;
                                    break;
                                case "second":
                                    weekIndex = 2;
                                    break;
                                case "third":
                                    weekIndex = 3;
                                    break;
                                case "fourth":
                                    weekIndex = 4;
                                    break;
                                case "last":
                                    weekIndex = -1;
                                    break;
                            }
                            if (weekIndex > 0)
                            {
                                // Find the first next time that day occurs - this will be the first week
                                displayDate = displayDate.Following(todayDay);
                                for (var count = 1; count < weekIndex; count++)
                                {
                                    // Add an occurrence if needed
                                    displayDate = displayDate.Following(todayDay, false);
                                }
                            }
                            else // past week does not end with finding the first next day... the date might be in the last month.
                            {
                                displayDate = displayDate.EndOfMonth().Previous(todayDay);
                            }
                        }
                        stop = true;
                        // Make sure we are after the current date and not today or earlier.
                    } while (displayDate <= currentDate || displayDate < DateTime.Now.Date);
                    break;
                case "Yearly":
                    var currentMonth = 1;
                    stop = false;
                    // Find the first occurrence.
                    var index2 = YearMonth;
                    switch (index2)
                    {
                        case "January":
                            currentMonth = 1;
                            break;
                        case "February":
                            currentMonth = 2;
                            break;
                        case "March":
                            currentMonth = 3;
                            break;
                        case "April":
                            currentMonth = 4;
                            break;
                        case "May":
                            currentMonth = 5;
                            break;
                        case "June":
                            currentMonth = 6;
                            break;
                        case "July":
                            currentMonth = 7;
                            break;
                        case "August":
                            currentMonth = 8;
                            break;
                        case "September":
                            currentMonth = 9;
                            break;
                        case "October":
                            currentMonth = 10;
                            break;
                        case "November":
                            currentMonth = 11;
                            break;
                        case "December":
                            currentMonth = 12;
                            break;
                    }
                    // Starts at the first of the chosen month; an unmatched YearMonth means
                    // January.
                    displayDate = new DateTime(currentDate.Year, currentMonth, 1);
                    // Find next occurrence
                    do
                    {
                        if (currentDate > DateTime.Now.Date || stop)
                        {
                            displayDate = displayDate.StartOfMonth().AddYears(YearlyFrequency ?? 1);
                        }
                        if (UseDayofYear)
                        {
                            // Throws when MonthDay is null. A day the month lacks is clamped, e.g.
                            // 30 in February gives the 28th or 29th.
                            displayDate = new DateTime(displayDate.Year, displayDate.Month, Math.Min(MonthDay.Value, DateTime.DaysInMonth(displayDate.Year, displayDate.Month)));
                        }
                        else
                        {
                            var weekIndex = 1;
                            Enum.TryParse(MonthWeekDay, out DayOfWeek todayDay);
                            var index1 = WeekIndex;
                            switch (index1)
                            {
                                case "first":
                                    weekIndex = 1;
                                    break;
                                case "second":
                                    weekIndex = 2;
                                    break;
                                case "third":
                                    weekIndex = 3;
                                    break;
                                case "fourth":
                                    weekIndex = 4;
                                    break;
                                case "last":
                                    weekIndex = -1;
                                    break;
                            }
                            if (weekIndex > 0)
                            {
                                // Find the first next time that day occurs - this will be the first week
                                displayDate = displayDate.Following(todayDay);
                                for (var count = 1; count < weekIndex; count++)
                                {
                                    // Add an occurrence if needed
                                    displayDate = displayDate.Following(todayDay, false);
                                }
                            }
                            else // past week does not end with finding the first next day... the date might be in the last month.
                            {
                                displayDate = displayDate.EndOfMonth().Previous(todayDay);
                            }
                        }
                        stop = true;
                        // Make sure we are after the current date and not today or earlier.
                    } while (displayDate <= currentDate || displayDate < DateTime.Now.Date);
                    break;
                case "Lunar":
                    displayDate = currentDate;
                    // Each pass moves to the next matching phase, so a frequency of 2 skips one
                    // phase occurrence.
                    for (int i = 0; i < (LunarFrequency ?? 1); i++) // start at 0 if currentDate is not the lunar phase i.e. the full moon
                    {
                        displayDate = MoonPhaseCalculator.NextPhaseDate(displayDate, LunarPhase);
                    }
                    break;
            }
            return displayDate;
        }

        /// <summary>
        /// Returns upcoming start times in UTC, up to 14 for ads without an end date, or until
        /// EndByDate.
        /// </summary>
        public List<DateTime> GetRecurringAdImageDates(List<StoreHours> storeHours)
        {
            var results = new List<DateTime>();

            // With neither NoEndDate nor EndAfterOccurrences set, repeatFor stays null and only the
            // start date can be returned.
            var repeatFor = (int?)null;
            if (NoEndDate) repeatFor = 14;
            else if (EndAfterOccurrences != null) repeatFor = EndAfterOccurrences;

            // Parse the start date string as a local date
            // This makes it easier to use the opening/closing time in the correct timezone
            DateTime startDate = DateTime.SpecifyKind(DateTime.Parse(AdImageStartDateString), DateTimeKind.Local);
            DateTime nextDate = startDate;
            // Opening/closing time takes priority - they're the ones that actually matter
            var timeParsed = DateTime.Parse(UseOpeningForStartTime ? storeHours[((int)nextDate.DayOfWeek + 6) % 7].TimeOpen : AdImageStartTimeString);
            // Get a time span for the start date with the desired hour/minute
            nextDate = nextDate.AddHours(timeParsed.Hour).AddMinutes(timeParsed.Minute);

            // Matched on display name; with no match the time is taken as server local time.
            var tz = TimeZoneInfo.GetSystemTimeZones().FirstOrDefault(zone => zone.DisplayName == AdImageTimeZone);
            if (tz != null)
            {
                // First get the current UTC offset relative to that time
                var utcOffset = tz.GetUtcOffset(startDate);
                // Next, get the offset from the local timezone at the same time
                nextDate = nextDate.Add(TimeZoneInfo.Local.GetUtcOffset(startDate));
                // Finally, subtract that UTC offset to get the time relative to the request timezone 
                nextDate = nextDate.Subtract(utcOffset);
            }

            // Add it in if it's in the future or today.
            if (nextDate.Date >= DateTime.Today)
            {
                results.Add(nextDate.ToUniversalTime());
            }
            // Counts only dates kept for today or later, so past occurrences do not use up the
            // count.
            while (RecurrenceRange != "EndByDate" && repeatFor != null && results.Count < repeatFor || RecurrenceRange == "EndByDate" && EndByDate != null && nextDate < EndByDate)
            {
                // This will make sure to do any recurrence checks
                nextDate = GetNextAdImageDate(nextDate);

                // Get the time from the recurrence pattern... It should be the same as the start, but could change.
                timeParsed = DateTime.Parse(UseOpeningForStartTime ? storeHours[((int)nextDate.DayOfWeek + 6) % 7].TimeOpen : AdImageStartTimeString);
                // Build a date without any seconds - seconds can creep into the value somehow via the next date.
                var finalDate = new DateTime(nextDate.Year, nextDate.Month, nextDate.Day, timeParsed.Hour, timeParsed.Minute, 0, DateTimeKind.Local);
                if (tz != null)
                {
                    // First get the current UTC offset relative to that time
                    var utcOffset = tz.GetUtcOffset(nextDate);
                    // Next, get the offset from the local timezone at the same time
                    finalDate = finalDate.Add(TimeZoneInfo.Local.GetUtcOffset(nextDate));
                    // Finally, subtract that UTC offset to get the time relative to the request timezone 
                    finalDate = finalDate.Subtract(utcOffset);
                }
                // Occurrences before today are dropped but still advance the loop.
                if (finalDate.Date >= DateTime.Today)
                {
                    results.Add(finalDate.ToUniversalTime());
                }
            }
            return results; // Should produce a UTC datestring when serialized to JSON.
        }
    }
}
