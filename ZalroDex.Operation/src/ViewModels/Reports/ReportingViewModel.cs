/*
 * Shows a level accuracy report for the current venue and lets the user add that report to a venue
 * schedule. The constructor registers with the mediator, so the first "selectreportdates" message
 * turns the chosen dates into epoch values and requests report items from the dashboard service.
 * The service callback builds a Telerik report from those items and opens it in a viewer window.
 * GeneratingReport is true from the request until that callback runs. Scheduling reads schedules
 * cached in the shared local state, loading them when none are cached, and posts the chosen
 * schedule with a new detail for this report.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows;
using ZalroDex.Common.Models.Reporting;
using ZalroDex.Common.netfx.System;
using ZalroDex.Operation.Controls;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Views;
using ZalroDex.Operation.Views.Reports;
using ZalroDex.Operations.ReportDefinitions;
using ZalroDex.Services.ServiceInterfaces;
using ExportUIElement;
using log4net;
using MoreLinq;
using Telerik.Reporting;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels.Reports;

/// <summary>
/// Holds sales comparison figures for one date range; the peak values are nullable, so a range can
/// carry totals and averages without a peak.
/// </summary>
public class SalesComparisonReportDetails
{
    public string DateRange { get; set; }
    public double TotalSales { get; set; }
    public double AverageSales { get; set; }
    public double? PeakSales { get; set; }
    public DateTime? PeakSalesDate { get; set; }
}

/// <summary>
/// NonShared creation gives each import its own instance, so the one-report guard in GenerateReport
/// applies per instance.
/// </summary>
[ExportViewModel("LevelAccuracyReportingViewModel")]
[PartCreationPolicy(CreationPolicy.NonShared)]
public partial class LevelAccuracyReportingViewModel : NotifyPropertyChangedBase
{
    private readonly IDashboardService _dashboardService;
    private readonly IMediator _mediator;
    private readonly CurrentLocalState _currentLocalState;
    private readonly string _locationId;
    private readonly string _companyId;
    /// <summary>
    /// The period and dates from the one handled date selection; the callback uses the dates for
    /// the range label, and AddToSchedule reuses the period.
    /// </summary>
    private ReportTimePeriods _reportTimePeriod;
    private DateTime _reportStartDate;
    private DateTime _reportEndDate;
    private long _startDateEpoch;
    private long _endDateEpoch;
    /// <summary>
    /// One-way latch: GenerateReport sets it and nothing clears it.
    /// </summary>
    private bool _reportCreated;

    private static readonly ILog Log = LogManager.GetLogger(typeof(LevelAccuracyReportingViewModel));

    private ItemTypes _itemType;
    private bool _generatingReport;
    private string _reportYValue;

    [ImportingConstructor]
    public LevelAccuracyReportingViewModel(IDashboardService dashboardService, IMediator mediator)
    {
        // The relative file name resolves against the process's current directory, and every new
        // instance loads the log4net configuration again.
        log4net.Config.XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));

        _dashboardService = dashboardService;
        _mediator = mediator;
        // This registration routes "selectreportdates" messages to GenerateReport.
        _mediator.Register(this);

        // The location and company ids are copied once here, so a later change of store location
        // in the local state does not reach an existing instance.
        _currentLocalState = CurrentLocalState.GetCurrentLocalState();
        _locationId = _currentLocalState.StoreLocation.LocationId;
        _companyId = _currentLocalState.StoreLocation.CompanyId;

        AnalyzeCommand = new DelegateCommand(AnaylzeAccuracyData);
        AddToScheduleCommand = new DelegateCommand(AddToSchedule);
    }

    public DelegateCommand AnalyzeCommand { get; set; }

    public DelegateCommand AddToScheduleCommand { get; set; }

    public ItemTypes ItemType
    {
        get => _itemType;
        set
        {
            _itemType = value;
            OnPropertyChanged(() => ItemType);
        }
    }

    public bool GeneratingReport
    {
        get => _generatingReport;
        set
        {
            _generatingReport = value;
            OnPropertyChanged(() => GeneratingReport);
        }
    }

    public string ReportYValue
    {
        get => _reportYValue;
        set
        {
            _reportYValue = value;
            OnPropertyChanged(() => ReportYValue);
        }
    }

    /// <summary>
    /// Only the first date selection is acted on. _reportCreated stays true for the life of this
    /// instance, so later messages are ignored.
    /// </summary>
    [MediatorMessageSink("selectreportdates", ParameterType = typeof(Tuple<ReportTimePeriods, DateTime, DateTime>))]
    public void GenerateReport(
        Tuple<ReportTimePeriods, DateTime, DateTime> reportDates)
    {
        if (!_reportCreated)
        {
            _reportTimePeriod = reportDates.Item1;
            _reportStartDate = reportDates.Item2;
            _reportEndDate = reportDates.Item3;

            // Dates go to UTC first, so the epoch values do not depend on the local time zone
            // offset.
            _startDateEpoch = _reportStartDate.ToUniversalTime().ToEpochTime();
            _endDateEpoch = _reportEndDate.ToUniversalTime().ToEpochTime();

            _reportCreated = true;
            GeneratingReport = true;

            // The route nests company, location, start and end in that order; for company "c1" and
            // location "l7" it begins "KegLevelAccuracy/c1/l7/". The callback casts the untyped
            // result back to the requested item type.
            _dashboardService.CallDashboardGetMethod($"KegLevelAccuracy/{_companyId}/{_locationId}/{_startDateEpoch}/{_endDateEpoch}",
                typeof(IEnumerable<LevelAccuracyReportItem>),
                o => { SetLevelAccuracyItems((IEnumerable<LevelAccuracyReportItem>)o); }, "");
        }
    }

    /// <summary>
    /// This runs as the service callback, and GeneratingReport is cleared only here.
    /// </summary>
    private void SetLevelAccuracyItems(IEnumerable<LevelAccuracyReportItem> levelAccuracyReportItems)
    {
        LevelAccuracyReportItems = new ObservableCollection<LevelAccuracyReportItem>(levelAccuracyReportItems);
        var report = new LevelAccuracyReportDefinition();
        report.objectDataSource.DataSource = _levelAccuracyReportItems;
        report.pictureBox1.Value = _currentLocalState.StoreLocation.BarLogoUrl;
        // The "d" format uses the current culture's short date pattern for both ends of the range.
        report.reportRange.Value = $"{_reportStartDate:d} through {_reportEndDate:d}";

        var instanceReportSource = new InstanceReportSource
        {
            ReportDocument = report
        };

        var displayReport = new DisplayReportWindow();
        displayReport.ReportViewer1.ReportSource = instanceReportSource;
        // Show is not modal, so GeneratingReport is cleared as soon as the window opens, not when
        // it closes.
        displayReport.Show();
        GeneratingReport = false;
    }

    private void AddToSchedule()
    {
        // Any exception from loading schedules or from the dialog reaches the outer catch, which
        // does nothing, so the command ends without a report or log entry.
        try
        {
            // The venue's schedules, loaded here unless the scheduled reports list has loaded them.
            if (_currentLocalState.ReportSchedules == null)
            {
                // The sync call blocks until the schedules arrive; storing them in the shared
                // local state lets later calls, here and elsewhere, skip the load.
                _dashboardService.CallDashboardGetMethodSync($"ReportSchedule/{_companyId}/{_locationId}", typeof(IEnumerable<ReportSchedule>),
                    o => _currentLocalState.ReportSchedules = new ObservableCollection<ReportSchedule>((IEnumerable<ReportSchedule>)o));
            }
            var selectReportScheduleWindow = new SelectReportScheduleWindow();
            selectReportScheduleWindow.ReportSchedules = _currentLocalState.ReportSchedules;
            // ShowDialog returns a nullable bool, and only an explicit true adds the detail;
            // cancelling or closing the window leaves the schedule unchanged.
            if (selectReportScheduleWindow.ShowDialog() == true)
            {
                var selectedSchedule = selectReportScheduleWindow.SelectedReportSchedule;

                // The period comes from the last generated report; before any report it is the
                // enum default.
                var reportScheduleDetail = new ReportScheduleDetail
                {
                    ReportName = "Level Accuracy",
                    UsesReportViewer = true,
                    ReportTimePeriod = _reportTimePeriod,
                    RegionalReport = false,
                    ReportParameters = new Dictionary<string, string>()
                };

                // The detail is added to the cached schedule before posting, so a failed post is
                // logged while the in-memory schedule still holds the new detail.
                selectedSchedule.ReportDetails.Add(reportScheduleDetail);
                try
                {
                    // The whole selected schedule is posted, including any detail added earlier.
                    _dashboardService.CallDashboardPostMethodSync("ReportSchedule", selectedSchedule);
                }
                catch (Exception ex)
                {
                    // A failed post is logged and not rethrown, so the outer catch never sees it
                    // and the user gets no message.
                    Log.Error("Error Saving Report Schedule", ex);
                }
            }
        }
        catch (Exception)
        {
        }
    }
}
