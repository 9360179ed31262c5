using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalroDex.Common.Utilities
{
    /// <summary>
    /// Date steps used by the recurrence rules, and the name simplification used by the producers.
    /// </summary>
    public static class ExtensionMethods
    {
        /// <summary>
        /// The first day of the date's month at 00:00.
        /// </summary>
        public static DateTime StartOfMonth(this DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1, 0, 0, 0, date.Kind);
        }

        /// <summary>
        /// The last day of the date's month at 00:00; callers add the time of day they need.
        /// </summary>
        public static DateTime EndOfMonth(this DateTime date)
        {
            return date.StartOfMonth().AddMonths(1).AddDays(-1);
        }

        /// <summary>
        /// The next given weekday on or after the date (strictly after it when includeStart is
        /// false).
        /// </summary>
        public static DateTime Following(this DateTime date, DayOfWeek dayOfWeek, bool includeStart = true)
        {
            var days = ((int)dayOfWeek - (int)date.DayOfWeek + 7) % 7;
            if (days == 0 && !includeStart)
            {
                days = 7;
            }

            return date.AddDays(days);
        }

        /// <summary>
        /// Whether a day after the date and in its week (weeks start on Monday) is named in days,
        /// e.g. a Monday with "Wednesday" listed.
        /// </summary>
        public static bool HasListedDayLaterInWeek(this DateTime date, ICollection<string> days)
        {
            return Enumerable.Range(1, 6 - ((int)date.DayOfWeek + 6) % 7).Any(d => days.Contains(date.AddDays(d).DayOfWeek.ToString()));
        }

        /// <summary>
        /// The last given weekday on or before the date (strictly before it when includeStart is
        /// false).
        /// </summary>
        public static DateTime Previous(this DateTime date, DayOfWeek dayOfWeek, bool includeStart = true)
        {
            var days = ((int)date.DayOfWeek - (int)dayOfWeek + 7) % 7;
            if (days == 0 && !includeStart)
            {
                days = 7;
            }

            return date.AddDays(-days);
        }

        /// <summary>
        /// Lower case letters and digits only, e.g. "St. Ann's Brewing Co." gives
        /// "stannsbrewingco". A null string throws ArgumentNullException.
        /// </summary>
        public static string Simplify(this string value)
        {
            return new string(value.Where(char.IsLetterOrDigit).Select(char.ToLowerInvariant).ToArray());
        }
    }
}
