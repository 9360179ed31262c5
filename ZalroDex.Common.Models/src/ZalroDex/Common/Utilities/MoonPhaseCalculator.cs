using System;

namespace ZalroDex.Common.Utilities
{
    /// <summary>
    /// Dates of the principal moon phases from the mean synodic month, counted from the new moon
    /// of 2000-01-06 18:14 UTC. Mean phases can be some hours off the true ones, which is close
    /// enough for scheduling by day.
    /// </summary>
    public static class MoonPhaseCalculator
    {
        public const string NewMoon = "New Moon";
        public const string FirstQuarter = "First Quarter";
        public const string FullMoon = "Full Moon";
        public const string LastQuarter = "Last Quarter";

        private const double SynodicMonth = 29.530588853;
        private static readonly DateTime ReferenceNewMoon = new DateTime(2000, 1, 6, 18, 14, 0, DateTimeKind.Utc);

        /// <summary>
        /// The local date of the next given phase strictly after the date of <paramref name="from"/>.
        /// The phase is one of NewMoon, FirstQuarter, FullMoon or LastQuarter (case ignored).
        /// </summary>
        public static DateTime NextPhaseDate(DateTime from, string lunarPhase)
        {
            double phaseFraction;
            switch ((lunarPhase ?? string.Empty).Trim().ToLowerInvariant())
            {
                case "new moon":
                    phaseFraction = 0;
                    break;
                case "first quarter":
                    phaseFraction = 0.25;
                    break;
                case "full moon":
                    phaseFraction = 0.5;
                    break;
                case "last quarter":
                    phaseFraction = 0.75;
                    break;
                default:
                    throw new ArgumentException("Unknown lunar phase: " + lunarPhase, nameof(lunarPhase));
            }

            // Start after the end of from's day, so the result is always a later date.
            var dayEndUtc = DateTime.SpecifyKind(from.Date.AddDays(1), DateTimeKind.Local).ToUniversalTime();
            var lunations = (dayEndUtc - ReferenceNewMoon).TotalDays / SynodicMonth - phaseFraction;
            var next = ReferenceNewMoon.AddDays((Math.Floor(lunations) + 1 + phaseFraction) * SynodicMonth);

            return next.ToLocalTime().Date;
        }
    }
}
