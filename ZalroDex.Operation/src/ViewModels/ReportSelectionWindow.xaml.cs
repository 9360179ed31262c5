/*
 * Backs a report menu in which each command posts a screen-usage entry through the dashboard
 * service and then opens one report window. Nine of the ten commands then call GetReportTimes. It
 * reads the shared period, custom dates and business-day hours at that moment, turns them into one
 * start/end pair, and sends it through the mediator. The scheduled-reports command skips the date
 * calculation and sends a "getreportschedulelist" message instead. The bound properties are state
 * the view edits before a command runs, and each command uses their values at the time it is
 * invoked.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using ZalroDex.Common.Utilities;
using ZalroDex.Services.ServiceInterfaces;
using WPF.MVVMFramework;
using WPF.MVVMFramework.Common;
using System.ComponentModel.Composition;
using Telerik.Windows.Controls;
using WPF.MVVMFramework.Services.Contracts;

namespace ZalroDex.Operation.ViewModels
{
    /// <summary>
    /// The string given here is the key the view model is exported under, so any view that looks it
    /// up must use exactly the same text.
    /// </summary>
    [WPF.MVVMFramework.ViewModelLocator.ExportViewModel("ReportSelectorViewModel")]
    public class ReportSelectorViewModel : NotifyPropertyChangedBase
    {
        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        /// <summary>
        /// Fetched once in the constructor; it is used only to build the screen-usage log entries
        /// that the commands post.
        /// </summary>
        private readonly LocalState.CurrentLocalState _currentLocalState;
        private Common.Models.Reporting.ReportTimePeriods _timePeriod;
        private DateTime _startDate;
        private DateTime _endDate;
        private bool _isCustomDate;
        /// <summary>
        /// Only the time-of-day parts of these two fields are read when dates are built; their
        /// calendar dates are ignored.
        /// </summary>
        private DateTime _dayStartsTime;
        private DateTime _dayEndsTime;

        [ImportingConstructor]
        public ReportSelectorViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            _dashboardService = dashboardService;
            // The flag is set before any command exists, so every screen-usage post made by this
            // view model happens with admin mode already on.
            _dashboardService.IsAdminMode = true;
            _mediator = mediator;
            _currentLocalState = LocalState.CurrentLocalState.GetCurrentLocalState();
           
            ScheduledReportsCommand = new DelegateCommand(ScheduledReports);
            BeveragePerformanceReportsCommand = new DelegateCommand(BeveragePerformanceReports);
            MenuItemHistoryReportCommand = new DelegateCommand(MenuItemHistoryReport);
            LevelAccuracyReportCommand = new DelegateCommand(LevelAccuracyReport);
            InventoryReportCommand = new DelegateCommand(InventoryReport);
            InventoryMovementReportCommand = new DelegateCommand(InventoryMovementReport);
            SalesComparisonReportCommand = new DelegateCommand(SalesComparisonReport);
            SalesTimeComparisonReportCommand = new DelegateCommand(SalesTimeComparisonReport);
            SalesSummaryReportCommand = new DelegateCommand(SalesSummaryReport);
            TrendingBeveragesReportCommand = new DelegateCommand(TrendingBeveragesReport);

            // Assigning through the property rather than the field also runs the setter's
            // IsCustomDate logic, which leaves IsCustomDate false because TheMonth is not Custom.
            TimePeriod = Common.Models.Reporting.ReportTimePeriods.TheMonth;
            // StartDate and EndDate matter only for the Custom period, and GetReportTimes keeps
            // only their date parts.
            StartDate = DateTime.Now;
            EndDate = DateTime.Now;
            DayStartsTime = DateTime.Today;
            // Today plus one day minus one second is 23:59:59. With the 00:00 start above, the end
            // is not earlier than the start, so there is no next-day shift. Yesterday therefore
            // spans 00:00:00 to 23:59:59 of one day.
            DayEndsTime = DateTime.Today.AddDays(1).AddSeconds(-1);

        }

        /// <summary>
        /// The command properties are plain auto-properties that raise no change notification, so
        /// replacing one after the view has bound to it would not reach the view.
        /// </summary>
        public DelegateCommand ScheduledReportsCommand { get; set; }

        public DelegateCommand BeveragePerformanceReportsCommand { get; set; }

        public DelegateCommand SalesComparisonReportCommand { get; set; }

        public DelegateCommand SalesTimeComparisonReportCommand { get; set; }

        public DelegateCommand TrendingBeveragesReportCommand { get; set; }

        public DelegateCommand MenuItemHistoryReportCommand { get; set; }

        public DelegateCommand SalesSummaryReportCommand { get; set; }

        public DelegateCommand LevelAccuracyReportCommand { get; set; }

        public DelegateCommand InventoryReportCommand { get; set; }

        public DelegateCommand InventoryMovementReportCommand { get; set; }

        public Common.Models.Reporting.ReportTimePeriods TimePeriod
        {
            get { return _timePeriod; }
            set
            {
                _timePeriod = value;
                OnPropertyChanged(() => TimePeriod);
                // IsCustomDate is derived here whenever the period changes. It is true only for
                // Custom.
                IsCustomDate = _timePeriod == Common.Models.Reporting.ReportTimePeriods.Custom ? true : false;
            }
        }

        public DateTime StartDate
        {
            get { return _startDate; }
            set
            {
                // The setters do not compare old and new values, so every assignment raises a
                // change notification even when the value is the same.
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
            get
            {
                return _dayStartsTime;
            }
            set
            {
                _dayStartsTime = value;
                OnPropertyChanged(() => DayStartsTime);
            }
        }

        public DateTime DayEndsTime
        {
            get
            {
                return _dayEndsTime;
            }
            set
            {
                _dayEndsTime = value;
                OnPropertyChanged(() => DayEndsTime);
            }
        }

        /// <summary>
        /// This command differs from the others. It sends "getreportschedulelist" after creating
        /// its window but before showing it, and it does not call GetReportTimes.
        /// </summary>
        private void ScheduledReports()
        {
            var log = _currentLocalState.CreateScreenUsageLogEntry("Scheduled Reports List");
            _dashboardService.CallDashboardPostMethod("ScreenUsage", log);

            var reportListWindow = new Operation.Views.ScheduledReportListWindow();
            _mediator.NotifyColleagues("getreportschedulelist");
            reportListWindow.Show();
        }

        /// <summary>
        /// The nine report commands all follow the same three steps: post a usage entry, open the
        /// window, then broadcast the date range.
        /// </summary>
        private void BeveragePerformanceReports()
        {
            var log = _currentLocalState.CreateScreenUsageLogEntry("Beverage Performance Report");
            _dashboardService.CallDashboardPostMethod("ScreenUsage", log);

            var bevPerformanceReportingWindow = new Operation.Views.Reports.BeveragePerformanceReportWindow();
            bevPerformanceReportingWindow.Show();
            // The date broadcast comes after Show. The range is computed from the property values
            // as they stand at the moment of the click.
            GetReportTimes();
        }

        private void LevelAccuracyReport()
        {
            var log = _currentLocalState.CreateScreenUsageLogEntry("Level Accuracy Report");
            _dashboardService.CallDashboardPostMethod("ScreenUsage", log);

            var levelAccuracyReportingWindow = new Operation.Views.Reports.LevelAccuracyReportingWindow();
            levelAccuracyReportingWindow.Show();
            GetReportTimes();
        }

        private void InventoryReport()
        {
            var log = _currentLocalState.CreateScreenUsageLogEntry("Inventory Report");
            _dashboardService.CallDashboardPostMethod("ScreenUsage", log);

            var inventoryReportingWindow = new Operation.Views.Reports.InventoryReportingWindow();
            inventoryReportingWindow.Show();
            // Same order as the other report commands: the new inventory window is already open
            // when the date message is sent.
            GetReportTimes();
        }

        private void InventoryMovementReport()
        {
            var log = _currentLocalState.CreateScreenUsageLogEntry("Inventory Movement Report");
            _dashboardService.CallDashboardPostMethod("ScreenUsage", log);

            var inventoryMovementReportingWindow = new Operation.Views.Reports.InventoryMovementReportingWindow();
            inventoryMovementReportingWindow.Show();
            GetReportTimes();
        }

        private void MenuItemHistoryReport()
        {
            var log = _currentLocalState.CreateScreenUsageLogEntry("Menu History Report");
            _dashboardService.CallDashboardPostMethod("ScreenUsage", log);

            var menuItemHistoricReportingWindow = new Operation.Views.Reports.MenuItemHistoryReportWindow();
            menuItemHistoricReportingWindow.Show();
            // The logged label and the window class differ only in wording; the date range is
            // computed the same way as for every other report.
            GetReportTimes();
        }

        private void SalesComparisonReport()
        {
            var log = _currentLocalState.CreateScreenUsageLogEntry("Sales Comparison Report");
            _dashboardService.CallDashboardPostMethod("ScreenUsage", log);

            var salesComparisonReportingWindow = new Operation.Views.Reports.SalesComparisonReportWindow();
            salesComparisonReportingWindow.Show();
            GetReportTimes();
        }

        private void SalesTimeComparisonReport()
        {
            var log = _currentLocalState.CreateScreenUsageLogEntry("Sales Time Comparison Report");
            _dashboardService.CallDashboardPostMethod("ScreenUsage", log);

            var salesTimeComparisonReportingWindow = new Operation.Views.Reports.SalesTimeComparisonReportWindow();
            salesTimeComparisonReportingWindow.Show();
            GetReportTimes();
        }

        private void SalesSummaryReport()
        {
            var log = _currentLocalState.CreateScreenUsageLogEntry("Sales Summary Report");
            _dashboardService.CallDashboardPostMethod("ScreenUsage", log);

            var salesSumamaryReportingWindow = new Operation.Views.Reports.SalesSummaryReportWindow();
            salesSumamaryReportingWindow.Show();
            GetReportTimes();
        }

        private void TrendingBeveragesReport()
        {
            var log = _currentLocalState.CreateScreenUsageLogEntry("Trending Beverages Report");
            _dashboardService.CallDashboardPostMethod("ScreenUsage", log);

            var trendBevReportingWindow = new Operation.Views.Reports.TrendingBeveragesReportWindow();
            trendBevReportingWindow.Show();
            // Last of the report commands, built exactly like the others, so a new report added
            // here should keep the log, show, dates order.
            GetReportTimes();
        }

        /// <summary>
        /// Turns the selected period and the business-day hours into one start/end pair and
        /// broadcasts it as "selectreportdates". Every period except Custom is measured from
        /// the current date at the time of the call.
        /// </summary>
        private void GetReportTimes()
        {
            DateTime dateStart, dateEnd;
            // DayOfWeek counts Sunday as 0, and adding 6 modulo 7 makes Monday 0 and Sunday 6. On
            // a Wednesday, (3 + 6) % 7 = 2, so that week's Monday is two days back.
            int daysSinceMonday = ((int)DateTime.Now.DayOfWeek + 6) % 7;

            // Each case picks a start date and an end date, then adds the business-day start time
            // to the first and the end time to the second. The end also gains one day when the end
            // time falls before the start time.
            switch (TimePeriod)
            {
                case Common.Models.Reporting.ReportTimePeriods.Yesterday:
                    // Adding TimeOfDay.TotalSeconds to a midnight date copies the time of day onto
                    // it. For example, a 16:00 start adds 57,600 seconds.
                    dateStart = DateTime.Today.AddDays(-1).AddSeconds(DayStartsTime.TimeOfDay.TotalSeconds);
                    // A business day whose end time is earlier than its start time runs past
                    // midnight, so the end moves to the following calendar day. With a start of
                    // 16:00 and an end of 02:00, yesterday's window runs from 16:00 yesterday to
                    // 02:00 today. The comparison uses the times of day alone.
                    dateEnd = DateTime.Today.AddDays(-1).AddSeconds(DayEndsTime.TimeOfDay.TotalSeconds).AddDays(DayEndsTime.TimeOfDay < DayStartsTime.TimeOfDay ? 1 : 0);
                    break;
                case Common.Models.Reporting.ReportTimePeriods.TheWeek:
                    // On a Wednesday with 00:00 to 23:59:59 hours, the range runs from Monday
                    // 00:00 to Wednesday 23:59:59.
                    dateStart = DateTime.Today.AddDays(-daysSinceMonday).AddSeconds(DayStartsTime.TimeOfDay.TotalSeconds);
                    dateEnd = DateTime.Today.AddSeconds(DayEndsTime.TimeOfDay.TotalSeconds).AddDays(DayEndsTime.TimeOfDay < DayStartsTime.TimeOfDay ? 1 : 0);
                    break;
                case Common.Models.Reporting.ReportTimePeriods.TheMonth:
                    dateStart = DateTime.Today.StartOfMonth().AddSeconds(DayStartsTime.TimeOfDay.TotalSeconds);
                    dateEnd = DateTime.Today.AddSeconds(DayEndsTime.TimeOfDay.TotalSeconds).AddDays(DayEndsTime.TimeOfDay < DayStartsTime.TimeOfDay ? 1 : 0);
                    break;
                case Common.Models.Reporting.ReportTimePeriods.TheYear:
                    // The start is January 1 of the current year, and the end is today's
                    // business-day end.
                    dateStart = new DateTime(DateTime.Now.Year, 1, 1).AddSeconds(DayStartsTime.TimeOfDay.TotalSeconds);
                    dateEnd = DateTime.Today.AddSeconds(DayEndsTime.TimeOfDay.TotalSeconds).AddDays(DayEndsTime.TimeOfDay < DayStartsTime.TimeOfDay ? 1 : 0);
                    break;
                case Common.Models.Reporting.ReportTimePeriods.LastWeek:
                    // Offsetting by 7 plus the days since Monday reaches the previous week's
                    // Monday, and 1 plus the days since Monday reaches the previous Sunday. On a
                    // Wednesday that means today minus 9 through today minus 3.
                    dateStart = DateTime.Today.AddDays(-7 - daysSinceMonday).AddSeconds(DayStartsTime.TimeOfDay.TotalSeconds);
                    dateEnd = DateTime.Today.AddDays(-1 - daysSinceMonday).AddSeconds(DayEndsTime.TimeOfDay.TotalSeconds).AddDays(DayEndsTime.TimeOfDay < DayStartsTime.TimeOfDay ? 1 : 0);
                    break;
                case Common.Models.Reporting.ReportTimePeriods.LastMonth:
                    // AddMonths clamps to the last valid day, so March 31 becomes the end of
                    // February, which is still inside the previous month that the helpers work on.
                    dateStart = DateTime.Today.AddMonths(-1).StartOfMonth().AddSeconds(DayStartsTime.TimeOfDay.TotalSeconds);
                    dateEnd = DateTime.Today.AddMonths(-1).EndOfMonth().AddSeconds(DayEndsTime.TimeOfDay.TotalSeconds).AddDays(DayEndsTime.TimeOfDay < DayStartsTime.TimeOfDay ? 1 : 0);
                    break;
                case Common.Models.Reporting.ReportTimePeriods.LastYear:
                    // Both ends are built from fixed month and day values in the previous calendar
                    // year, so the range covers January 1 through December 31 of that year.
                    dateStart = new DateTime(DateTime.Now.Year - 1, 1, 1).AddSeconds(DayStartsTime.TimeOfDay.TotalSeconds);
                    dateEnd = new DateTime(DateTime.Now.Year - 1, 12, 31).AddSeconds(DayEndsTime.TimeOfDay.TotalSeconds).AddDays(DayEndsTime.TimeOfDay < DayStartsTime.TimeOfDay ? 1 : 0);
                    break;
                case Common.Models.Reporting.ReportTimePeriods.Forever:
                    // The start is a fixed January 1, 2000, plus the day start time, and the end
                    // is today's business-day end.
                    dateStart = new DateTime(2000, 1, 1).AddSeconds(DayStartsTime.TimeOfDay.TotalSeconds);
                    dateEnd = DateTime.Today.AddSeconds(DayEndsTime.TimeOfDay.TotalSeconds).AddDays(DayEndsTime.TimeOfDay < DayStartsTime.TimeOfDay ? 1 : 0);
                    break;
                case Common.Models.Reporting.ReportTimePeriods.Custom:
                    // Only the dates of the user-chosen StartDate and EndDate are used, and their
                    // times are replaced by the business-day hours.
                    dateStart = StartDate.Date.AddSeconds(DayStartsTime.TimeOfDay.TotalSeconds);
                    dateEnd = EndDate.Date.AddSeconds(DayEndsTime.TimeOfDay.TotalSeconds).AddDays(DayEndsTime.TimeOfDay < DayStartsTime.TimeOfDay ? 1 : 0);
                    break;
                default:
                    // Any period value not listed above gets the single business day that starts
                    // today.
                    dateStart = DateTime.Today.AddSeconds(DayStartsTime.TimeOfDay.TotalSeconds);
                    dateEnd = DateTime.Today.AddSeconds(DayEndsTime.TimeOfDay.TotalSeconds).AddDays(DayEndsTime.TimeOfDay < DayStartsTime.TimeOfDay ? 1 : 0);
                    break;
            }

            // The period travels in the same tuple as the computed start and end, so a listener on
            // "selectreportdates" receives all three values in one message.
            _mediator.NotifyColleagues("selectreportdates", new Tuple<Common.Models.Reporting.ReportTimePeriods, DateTime, DateTime>(TimePeriod, dateStart, dateEnd));
        }
    }
}
