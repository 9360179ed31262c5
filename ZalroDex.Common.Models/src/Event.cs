/*
 * Holds one venue event as a MongoDB document: its schedule, recurrence settings, pricing,
 * beverage links and attendance counts. It also expands the recurrence into concrete start times.
 * GetRecurringEventDates parses the stored start date and time strings, can take the start time
 * from the store's weekly opening hours, and shifts that time from the event's time zone to the
 * machine's local zone. It then calls GetNextEventDate repeatedly, feeding each occurrence back in
 * to get the one after it. Results are returned in UTC, and only occurrences on or after today are
 * kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Newtonsoft.Json;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using ZalroDex.Common.Serialization;
using ZalroDex.Common.Utilities;

namespace ZalroDex.Common.Models
{
    /// <summary>
    /// Stored elements that have no matching property are skipped on read instead of making
    /// deserialization fail.
    /// </summary>
    [BsonIgnoreExtraElements]
	public class Event
	{
        /// <summary>
        /// A new Event starts with empty collections, so the Weekly branch can call OnDays.Contains
        /// without meeting null unless a caller sets it to null. The day-of-month and day-of-year
        /// choices default to a fixed day number rather than a weekday rule.
        /// </summary>
        public Event()
		{
            this.Locations = new Dictionary<string, string>();
            this.OnDays = new List<string>();
            this.Prices = new List<ItemPrice>();
            this.EventProductIds = new List<Guid>();
            this.AssociatedMenuItemBeverageIds = new List<string>();
            this.AssociatedBottleBeverageIds = new List<string>();
            this.UseDayofMonth = true;
            this.UseDayofYear = true;
		}

        /// <summary>
        /// Id is kept as a string; when it is null or empty on insert, the driver fills it with a
        /// new ObjectId in string form.
        /// </summary>
        [BsonId(IdGenerator = typeof(StringObjectIdGenerator))]
        public string Id { get; set; }

        public string CompanyId { get; set; }

        public Dictionary<string, string> Locations { get; set; }

        public bool IsGlobal { get; set; }

        [PrivateApiData]
        public DateTime EventStartDate { get; set; }

        /// <summary>
        /// Read back with Kind Unspecified instead of the driver's default of UTC, so the stored
        /// wall-clock time is not treated as UTC.
        /// </summary>
        [PrivateApiData]
        [BsonDateTimeOptions(Kind = DateTimeKind.Unspecified)]
        public DateTime EventStartTime { get; set; }

        [PrivateApiData]
        public bool StartIsAllDay { get; set; }

        [PrivateApiData]
        public DateTime EventStopDate { get; set; }

        [PrivateApiData]
        [BsonDateTimeOptions(Kind = DateTimeKind.Unspecified)]
        public DateTime EventStopTime { get; set; }

        [PrivateApiData]
        public bool StopIsAllDay { get; set; }

        [PrivateApiData]
        public TimeSpan Duration { get; set; }

        /// <summary>
        /// GetRecurringEventDates parses this with DateTime.Parse, so it must be in a form the
        /// current culture reads; it is the anchor from which every occurrence is computed.
        /// </summary>
        public string EventStartDateString { get; set; }

        /// <summary>
        /// Only its hour and minute are used, so seconds are dropped; it is ignored when
        /// UseOpeningForStartTime is set.
        /// </summary>
        public string EventStartTimeString { get; set; }

        public string EventStopDateString { get; set; }

        public string EventStopTimeString { get; set; }

        /// <summary>
        /// Matched against the system time zones by DisplayName, not by Id; when no zone matches,
        /// occurrence times get no zone shift.
        /// </summary>
        public string EventTimeZone { get; set; }

        /// <summary>
        /// When set, the start time comes from the TimeOpen of the storeHours entry for the
        /// occurrence's weekday.
        /// </summary>
        public bool UseOpeningForStartTime { get; set; }

        public bool UseClosingForStopTime { get; set; }

        public bool UseSunsetForStartTime { get; set; }

        public bool UseSunsetForStopTime { get; set; }

        public int SunsetMinuteOffset { get; set; }

        public string EventName { get; set; }

        public string EventDescription { get; set; }

        public string EventImageUrl { get; set; }

        [PrivateApiData]
        public bool ShowOnMenu { get; set; }

        [PrivateApiData]
        public bool NoHHCountdown { get; set; }

        [PrivateApiData]
        public int DaysInAdvanceToShow { get; set; }

        [PrivateApiData]
        public bool HighlightBeer { get; set; }

        [PrivateApiData]
        public string BeerHighlightText { get; set; }

        [PrivateApiData]
        public bool ShareOnSocialNetworks { get; set; }

        public bool AllowsVoting { get; set; }

        public int? MaxVotes { get; set; }

        public bool MustBePresentToVote { get; set; }

        public bool Recurring { get; set; }

        public bool IsHappyHour { get; set; }

        /// <summary>
        /// Not stored in MongoDB.
        /// </summary>
        [BsonIgnore]
        public bool EventChangesPricing { get; set; }

        /// <summary>
        /// GetNextEventDate acts on Daily, Weekly, Monthly, Yearly and Lunar; any other value, null
        /// included, makes it return the current local time.
        /// </summary>
        public string RecurrencePattern { get; set; }
        public int? DailyFrequency { get; set; }
        public int? WeeklyFrequency { get; set; }
        public List<string> OnDays { get; set; }
        public bool UseDayofMonth { get; set; }
        public int? MonthlyFrequency { get; set; }
        /// <summary>
        /// Day number for both the monthly and yearly day-of-month rules, so it must have a value
        /// whenever UseDayofMonth or UseDayofYear selects that rule.
        /// </summary>
        public int? MonthDay { get; set; }
        /// <summary>
        /// Read as first, second, third, fourth or last; any other value falls back to first.
        /// </summary>
        public string WeekIndex { get; set; }
        /// <summary>
        /// Parsed as a DayOfWeek name; a value that does not parse yields Sunday.
        /// </summary>
        public string MonthWeekDay { get; set; }
        public bool UseDayofYear { get; set; }
        public int? YearlyFrequency { get; set; }
        public string YearMonth { get; set; }
        public int? LunarFrequency { get; set; }
        public string LunarPhase { get; set; }

        /// <summary>
        /// Only EndByDate has its own meaning in GetRecurringEventDates; any other value bounds the
        /// series by a count.
        /// </summary>
        public string RecurrenceRange { get; set; }
        public DateTime? EndByDate { get; set; }
        public int? EndAfterOccurrences { get; set; }
        public bool NoEndDate { get; set; }

        [PrivateApiData]
        public string EventPricingTemplateName { get; set; }

        [PrivateApiData]
        public string EventPricingTemplateDescription { get; set; }

        [PrivateApiData]
        public string EventPricingFormula { get; set; }

        [PrivateApiData]
        public List<ItemPrice> Prices { get; set; }

        [PrivateApiData]
        public bool OverrideExistingPrices { get; set; }

        [PrivateApiData]
        public bool RecalculateFormula { get; set; }

        [PrivateApiData]
        public bool ApplyToCurrentOnTapList { get; set; }

        [PrivateApiData]
        public bool ApplyToCurrentBottleList { get; set; }

        public List<Guid> EventProductIds { get; set; }

        [PrivateApiData]
        public bool CarryOverBeverageIds { get; set; }

        public bool BeverageListIsExclusionary { get; set; }

        public List<string> AssociatedMenuItemBeverageIds { get; set; }

        public List<string> AssociatedBottleBeverageIds { get; set; }        

        [BsonIgnore, PrivateApiData]
        public bool IsCurrent { get; set; }

        [PrivateApiData]
        public string PosId { get; set; }

        [PrivateApiData]
        public string GoogleEventId { get; set; }

        [PrivateApiData]
        public string FacebookEventId { get; set; }

        /// <summary>
        /// Number of occurrences kept when NoEndDate is set; 14 is used when this is null.
        /// </summary>
        [PrivateApiData]
        public int? LogFutureOccurencesToGenerate { get; set; }

        [PrivateApiData]
        public bool HideOnMobile { get; set; }

        public bool AllowsAttendance { get; set; }

        public int? AttendanceCount { get; set; }

        public int? PlanToAttendCount { get; set; }

        public int? InterestedCount { get; set; }

        public int? NotGoingCount { get; set; }

        [PrivateApiData]
        public DateTime LastUpdated { get; set; }

        [PrivateApiData]
        public string UpdatedByName { get; set; }

        /// <summary>
        /// The other event must have a non-null Id equal to this one's, so an event with a null Id
        /// equals no Event, itself included. Arguments that are not Events go to object.Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is Event)
            {
                Event e = (Event)obj;

                return e.Id != null && e.Id.Equals(this.Id);
            }
            else
                return base.Equals(obj);
        }

        /// <summary>
        /// Matches Equals: every event with a null Id hashes to -1, and the others hash by Id.
        /// </summary>
        public override int GetHashCode()
        {
            if (this.Id == null)
                return -1;

            return this.Id.GetHashCode();
        }

        /// <summary>
        /// Returns the occurrence after currentDate for the configured pattern. The Monthly and
        /// Yearly branches also never return a date before today. The Daily, Weekly and Lunar
        /// branches only step forward from currentDate, so they can return past dates.
        /// </summary>
        public DateTime GetNextEventDate(DateTime currentDate)
        {
            // Returned as is when RecurrencePattern matches no case.
            DateTime eventDate = DateTime.Now;

            var first = true;

            int weekNum; 
            bool done;

            switch (this.RecurrencePattern)
            {
                case "Daily":

                    // Keeps currentDate's time of day; for example, DailyFrequency 3 turns the
                    // 10th into the 13th.
                    eventDate = currentDate.AddDays(this.DailyFrequency ?? 1);
                    break;

                case "Weekly":

                    // A listed day later in the same week (weeks start on Monday, as the day lists
                    // do) comes next. After the week's last listed day, WeeklyFrequency - 1 whole
                    // weeks are jumped plus one day; for example, frequency 2 gives 7 * 1 + 1 = 8
                    // days. The loop then moves forward to the next listed day. It checks Count
                    // after Contains, so an empty OnDays leaves the jumped date unchanged.
                    var laterThisWeek = currentDate.HasListedDayLaterInWeek(this.OnDays);
                    eventDate = currentDate.AddDays(laterThisWeek ? 1 : (7 * ((this.WeeklyFrequency ?? 1) - 1)) + 1);

                    while (!this.OnDays.Contains(eventDate.DayOfWeek.ToString()) && this.OnDays.Count > 0)
                    {
                        eventDate = eventDate.AddDays(1);
                    }

                    break;

                case "Monthly":

                    first = true;
                    // The search starts in currentDate's own month.
                    eventDate = currentDate.StartOfMonth();

                    do
                    {
                        // On the first pass the month is advanced only when currentDate is after
                        // today, so a current or past date can still land later in the same month.
                        // For example, with today and currentDate both the 10th and MonthDay 15,
                        // the 15th of this month is returned.
                        if (currentDate > DateTime.Now.Date || !first)
                            eventDate = eventDate.StartOfMonth().AddMonths(this.MonthlyFrequency ?? 1);

                        if (this.UseDayofMonth)
                        {
                            // MonthDay must be set. A day past the end of the target month is
                            // clamped, e.g. MonthDay 31 in a 30-day month gives the 30th.
                            eventDate = new DateTime(eventDate.Year, eventDate.Month, Math.Min(this.MonthDay.Value, DateTime.DaysInMonth(eventDate.Year, eventDate.Month)));
                        }
                        else
                        {
                            weekNum = 1;
                            // The parse result is ignored; on failure dow is left as Sunday.
                            Enum.TryParse<DayOfWeek>(this.MonthWeekDay, out var dow);

                            switch (this.WeekIndex)
                            {
                                case "first":
                                    weekNum = 1;
                                    break;

                                case "second":
                                    weekNum = 2;
                                    break;

                                case "third":
                                    weekNum = 3;
                                    break;

                                case "fourth":
                                    weekNum = 4;
                                    break;

                                case "last":
                                    weekNum = -1;
                                    break;

                            }

                            if (weekNum > 0)
                            {
                                // Steps forward through Following weekNum times, passing true only
                                // on the first step.
                                for (int i = 1; i <= weekNum; i++)
                                {
                                    eventDate = eventDate.Following(dow, i == 1);
                                }
                            }
                            else
                            {
                                // For last, the weekday is searched backward from the month's end.
                                eventDate = eventDate.EndOfMonth().Previous(dow, true);
                            }
                        }

                        // After the first pass, every retry advances by the frequency, repeating
                        // until the result is after currentDate and not before today.
                        first = false;
                    }
                    while (eventDate <= currentDate || eventDate < DateTime.Now.Date);

                    break;

                case "Yearly":

                    // Here weekNum holds the month number taken from YearMonth, with January for
                    // an unrecognized name; it is reused as a week index further down.
                    weekNum = 1;
                    done = false;

                    switch (this.YearMonth)
                    {
                        case "January":
                            weekNum = 1;
                            break;

                        case "February":
                            weekNum = 2;
                            break;

                        case "March":
                            weekNum = 3;
                            break;

                        case "April":
                            weekNum = 4;
                            break;

                        case "May":
                            weekNum = 5;
                            break;

                        case "June":
                            weekNum = 6;
                            break;

                        case "July":
                            weekNum = 7;
                            break;

                        case "August":
                            weekNum = 8;
                            break;

                        case "September":
                            weekNum = 9;
                            break;

                        case "October":
                            weekNum = 10;
                            break;

                        case "November":
                            weekNum = 11;
                            break;

                        case "December":
                            weekNum = 12;
                            break;

                    }

                    // First day of the target month in currentDate's year.
                    eventDate = new DateTime(currentDate.Year, weekNum, 1);

                    do
                    {
                        // Mirrors the monthly rule: the year is skipped on the first pass only
                        // when currentDate is after today. For example, YearMonth March and
                        // MonthDay 20, with currentDate equal to today on 10 March, give 20 March
                        // of this year.
                        if (currentDate > DateTime.Now.Date || done)
                            eventDate = eventDate.StartOfMonth().AddYears(this.YearlyFrequency ?? 1);

                        if (this.UseDayofYear)
                        {
                            // This uses MonthDay, the same field the monthly pattern uses. A day
                            // that does not exist in that month, such as 29 February in a non-leap
                            // year, is clamped to the month's last day.
                            eventDate = new DateTime(eventDate.Year, eventDate.Month, Math.Min(this.MonthDay.Value, DateTime.DaysInMonth(eventDate.Year, eventDate.Month)));
                        }
                        else
                        {
                            weekNum = 1;
                            Enum.TryParse<DayOfWeek>(this.MonthWeekDay, out var dow);

                            switch (this.WeekIndex)
                            {
                                case "first":
                                    weekNum = 1;
                                    break;

                                case "second":
                                    weekNum = 2;
                                    break;

                                case "third":
                                    weekNum = 3;
                                    break;

                                case "fourth":
                                    weekNum = 4;
                                    break;

                                case "last":
                                    weekNum = -1;
                                    break;

                            }

                            if (weekNum > 0)
                            {
                                for (int i = 1; i <= weekNum; i++)
                                {
                                    eventDate = eventDate.Following(dow, i == 1);
                                }
                            }
                            else
                            {
                                eventDate = eventDate.EndOfMonth().Previous(dow, true);
                            }
                        }

                        done = true;
                    }
                    while (eventDate <= currentDate || eventDate < DateTime.Now.Date);

                    break;

                case "Lunar":

                    eventDate = currentDate;

                    // Chains calls to reach the LunarFrequency-th next occurrence of the phase; a
                    // frequency of 0 or less returns currentDate unchanged.
                    for (int i = 0; i < (this.LunarFrequency ?? 1); i++)
                    {
                        eventDate = MoonPhaseCalculator.NextPhaseDate(eventDate, this.LunarPhase);
                    }

                    break;
            }
            
            return eventDate;
        }

        /// <summary>
        /// Builds the upcoming start times in UTC, beginning from the parsed start date and feeding
        /// each occurrence back into GetNextEventDate. storeHours is needed only when
        /// UseOpeningForStartTime is set.
        /// </summary>
        public List<DateTime> GetRecurringEventDates(List<StoreHours> storeHours)
        {
            var dates = new List<DateTime>();

            int? maxLoops = null;

            // With NoEndDate the count cap is LogFutureOccurencesToGenerate or 14. Otherwise it is
            // EndAfterOccurrences, which may be null, and then only the first date is produced
            // unless the EndByDate range applies.
            if (this.NoEndDate)
                maxLoops = this.LogFutureOccurencesToGenerate ?? 14;
            else if (this.EndAfterOccurrences != null)
                maxLoops = this.EndAfterOccurrences;

            // Marked Local so that the later ToUniversalTime converts from the machine's zone.
            DateTime currStartDate = DateTime.SpecifyKind(DateTime.Parse(this.EventStartDateString), DateTimeKind.Local); // Standard date of the event
            // storeHours is indexed Monday-first: (DayOfWeek + 6) % 7 maps Monday (1) to 0 and
            // Sunday (0) to 6, so the list needs seven entries, and each TimeOpen used must parse
            // as a time.
            DateTime currStartTime = DateTime.Parse(this.UseOpeningForStartTime ? storeHours[((int)currStartDate.DayOfWeek + 6) % 7].TimeOpen : this.EventStartTimeString); // The time of day the event starts
            DateTime currStartDateTime = currStartDate.AddHours(currStartTime.Hour).AddMinutes(currStartTime.Minute); // The target actual start date and time

            // Check to see if we need to offset the timezone
            var timeZone = TimeZoneInfo.GetSystemTimeZones().FirstOrDefault(tz => tz.DisplayName == this.EventTimeZone);

            // The time is read as store-zone wall time and moved to machine-local wall time by
            // adding the local offset and subtracting the store's offset. For example, 18:00 in a
            // UTC-5 store on a UTC-8 machine gives 18:00 - 8 + 5 = 15:00. Both offsets are taken
            // at midnight of the start date.
            if (timeZone != null)
            {
                // Get the timezone offset for the store
                var offset = timeZone.GetUtcOffset(currStartDate);

                // Get the timezone offset for the current user
                currStartDateTime = currStartDateTime.Add(TimeZoneInfo.Local.GetUtcOffset(currStartDate)).Subtract(offset);
            }

            // Add the first date
            if (currStartDateTime.Date >= DateTime.Today)
                dates.Add(currStartDateTime.ToUniversalTime());

            // Re-set the start date to be the event start date
            currStartDate = currStartDateTime;

            // Loop til we get to the end of the recurrence
            while (this.RecurrenceRange != "EndByDate" && maxLoops.HasValue && dates.Count < maxLoops.Value || (this.RecurrenceRange == "EndByDate" && this.EndByDate.HasValue && currStartDate < this.EndByDate.Value))
            {
                // The loop runs while fewer dates than maxLoops have been kept, or, for EndByDate,
                // while the previous occurrence is before EndByDate. Because currStartDate is fed
                // back here, each call steps from the occurrence before it.
                currStartDate = this.GetNextEventDate(currStartDate);
                currStartTime = DateTime.Parse(this.UseOpeningForStartTime ? storeHours[((int)currStartDate.DayOfWeek + 6) % 7].TimeOpen : this.EventStartTimeString);
                // Only the date part of the next occurrence is kept. The time of day is rebuilt
                // from that day's start time with Local kind, so the zone shift and
                // ToUniversalTime apply as they do for the first date.
                currStartDateTime = new DateTime(currStartDate.Year, currStartDate.Month, currStartDate.Day, currStartTime.Hour, currStartTime.Minute, 0, DateTimeKind.Local);

                if (timeZone != null)
                {
                    // Get the timezone offset for the store
                    var offset = timeZone.GetUtcOffset(currStartDate);

                    // Get the timezone offset for the current user
                    currStartDateTime = currStartDateTime.Add(TimeZoneInfo.Local.GetUtcOffset(currStartDate)).Subtract(offset);
                }

                // Occurrences before today are dropped, which also keeps them out of the count
                // that ends the loop, so a count-bounded series yields that many upcoming dates.
                if (currStartDateTime.Date >= DateTime.Today)
                    dates.Add(currStartDateTime.ToUniversalTime());

            }

            return dates;
        }
    }
}
