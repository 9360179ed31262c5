/*
 * Builds a per-weekday chart of average sales by hour for the current store location. The
 * constructor reads the company and location IDs from local state and registers with the mediator.
 * The first "selectreportdates" message fixes the date range and starts the first report. After
 * that, each change to ItemType starts a new one. GenerateReport asks the dashboard service for
 * item sales and passes a callback to SetSalesData, which averages the sales, splits them into
 * seven weekday collections and clears the busy flag.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.Reporting;
using ZalroDex.Common.netfx.System;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using log4net.Config;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels.RegionalReports
{
    /// <summary>
    /// NonShared makes MEF create a new instance for each import, so every report view has its own
    /// dates, item type and collections.
    /// </summary>
    [ExportViewModel("RegionalSalesTimeComparisonReportViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SalesTimeComparisonReportViewModel : NotifyPropertyChangedBase
    {
        #region Fields

        readonly IDashboardService _dashboardService;
        /// <summary>
        /// Fixed at construction; both become path segments of every sales request.
        /// </summary>
        readonly string _locationId;
        readonly string _companyId;

        /// <summary>
        /// These stay DateTime.MinValue until the first date message arrives, and the ItemType
        /// setter treats that value as "no range chosen yet".
        /// </summary>
        DateTime _startDate;
        DateTime _endDate;
        /// <summary>
        /// Makes InitialGenerateReport act only once per instance.
        /// </summary>
        bool _reportCreated;

        /// <summary>
        /// These stay null until the first report arrives. SetSalesData replaces them whole instead
        /// of changing them in place, so only the setters' notifications tell bindings that the
        /// data changed.
        /// </summary>
        ObservableCollection<SalesTimeReportItem> _monSalesReportItems;
        ObservableCollection<SalesTimeReportItem> _tueSalesReportItems;
        ObservableCollection<SalesTimeReportItem> _wedSalesReportItems;
        ObservableCollection<SalesTimeReportItem> _thuSalesReportItems;
        ObservableCollection<SalesTimeReportItem> _friSalesReportItems;
        ObservableCollection<SalesTimeReportItem> _satSalesReportItems;
        ObservableCollection<SalesTimeReportItem> _sunSalesReportItems;
        ItemTypes _itemType;
        bool _generatingReport;
        string _reportYValue;

        #endregion

        private static readonly ILog Log = LogManager.GetLogger(typeof(SalesTimeComparisonReportViewModel));

        #region Constructor

        [ImportingConstructor]
        public SalesTimeComparisonReportViewModel(IDashboardService dashboardService,
                                                  IMediator mediator)
        {
            // A relative FileInfo path resolves against the process's current directory, not the
            // assembly's folder.
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));

            _dashboardService = dashboardService;
            // The MediatorMessageSink method below depends on this instance being registered with
            // the mediator.
            mediator.Register(this);

            var currentLocalState = LocalState.CurrentLocalState.GetCurrentLocalState();
            _locationId = currentLocalState.StoreLocation.LocationId;
            _companyId = currentLocalState.StoreLocation.CompanyId;

            // Goes through the setter, but both dates are still MinValue here, so this only raises
            // the change notification and requests no report.
            ItemType = ItemTypes.Tap;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Each weekday property is reassigned on every report, and its setter raises the
        /// notification that makes a bound series redraw.
        /// </summary>
        public ObservableCollection<SalesTimeReportItem> MonSalesReportItems
        {
            get => _monSalesReportItems;
            set
            {
                _monSalesReportItems = value;
                OnPropertyChanged(() => MonSalesReportItems);
            }
        }

        public ObservableCollection<SalesTimeReportItem> TueSalesReportItems
        {
            get => _tueSalesReportItems;
            set
            {
                _tueSalesReportItems = value;
                OnPropertyChanged(() => TueSalesReportItems);
            }
        }

        public ObservableCollection<SalesTimeReportItem> WedSalesReportItems
        {
            get => _wedSalesReportItems;
            set
            {
                _wedSalesReportItems = value;
                OnPropertyChanged(() => WedSalesReportItems);
            }
        }

        public ObservableCollection<SalesTimeReportItem> ThuSalesReportItems
        {
            get => _thuSalesReportItems;
            set
            {
                _thuSalesReportItems = value;
                OnPropertyChanged(() => ThuSalesReportItems);
            }
        }

        public ObservableCollection<SalesTimeReportItem> FriSalesReportItems
        {
            get => _friSalesReportItems;
            set
            {
                _friSalesReportItems = value;
                OnPropertyChanged(() => FriSalesReportItems);
            }
        }

        public ObservableCollection<SalesTimeReportItem> SatSalesReportItems
        {
            get => _satSalesReportItems;
            set
            {
                _satSalesReportItems = value;
                OnPropertyChanged(() => SatSalesReportItems);
            }
        }

        public ObservableCollection<SalesTimeReportItem> SunSalesReportItems
        {
            get => _sunSalesReportItems;
            set
            {
                _sunSalesReportItems = value;
                OnPropertyChanged(() => SunSalesReportItems);
            }
        }

        /// <summary>
        /// Every assignment starts a new request once dates exist, even when the value is the same
        /// as before.
        /// </summary>
        public ItemTypes ItemType
        {
            get => _itemType;
            set
            {
                _itemType = value;
                OnPropertyChanged(() => ItemType);
                // Until the first date message, changing the item type only updates the property.
                if (_startDate != DateTime.MinValue && _endDate != DateTime.MinValue)
                    GenerateReport();
            }
        }

        /// <summary>
        /// True from the moment a request is sent until SetSalesData has filled all seven
        /// collections.
        /// </summary>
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

        #endregion

        #region Messages

        /// <summary>
        /// Only Item2 and Item3 are used; the ReportTimePeriods value in Item1 is ignored.
        /// </summary>
        [MediatorMessageSink("selectreportdates", ParameterType = typeof(Tuple<ReportTimePeriods, DateTime, DateTime>))]
        public void InitialGenerateReport(Tuple<ReportTimePeriods, DateTime, DateTime> reportDates)
        {
            // Any later date messages are dropped, so after the first report only ItemType can
            // trigger a new one.
            if (!_reportCreated)
            {
                _startDate = reportDates.Item2;
                _endDate = reportDates.Item3;
                _reportCreated = true;
                GenerateReport();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds the path from company, location, the item type's enum name (for example "Tap")
        /// and both dates, converted to UTC before ToEpochTime. The service's response is cast to
        /// IEnumerable&lt;ItemSale&gt; and handed to SetSalesData through the callback.
        /// </summary>
        void GenerateReport()
        {
            GeneratingReport = true;
            _dashboardService.CallDashboardGetMethod(
                $"ItemSales/{_companyId}/{_locationId}/{ItemType}/{_startDate.ToUniversalTime().ToEpochTime()}/{_endDate.ToUniversalTime().ToEpochTime()}",
                typeof(System.Collections.Generic.IEnumerable<ItemSale>),
                o => SetSalesData((System.Collections.Generic.IEnumerable<ItemSale>)o),
                "");
        }

        /// <summary>
        /// Builds every hour of every weekday in one pass, then filters that list seven times.
        /// Count is an average too: for example, three sales across two distinct dates give 1.5.
        /// HourLabel formats the hour on a fixed date with "htt", so hour 17 becomes "5PM" under a
        /// culture whose PM designator is "PM".
        /// </summary>
        void SetSalesData(System.Collections.Generic.IEnumerable<ItemSale> sales)
        {
            // Groups by local weekday and local hour, then averages over only the distinct local
            // dates that had a sale in that hour. Example: if 5PM on two of three Mondays had
            // sales totalling 60, Sales is 60 / 2 = 30, not 20. Voided sales add 0 to Sales but
            // still count toward Count. Each weekday's hours are in hour order, as the chart's
            // categories are.
            var itemSales = sales.GroupBy(s => new {s.DateSold.ToLocalTime().Date.DayOfWeek, s.DateSold.ToLocalTime().Hour})
                .Select(days => new SalesTimeReportItem
                {
                    DayOfWeek = days.Key.DayOfWeek,
                    Hour = days.Key.Hour,
                    HourLabel = new DateTime(2000, 1, 1, days.Key.Hour, 0, 0).ToString("htt"),
                    Sales = days.Sum(d => d.Voided ? 0d : d.Price) / days.Select(d => d.DateSold.ToLocalTime().Date).Distinct().Count(),
                    Count = (double)days.Count() / days.Select(d => d.DateSold.ToLocalTime().Date).Distinct().Count()
                }).OrderBy(si => si.Hour).ToList();

            // A weekday with no sales gets an empty collection, not null. Hours with no sales have
            // no item at all rather than a zero, so a day's series can skip hours.
            MonSalesReportItems =
                new ObservableCollection<SalesTimeReportItem>(itemSales.Where(si => si.DayOfWeek == DayOfWeek.Monday));

            TueSalesReportItems =
                new ObservableCollection<SalesTimeReportItem>(itemSales.Where(si => si.DayOfWeek == DayOfWeek.Tuesday));

            WedSalesReportItems =
                new ObservableCollection<SalesTimeReportItem>(itemSales.Where(si => si.DayOfWeek == DayOfWeek.Wednesday));

            ThuSalesReportItems =
                new ObservableCollection<SalesTimeReportItem>(itemSales.Where(si => si.DayOfWeek == DayOfWeek.Thursday));

            FriSalesReportItems =
                new ObservableCollection<SalesTimeReportItem>(itemSales.Where(si => si.DayOfWeek == DayOfWeek.Friday));

            SatSalesReportItems =
                new ObservableCollection<SalesTimeReportItem>(itemSales.Where(si => si.DayOfWeek == DayOfWeek.Saturday));

            SunSalesReportItems =
                new ObservableCollection<SalesTimeReportItem>(itemSales.Where(si => si.DayOfWeek == DayOfWeek.Sunday));

            // Cleared only after all seven collections have been replaced, so the busy indicator
            // covers the whole update.
            GeneratingReport = false;
        }
        #endregion
    }
}
