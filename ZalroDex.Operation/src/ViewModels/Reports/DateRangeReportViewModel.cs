using System;
using System.Collections.Generic;
using System.Linq;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.Reporting;
using ZalroDex.Common.netfx.System;
using ZalroDex.Operation.LocalState;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;

namespace ZalroDex.Operation.ViewModels.Reports
{
    /// <summary>
    /// What the report windows that the report selectors open share: the date range they are sent
    /// ("selectreportdates"; only the first one counts, the mediator broadcasts to every open
    /// report), the region a regional report is sent ("selectreportregion") and the stores whose
    /// data a report gets: the current store, or each store of the region.
    /// </summary>
    public abstract class DateRangeReportViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(DateRangeReportViewModel));

        protected readonly IDashboardService _dashboardService;
        protected readonly IMediator _mediator;
        protected readonly CurrentLocalState _currentLocalState;
        private ReportRegion _reportRegion;
        private bool _reportCreated;
        private bool _generatingReport;

        protected DateRangeReportViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            _dashboardService = dashboardService;
            _mediator = mediator;
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();
        }

        /// <summary>
        /// True for the regional twin of a report: it covers the stores of the region it is sent.
        /// </summary>
        protected bool ForRegion { get; set; }

        public DateTime ReportStartDate { get; private set; }

        public DateTime ReportEndDate { get; private set; }

        public bool GeneratingReport
        {
            get { return _generatingReport; }
            set
            {
                _generatingReport = value;
                OnPropertyChanged(() => GeneratingReport);
            }
        }

        protected long StartEpoch => ReportStartDate.ToUniversalTime().ToEpochTime();

        protected long EndEpoch => ReportEndDate.ToUniversalTime().ToEpochTime();

        [MediatorMessageSink("selectreportregion", ParameterType = typeof(ReportRegion))]
        public void SelectReportRegion(ReportRegion region)
        {
            if (!_reportCreated)
                _reportRegion = region;
        }

        [MediatorMessageSink("selectreportdates", ParameterType = typeof(Tuple<ReportTimePeriods, DateTime, DateTime>))]
        public void SelectReportDates(Tuple<ReportTimePeriods, DateTime, DateTime> reportDates)
        {
            if (_reportCreated) return;

            _reportCreated = true;
            ReportStartDate = reportDates.Item2;
            ReportEndDate = reportDates.Item3;
            GenerateReport();
        }

        /// <summary>
        /// Gets the report's data for the dates received.
        /// </summary>
        protected abstract void GenerateReport();

        /// <summary>
        /// Calls path(companyId, locationId) for each store the report covers and hands all the rows
        /// received so far to setData after each answer.
        /// </summary>
        protected void GetFromEachStore<T>(Func<string, string, string> path, Action<List<T>> setData)
        {
            var stores = ForRegion
                ? (_reportRegion?.IncludedLocations ?? new List<string>()).Select(l => Tuple.Create(_reportRegion.CompanyId, l)).ToList()
                : new List<Tuple<string, string>> { Tuple.Create(_currentLocalState.StoreLocation.CompanyId, _currentLocalState.StoreLocation.LocationId) };
            var rows = new List<T>();
            var waiting = stores.Count;
            GeneratingReport = waiting > 0;
            Log.Debug($"Getting report data from {waiting} store(s)");

            foreach (var store in stores)
            {
                _dashboardService.CallDashboardGetMethod(path(store.Item1, store.Item2), typeof(IEnumerable<T>), o =>
                {
                    rows.AddRange((IEnumerable<T>)o ?? Enumerable.Empty<T>());
                    setData(rows);
                    GeneratingReport = --waiting > 0;
                }, "");
            }
        }
    }
}
