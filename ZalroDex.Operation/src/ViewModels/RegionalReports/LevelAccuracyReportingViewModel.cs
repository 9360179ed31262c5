/*
 * Builds and shows a regional keg level accuracy report from mediator messages. A region message
 * stores the region id, and the first date range message sends one dashboard request whose URL
 * path carries that id and the start and end epochs. The asynchronous callback wraps the result in
 * an observable collection, binds it to a Telerik report definition and opens it in a report
 * window. The region message has to arrive before the dates message, or the region segment of the
 * URL is empty. Separate analysis methods look, for each display name, for an actual pour size
 * that brings consumed ounces closer to keg size.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.Reporting;
using ZalroDex.Common.netfx.System;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.ViewModels.Reports;
using ZalroDex.Operation.Views.Reports;
using ZalroDex.Operations.ReportDefinitions;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using MoreLinq;
using Telerik.Reporting;
using Telerik.Windows.Controls;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels.RegionalReports
{
    /// <summary>
    /// NonShared gives each import its own instance, so the one-report guard in GenerateReport
    /// applies per instance.
    /// </summary>
    [ExportViewModel("RegionalLevelAccuracyReportingViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class LevelAccuracyReportingViewModel : NotifyPropertyChangedBase
    {
        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
        private string _regionId;
        private List<ItemSale> _itemSales;
        private List<MenuItem> _menuItems;
        private List<KegLossEvent> _kegLossEvents;
        private DateTime _reportStartDate;
        private DateTime _reportEndDate;
        private long _startDateEpoch;
        private long _endDateEpoch;
        private bool _reportCreated;
        private ObservableCollection<LevelAccuracyReportItem> _levelAccuracyReportItems;
        private ItemTypes _itemType;
        private bool _generatingReport;
        private String _reportYValue;
        /// <summary>
        /// Containers whose consumed total differs from keg size by 30% or more are left out of the
        /// analysis.
        /// </summary>
        private const double OutlierThreshold = 0.3;
        /// <summary>
        /// The size search stops once a trial changes the average variance by less than this.
        /// </summary>
        private const double Epsilon = 0.001;


        [ImportingConstructor]
        public LevelAccuracyReportingViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            // The relative path resolves against the process's current directory.
            FileInfo fileInfo = new FileInfo("ZalroDex.Operation.exe.log4net");
            log4net.Config.XmlConfigurator.Configure(fileInfo);
            _dashboardService = dashboardService;
            _mediator = mediator;
            // Registration lets the mediator deliver messages to the methods marked as message
            // sinks.
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();
        }

        private static readonly ILog Log = LogManager.GetLogger(typeof(LevelAccuracyReportingViewModel));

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

        [MediatorMessageSink("selectreportregion", ParameterType = typeof(ReportRegion))]
        public void GotoRegion(ReportRegion region)
        {
            // A null region clears the id.
            _regionId = region?.Id;
        }

        [MediatorMessageSink("selectreportdates", ParameterType = typeof(Tuple<ReportTimePeriods, DateTime, DateTime>))]
        public void GenerateReport(Tuple<ReportTimePeriods, DateTime, DateTime> reportDates)
        {
            // Only the first date message builds a report, and later ones are ignored by this
            // instance.
            if (_reportCreated) return;

            _reportStartDate = reportDates.Item2;
            _reportEndDate = reportDates.Item3;
            // Local dates are converted to UTC before the epoch values for the URL are taken.
            _startDateEpoch = _reportStartDate.ToUniversalTime().ToEpochTime();
            _endDateEpoch = _reportEndDate.ToUniversalTime().ToEpochTime();
            _reportCreated = true;
            GeneratingReport = true;
            // The dynamic cast binds SetLevelAccuracyItems at run time, so a result that is not an
            // IEnumerable of LevelAccuracyReportItem throws there. GeneratingReport stays true
            // until the callback finishes.
            _dashboardService.CallDashboardGetMethod($"RegionKegLevelAccuracy/{_regionId}/{_startDateEpoch}/{_endDateEpoch}", typeof(IEnumerable<LevelAccuracyReportItem>), o => SetLevelAccuracyItems((dynamic)o), "");
        }

        private void SetLevelAccuracyItems(IEnumerable<LevelAccuracyReportItem> levelAccuracyReportItems)
        {
            // take in the data and create a report and display it
            LevelAccuracyReportItems = new ObservableCollection<LevelAccuracyReportItem>(levelAccuracyReportItems);
            // The report reads from the collection assigned just above, and the range text uses
            // the short date pattern.
            var levelAccuracyReportDefinition = new LevelAccuracyReportDefinition
            {
                objectDataSource = { DataSource = _levelAccuracyReportItems },
                pictureBox1 = { Value = _currentLocalState.StoreLocation.BarLogoUrl },
                reportRange = { Value = string.Format("{0:d} through {1:d}", _reportStartDate, _reportEndDate) }
            };
            var reportSource = new InstanceReportSource {ReportDocument = levelAccuracyReportDefinition};
            var displayReportWindow = new DisplayReportWindow
            {
                ReportViewer1 =
                {
                    ReportSource = reportSource
                }
            };
            // Show is non-modal, so the busy flag clears as soon as the window opens.
            displayReportWindow.Show();
            GeneratingReport = false;
        }

        /// <summary>
        /// For each container, consumed ounces are the sum of ActualSize times Count. For example,
        /// with a keg of 1984, 1700 consumed gives 0.143 and is kept, while 1200 gives 0.395 and is
        /// dropped.
        /// </summary>
        private void AnaylzeAccuracyData()
        {
            var anaylyzableItems = new List<LevelAccuracyReportItem>();
            foreach (var item in LevelAccuracyReportItems.GroupBy(la => la.ContainerId).Select(g => new { ContainerId = g.Key, OuncesConsumed = g.Sum(a => a.ActualSize * a.Count) }))
            {
                var refItem = LevelAccuracyReportItems.First(la => la.ContainerId == item.ContainerId);
                var ks = refItem.KegSize;
                if (Math.Abs(1 - (item.OuncesConsumed / ks)) < OutlierThreshold)
                {
                    anaylyzableItems.AddRange(LevelAccuracyReportItems.Where(la => la.ContainerId == item.ContainerId));
                }

            }

            // MoreLinq DistinctBy keeps the first row for each display name. Sorting by
            // DisplaySize puts the largest pours first.
            var displaySizes = anaylyzableItems.DistinctBy(ai => ai.DisplayName).OrderByDescending(ai => ai.DisplaySize).Select(ai => ai.DisplayName).ToList();
            var analysisItems = new List<Reports.LevelAnalysisItem>();
            foreach (var size in displaySizes)
            {
                var found = false;
                // The first matching row's ActualSize is the starting point of the search.
                var currentActualSize = anaylyzableItems.First(ai => ai.DisplayName == size).ActualSize;
                var displaySize = anaylyzableItems.First(ai => ai.DisplayName == size).DisplaySize;

                // init analysis item
                var averageVariance = AverageVariance(size, currentActualSize, anaylyzableItems);
                // The first step is twice the gap between the actual and display sizes, so actual
                // 14 and display 16 give a step of 4. Equal sizes give a step of 0, and then the
                // first trial repeats the current size and ends the loop at once.
                var delta = Math.Abs(currentActualSize - displaySize)*2;
                var savedActualSize = currentActualSize;
                var analysisItem = new Reports.LevelAnalysisItem
                {
                    DisplayName = size,
                    CurrentActualSize = currentActualSize,
                    DisplaySize = displaySize
                };
                // Each trial steps upward. An improvement moves to the trial and halves the step.
                // A worse result drops the current size by one step, so the next trial lands back
                // on the previous position, and its variance matches the stored one, which ends
                // the loop there.
                do
                {
                    var testActualSize = currentActualSize + delta;
                    var testAverageVariance = AverageVariance(size, testActualSize, anaylyzableItems);
                    var varianceDelta = averageVariance - testAverageVariance;

                    if (Math.Abs(varianceDelta) < Epsilon)
                    {
                        savedActualSize = testActualSize;
                        found = true;
                    }
                    else if (varianceDelta > 0)
                    {
                        averageVariance = testAverageVariance;
                        delta = delta / 2;
                        currentActualSize = testActualSize;
                    }
                    else
                    {
                        currentActualSize -= delta;
                    }
                }
                while (!found);

                analysisItem.ProposedActualSize = savedActualSize;
                analysisItems.Add(analysisItem);
            }
        }

        /// <summary>
        /// Finds the mean of |1 - consumed/kegSize| over the containers that serve displayName,
        /// with actualSize used for that name's rows. It returns -1 when no container serves the
        /// name.
        /// </summary>
        private double AverageVariance(string displayName, double actualSize, List<LevelAccuracyReportItem> anaylyzableItems)
        {
            double total = 0;
            double sum = 0;
            int count = 0, devFromMax = 0;
            // Each container's total is summed twice: once with the trial size for rows of this
            // name, and once with the recorded sizes.
            foreach (var item in anaylyzableItems.GroupBy(la => la.ContainerId).Select(g => new { ContainerId = g.Key, NewOuncesConsumed = g.Sum(a => (a.DisplayName == displayName ? actualSize : a.ActualSize) * a.Count), OuncesConsumed = g.Sum(a => a.ActualSize * a.Count) }))
            {
                // Containers without this display name are unaffected by the trial size, so they
                // are skipped.
                if (anaylyzableItems.Any(ai => ai.ContainerId == item.ContainerId && ai.DisplayName == displayName))
                {
                    var ks = anaylyzableItems.First(la => la.ContainerId == item.ContainerId).KegSize;
                    // Example: keg 1984, 100 pours at 16 plus 10 at 20 give 1800 and a difference
                    // of 0.093. Trying 17 gives 1900 and 0.042.
                    var difference = Math.Abs((1 - ((item.NewOuncesConsumed / ks))));
                    var lastDifference = Math.Abs((1 - ((item.OuncesConsumed / ks))));
                    sum += difference;
                    // This tallies whether the trial size did no worse than the recorded size for
                    // this container.
                    if(difference <= lastDifference) ++count;
                    else ++devFromMax;
                    total++;
                }
            }
            var result = total > 0 ? sum / total : -1;
            return result;
        }
    }

    /// <summary>
    /// Holds one sizing proposal per display name: the current and proposed actual sizes next to
    /// the nominal display size.
    /// </summary>
    public class LevelAnalysisItem
    {
        public string DisplayName { get; set; }
        public double DisplaySize { get; set; }
        public double CurrentActualSize { get; set; }
        public double ProposedActualSize { get; set; }
    }
}
