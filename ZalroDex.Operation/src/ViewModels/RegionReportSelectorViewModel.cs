/*
 * Lists a company's report regions and opens regional report windows. When a "getreportregion"
 * mediator message arrives, it asks the dashboard service for the current company's regions and
 * replaces the bound collection with the reply. Each report command creates and shows a report
 * window, then calls GetReportTimes. All report commands except the sales time comparison one also
 * broadcast the selected region on "selectreportregion".
 */
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.Reporting;
using ZalroDex.Common.Utilities;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Views.RegionalReports;
using ZalroDex.Services.ServiceInterfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels
{
    [ExportViewModel("RegionReportSelectorViewModel")]
    public partial class RegionReportSelectorViewModel : NotifyPropertyChangedBase
    {

        private readonly IDashboardService _dashboardService;
        private string _companyId;
        private readonly CurrentLocalState _currentLocalState;
        private ReportRegion _selectedReportRegion;
        private ObservableCollection<ReportRegion> _reportRegions;

        /// <summary>
        /// Registers the instance with the mediator so its message sinks receive messages, binds
        /// each command to its handler and sets default dates and times. The day window covers the
        /// whole current day: with today at 00:00, DayEndsTime is 00:00 plus one day minus one
        /// second, which is 23:59:59 of the same day.
        /// </summary>
        [ImportingConstructor]
        public RegionReportSelectorViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            _dashboardService = dashboardService;
            _mediator = mediator;
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();
            BeveragePerformanceReportsCommand = new DelegateCommand(BeveragePerformanceReports);

            LevelAccuracyReportCommand = new DelegateCommand(LevelAccuracyReport);
            InventoryReportCommand = new DelegateCommand(InventoryReport);
            SalesComparisonReportCommand = new DelegateCommand(SalesComparisonReport);
            SalesTimeComparisonReportCommand = new DelegateCommand(SalesTimeComparisonReport);
            SalesSummaryReportCommand = new DelegateCommand(SalesSummaryReport);

            TimePeriod = ReportTimePeriods.TheMonth;
            StartDate = DateTime.Now;
            EndDate = DateTime.Now;
            DayStartsTime = DateTime.Today;
            DayEndsTime = DateTime.Today.AddDays(1).AddSeconds(-1);
        }
        public DelegateCommand BeveragePerformanceReportsCommand { get; set; }
        public DelegateCommand SalesComparisonReportCommand { get; set; }
        public DelegateCommand SalesTimeComparisonReportCommand { get; set; }
        public DelegateCommand SalesSummaryReportCommand { get; set; }
        public DelegateCommand LevelAccuracyReportCommand { get; set; }
        public DelegateCommand InventoryReportCommand { get; set; }

        /// <summary>
        /// Raises a change notification on every set, even when the same region is assigned again.
        /// </summary>
        public ReportRegion SelectedReportRegion
        {
            get { return _selectedReportRegion; }
            set
            {
                _selectedReportRegion = value;
                OnPropertyChanged(() => SelectedReportRegion);
            }
        }

        /// <summary>
        /// Assigning a new collection raises a notification, so bound lists switch to the new
        /// instance.
        /// </summary>
        public ObservableCollection<ReportRegion> ReportRegions
        {
            get { return _reportRegions; }
            set
            {
                _reportRegions = value;
                OnPropertyChanged(() => ReportRegions);
            }
        }

        /// <summary>
        /// Reads the company id when the message arrives, so a company change between calls is
        /// picked up. For company id "C1" the request path is "ReportRegions/C1". The callback
        /// casts the reply to IEnumerable&lt;ReportRegion&gt;, so a reply of another type fails the
        /// cast.
        /// </summary>
        [MediatorMessageSink("getreportregion")]
        public void GetReportRegions()
        {
            _companyId = _currentLocalState.CurrentCompanyId;
            _dashboardService.CallDashboardGetMethod($"ReportRegions/{_companyId}", typeof(IEnumerable<ReportRegion>), o => SetReportRegionss((IEnumerable<ReportRegion>)o));
        }

        /// <summary>
        /// Copies the regions into a new collection and replaces the old one rather than updating
        /// it in place. A null sequence makes the ObservableCollection constructor throw.
        /// </summary>
        private void SetReportRegionss(IEnumerable<ReportRegion> reportRegions)
        {
            ReportRegions = new ObservableCollection<ReportRegion>(reportRegions);
        }

        private void BeveragePerformanceReports()
        {

            var reports = new BeveragePerformanceReportWindow();
            // Sends the currently selected region, which is null if none has been chosen, before
            // the window is shown.
            _mediator.NotifyColleagues("selectreportregion", SelectedReportRegion);
            reports.Show();
            GetReportTimes();
        }

        private void LevelAccuracyReport()
        {
            var reports = new LevelAccuracyReportingWindow();
            _mediator.NotifyColleagues("selectreportregion", SelectedReportRegion);
            reports.Show();
            GetReportTimes();
        }


        private void InventoryReport()
        {
            var reports = new InventoryReportingWindow();
            _mediator.NotifyColleagues("selectreportregion", SelectedReportRegion);
            reports.Show();
            GetReportTimes();
        }

        private void SalesComparisonReport()
        {
            var reports = new SalesComparisonReportWindow();
            _mediator.NotifyColleagues("selectreportregion", SelectedReportRegion);
            reports.Show();
            GetReportTimes();
        }

        private void SalesTimeComparisonReport()
        {
            var reports = new SalesTimeComparisonReportWindow();
            // Shows the window and refreshes the report times without sending a region message.
            reports.Show();
            GetReportTimes();
        }

        private void SalesSummaryReport()
        {
            var reports = new SalesSummaryReportWindow();
            reports.Show();
            // Here the region is broadcast after the window is shown rather than before.
            _mediator.NotifyColleagues("selectreportregion", SelectedReportRegion);
            GetReportTimes();
        }
    }
}
