/*
 * Holds the report period and the business-day hours, and turns them into a start and end time.
 * GetReportTimes picks the days from TimePeriod. It adds the time of day of DayStartsTime to the
 * first day and that of DayEndsTime to the last, then sends period, start and end as
 * "selectreportdates". Only the time-of-day parts of DayStartsTime and DayEndsTime count. Only the
 * date parts of StartDate and EndDate count, and those two are used only for Custom. Weeks start
 * on Monday.
 */
using System;
using ZalroDex.Common.Models.Reporting;
using ZalroDex.Common.Utilities;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.Contracts;

namespace ZalroDex.Operation.ViewModels
{
    /// <summary>
    /// The period and business-day hours of the regional report selector and the date range they
    /// give (no WPF types, so the tests build it).
    /// </summary>
    public partial class RegionReportSelectorViewModel : NotifyPropertyChangedBase
    {
        private readonly IMediator _mediator;
        private ReportTimePeriods _timePeriod;
        private DateTime _startDate;
        private DateTime _endDate;
        private bool _isCustomDate;
        private DateTime _dayStartsTime;
        private DateTime _dayEndsTime;

        public ReportTimePeriods TimePeriod
        {
            get { return _timePeriod; }
            set
            {
                _timePeriod = value;
                OnPropertyChanged(() => TimePeriod);
                // IsCustomDate always follows TimePeriod. It is true only for Custom, so
                // it must not be set on its own.
                IsCustomDate = _timePeriod == ReportTimePeriods.Custom;
            }
        }


        public DateTime StartDate
        {
            get { return _startDate; }
            set
            {
                _startDate = value;
                OnPropertyChanged(() => StartDate);
            }
        }
        public DateTime EndDate
        {
            get { return _endDate; }
            set
            {
                _endDate = value;
                OnPropertyChanged(() => EndDate);
            }
        }
        public bool IsCustomDate
        {
            get { return _isCustomDate; }
            set
            {
                _isCustomDate = value;
                OnPropertyChanged(() => IsCustomDate);
            }
        }
        public DateTime DayStartsTime
        {
            get { return _dayStartsTime; }
            set
            {
                _dayStartsTime = value;
                OnPropertyChanged(() => DayStartsTime);
            }
        }

        public DateTime DayEndsTime
        {
            get { return _dayEndsTime; }
            set
            {
                _dayEndsTime = value;
                OnPropertyChanged(() => DayEndsTime);
            }
        }

        /// <summary>
        /// Reads the clock on each call, so the same period gives a new range as days pass; the
        /// range is not stored, only sent.
        /// </summary>
        internal void GetReportTimes()
        {
            DateTime startDate;
            DateTime endDate;
            // Days back to this week's Monday: Sunday (0) gives 6, Monday (1) gives 0, Wednesday
            // (3) gives 2.
            var daysSinceMonday = ((int)DateTime.Now.DayOfWeek + 6) % 7;

            switch (TimePeriod)
            {
                case ReportTimePeriods.Yesterday:
                    // Adding the start time as seconds keeps fractions: 16:30 adds 59400 seconds.
                    // When both times are equal no day is added, so with both at 00:00 Yesterday
                    // starts and ends at the same instant.
                    startDate = DateTime.Today.AddDays(-1).AddSeconds(DayStartsTime.TimeOfDay.TotalSeconds);
                    // When DayEndsTime is earlier than DayStartsTime, the end moves to the next
                    // day so a trading day past midnight stays whole. With start 16:00 and end
                    // 02:00, Yesterday runs from yesterday 16:00 to today 02:00. The check
                    // compares the times of day alone, and every case repeats it.
                    endDate = DateTime.Today.AddDays(-1)
                        .AddSeconds(DayEndsTime.TimeOfDay.TotalSeconds).AddDays(DayEndsTime.TimeOfDay < DayStartsTime.TimeOfDay ? 1 : 0);
                    break;
                case ReportTimePeriods.TheWeek:
                    // This week runs from Monday's start to today's business-day end; on a Monday
                    // both fall on today.
                    startDate = DateTime.Today.AddDays(-daysSinceMonday)
                        .AddSeconds(DayStartsTime.TimeOfDay.TotalSeconds);
                    endDate = DateTime.Today
                        .AddSeconds(DayEndsTime.TimeOfDay.TotalSeconds).AddDays(DayEndsTime.TimeOfDay < DayStartsTime.TimeOfDay ? 1 : 0);
                    break;
                case ReportTimePeriods.TheMonth:
                    // StartOfMonth and EndOfMonth come from the shared date utilities; the time of
                    // day is added to whatever date they return.
                    startDate = DateTime.Today.StartOfMonth().AddSeconds(DayStartsTime.TimeOfDay.TotalSeconds);
                    endDate = DateTime.Today
                        .AddSeconds(DayEndsTime.TimeOfDay.TotalSeconds).AddDays(DayEndsTime.TimeOfDay < DayStartsTime.TimeOfDay ? 1 : 0);
                    break;
                case ReportTimePeriods.TheYear:
                    // Runs from 1 January of the current year, taken from DateTime.Now, through
                    // today.
                    startDate = new DateTime(DateTime.Now.Year, 1, 1).AddSeconds(DayStartsTime.TimeOfDay.TotalSeconds);
                    endDate = DateTime.Today
                        .AddSeconds(DayEndsTime.TimeOfDay.TotalSeconds).AddDays(DayEndsTime.TimeOfDay < DayStartsTime.TimeOfDay ? 1 : 0);
                    break;
                case ReportTimePeriods.LastWeek:
                    // The last Monday-to-Sunday week. On a Wednesday (daysSinceMonday 2) it starts
                    // 9 days back on Monday and ends 3 days back on Sunday.
                    startDate = DateTime.Today.AddDays(-7 - daysSinceMonday)
                        .AddSeconds(DayStartsTime.TimeOfDay.TotalSeconds);
                    endDate = DateTime.Today.AddDays(-1 - daysSinceMonday)
                        .AddSeconds(DayEndsTime.TimeOfDay.TotalSeconds).AddDays(DayEndsTime.TimeOfDay < DayStartsTime.TimeOfDay ? 1 : 0);
                    break;
                case ReportTimePeriods.LastMonth:
                    // Both ends are taken from the same date one month back.
                    startDate = DateTime.Today.AddMonths(-1).StartOfMonth()
                        .AddSeconds(DayStartsTime.TimeOfDay.TotalSeconds);
                    endDate = DateTime.Today.AddMonths(-1).EndOfMonth()
                        .AddSeconds(DayEndsTime.TimeOfDay.TotalSeconds).AddDays(DayEndsTime.TimeOfDay < DayStartsTime.TimeOfDay ? 1 : 0);
                    break;
                case ReportTimePeriods.LastYear:
                    // The whole previous calendar year, 1 January to 31 December, with the end
                    // moved into the following 1 January when the business day ends after
                    // midnight.
                    startDate = new DateTime(DateTime.Now.Year - 1, 1, 1)
                        .AddSeconds(DayStartsTime.TimeOfDay.TotalSeconds);
                    endDate = new DateTime(DateTime.Now.Year - 1, 12, 31)
                        .AddSeconds(DayEndsTime.TimeOfDay.TotalSeconds).AddDays(DayEndsTime.TimeOfDay < DayStartsTime.TimeOfDay ? 1 : 0);
                    break;
                case ReportTimePeriods.Forever:
                    // Forever starts at a fixed 1 January 2000, not at the first recorded data.
                    startDate = new DateTime(2000, 1, 1).AddSeconds(DayStartsTime.TimeOfDay.TotalSeconds);
                    endDate = DateTime.Today
                        .AddSeconds(DayEndsTime.TimeOfDay.TotalSeconds).AddDays(DayEndsTime.TimeOfDay < DayStartsTime.TimeOfDay ? 1 : 0);
                    break;
                case ReportTimePeriods.Custom:
                    // Only the calendar dates of StartDate and EndDate are used; whatever times
                    // they carry are replaced by the business-day hours.
                    startDate = StartDate.Date.AddSeconds(DayStartsTime.TimeOfDay.TotalSeconds);
                    endDate = EndDate.Date
                        .AddSeconds(DayEndsTime.TimeOfDay.TotalSeconds).AddDays(DayEndsTime.TimeOfDay < DayStartsTime.TimeOfDay ? 1 : 0);
                    break;
                default:
                    // Any other period gives today's business day.
                    startDate = DateTime.Today.AddSeconds(DayStartsTime.TimeOfDay.TotalSeconds);
                    endDate = DateTime.Today
                        .AddSeconds(DayEndsTime.TimeOfDay.TotalSeconds).AddDays(DayEndsTime.TimeOfDay < DayStartsTime.TimeOfDay ? 1 : 0);
                    break;
            }

            // Sent as period, start and end, in that order.
            _mediator.NotifyColleagues("selectreportdates", new Tuple<ReportTimePeriods, DateTime, DateTime>(TimePeriod, startDate, endDate));
        }
    }
}
