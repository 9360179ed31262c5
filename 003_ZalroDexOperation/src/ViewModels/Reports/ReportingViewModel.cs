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
public class LevelAccuracyReportingViewModel : NotifyPropertyChangedBase
{
    private readonly IDashboardService _dashboardService;
    private readonly IMediator _mediator;
    private readonly CurrentLocalState _currentLocalState;
    private readonly string _locationId;
    private readonly string _companyId;
    private ReportTimePeriods _reportTimePeriod;
    private DateTime _reportStartDate;
    private DateTime _reportEndDate;
    private long _startDateEpoch;
    private long _endDateEpoch;
    private bool _reportCreated;

    private static readonly ILog Log = LogManager.GetLogger(typeof(LevelAccuracyReportingViewModel));

    private ObservableCollection<LevelAccuracyReportItem> _levelAccuracyReportItems;
    private ItemTypes _itemType;
    private bool _generatingReport;
    private string _reportYValue;

    private const double OutlierThreshold = 0.3;
    private const double Epsilon = 0.001;

    [ImportingConstructor]
    public LevelAccuracyReportingViewModel(IDashboardService dashboardService, IMediator mediator)
    {
        log4net.Config.XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));

        _dashboardService = dashboardService;
        _mediator = mediator;
        // This registration routes "selectreportdates" messages to GenerateReport.
        _mediator.Register(this);

        _currentLocalState = CurrentLocalState.GetCurrentLocalState();
        _locationId = _currentLocalState.StoreLocation.LocationId;
        _companyId = _currentLocalState.StoreLocation.CompanyId;

        AnalyzeCommand = new DelegateCommand(AnaylzeAccuracyData);
        AddToScheduleCommand = new DelegateCommand(AddToSchedule);
    }

    public DelegateCommand AnalyzeCommand { get; set; }

    public DelegateCommand AddToScheduleCommand { get; set; }

    public ObservableCollection<LevelAccuracyReportItem> LevelAccuracyReportItems
    {
        get => _levelAccuracyReportItems;
        set
        {
            _levelAccuracyReportItems = value;
            OnPropertyChanged(() => LevelAccuracyReportItems);
        }
    }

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
        report.reportRange.Value = $"{_reportStartDate:d} through {_reportEndDate:d}";

        var instanceReportSource = new InstanceReportSource
        {
            ReportDocument = report
        };

        var displayReport = new DisplayReportWindow();
        displayReport.ReportViewer1.ReportSource = instanceReportSource;
        displayReport.Show();
        GeneratingReport = false;
    }

    private void AddToSchedule()
    {
        try
        {
            var selectReportScheduleWindow = new SelectReportScheduleWindow();
            selectReportScheduleWindow.ReportSchedules = _currentLocalState.ReportSchedules;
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
                    _dashboardService.CallDashboardPostMethodSync("ReportSchedule", selectedSchedule);
                }
                catch (Exception ex)
                {
                    Log.Error("Error Saving Report Schedule", ex);
                }
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Proposes, for each serving name, an actual pour size that brings ounces consumed per keg
    /// closer to the keg size.
    /// </summary>
    private void AnaylzeAccuracyData()
    {
        //First remove all items that have greater than a 30% difference between ounces consumend and
        //keg size
        var anaylyzableItems = new List<LevelAccuracyReportItem>();

        foreach (var item in LevelAccuracyReportItems.GroupBy(la => la.ContainerId)
                     .Select(g => new { ContainerId = g.Key, OuncesConsumed = g.Sum(a => a.ActualSize * a.Count) }))
        {
            // Keg size comes from the container's first row, so all rows of one container are
            // taken to share it.
            var logItem = LevelAccuracyReportItems.First(la => la.ContainerId == item.ContainerId);
            var kegSize = logItem.KegSize;
            // A keg size of 1984 with 1700 consumed gives |1 - 0.857| = 0.143, under 0.3, so the
            // rows are kept. With 1300 consumed it gives 0.345, and the container is dropped.
            if (Math.Abs(1 - (item.OuncesConsumed / kegSize)) < OutlierThreshold)
            {
                anaylyzableItems.AddRange(
                    LevelAccuracyReportItems.Where(la => la.ContainerId == item.ContainerId));
            }
        }

        // There is one entry per DisplayName, largest DisplaySize first. The first matching row
        // supplies the starting actual and display sizes.
        var sizes = anaylyzableItems.DistinctBy(ai => ai.DisplayName).OrderByDescending(ai => ai.DisplaySize)
            .Select(ai => ai.DisplayName).ToList();
        var analysis = new List<LevelAnalysisItem>();

        foreach (var size in sizes)
        {
            bool targetSizeFound = false;

            var currentActualSize = anaylyzableItems.First(ai => ai.DisplayName == size).ActualSize;
            var displaySize = anaylyzableItems.First(ai => ai.DisplayName == size).DisplaySize;
            var currentTargetVariance = AverageVariance(size, currentActualSize, anaylyzableItems);
            // The first step is twice the gap to the nominal size: actual 15.5 against display 16
            // gives 1.0. If the two are equal the step is 0, the first test repeats the current
            // variance, and the current size is proposed unchanged.
            var sizeChange = Math.Abs(currentActualSize - displaySize) * 2.0;
            var targetActualSize = currentActualSize;
            var analysisItem = new LevelAnalysisItem
                { DisplayName = size, CurrentActualSize = currentActualSize, DisplaySize = displaySize };

            do
            {
                var testTarget = currentActualSize + sizeChange;
                var newTargetVariance = AverageVariance(size, testTarget, anaylyzableItems);
                var varianceDifference = currentTargetVariance - newTargetVariance;

                // The search ends only when a test size changes the average variance by less than
                // 0.001, and that test size becomes the proposal.
                if (Math.Abs(varianceDifference) < Epsilon)
                {
                    targetActualSize = testTarget;
                    targetSizeFound = true;
                }
                else if (varianceDifference > 0)
                {
                    // An improvement moves the base to the test size and halves the step.
                    currentTargetVariance = newTargetVariance;
                    sizeChange /= 2;
                    currentActualSize = testTarget;
                }
                else
                {
                    // After a worse result, the next test lands back on the last accepted size.
                    // Its variance equals currentTargetVariance, so the search ends there, and
                    // sizes are only ever tried above the start.
                    currentActualSize = currentActualSize - sizeChange;
                }
            } while (!targetSizeFound);

            analysisItem.ProposedActualSize = targetActualSize;
            analysis.Add(analysisItem);

        }
    }

    /// <summary>
    /// Returns the mean of |1 - ounces / keg size| over containers that pour displayName, with
    /// actualSize substituted for that name only. It returns -1 when no container pours it.
    /// </summary>
    private double AverageVariance(string displayName, double actualSize, List<LevelAccuracyReportItem> anaylyzableItems)
    {
        double ouncesPoured = 0;
        double currentVariance = 0;
        var currentWins = 0;
        var newWins = 0;

        foreach (var item in anaylyzableItems.GroupBy(la => la.ContainerId)
                     .Select(g => new
                     {
                         ContainerId = g.Key,
                         NewOuncesConsumed = g.Sum(a => (a.DisplayName == displayName ? actualSize : a.ActualSize) * a.Count),
                         OuncesConsumed = g.Sum(a => a.ActualSize * a.Count)
                     }))
        {
            if (anaylyzableItems.Any(la => la.ContainerId == item.ContainerId && la.DisplayName == displayName))
            {
                var kegSize = anaylyzableItems.First(la => la.ContainerId == item.ContainerId).KegSize;

                var variance = Math.Abs(1 - item.NewOuncesConsumed / kegSize);
                var currentVar = Math.Abs(1 - item.OuncesConsumed / kegSize);

                currentVariance += variance;

                if (variance <= currentVar)
                {
                    currentWins++;
                }
                else
                {
                    newWins++;
                }

             
                // This counts containers, which gives the divisor for the mean.
                ouncesPoured++;
            }
        }

        var averageVariance = ouncesPoured > 0 ? currentVariance / ouncesPoured : -1;
        
        return averageVariance;
    }
}

public class LevelAnalysisItem
{
    public string DisplayName { get; set; }
    public double DisplaySize { get; set; }

    public double CurrentActualSize { get; set; }
    
    public double ProposedActualSize { get; set; }
}
