/*
 * Builds a daily sales comparison of taps and bottles. GenerateReport asks for each of the two
 * item types' sales over the base's epoch range. Every response goes to SetSales, which stores
 * that type's non-voided sales in a shared dictionary. It then rebuilds both bound outputs from
 * everything received so far: one row per type with its per-day totals, and a summary across the
 * pooled days. A type's response replaces its earlier list, so the report fills in as each type
 * arrives.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.Reporting;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels.Reports
{
    /// <summary>
    /// The sales comparison report: the daily sales of each item type in the dates received, side
    /// by side, and a summary of their total. Voided sales are left out.
    /// </summary>
    [ExportViewModel("SalesComparisonReportViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SalesComparisonReportViewModel : DateRangeReportViewModel
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SalesComparisonReportViewModel));

        /// <summary>
        /// Non-voided sales per item type, kept between responses so that a rebuild after a later
        /// type still includes the earlier type's rows and totals.
        /// </summary>
        private readonly Dictionary<ItemTypes, List<ItemSale>> _sales = new Dictionary<ItemTypes, List<ItemSale>>();
        private ObservableCollection<SalesComparisonReportItem> _salesComparisonReportItems;
        private SalesComparisonReportDetails _salesComparisonReportDetails;
        private ObservableCollection<WeatherStatus> _weatherStatus;
        private bool _beverageColorMode;

        [ImportingConstructor]
        public SalesComparisonReportViewModel(IDashboardService dashboardService, IMediator mediator)
            : base(dashboardService, mediator)
        {
        }

        public ObservableCollection<SalesComparisonReportItem> SalesComparisonReportItems
        {
            get { return _salesComparisonReportItems; }
            set
            {
                _salesComparisonReportItems = value;
                OnPropertyChanged(() => SalesComparisonReportItems);
            }
        }

        public SalesComparisonReportDetails SalesComparisonReportDetails
        {
            get { return _salesComparisonReportDetails; }
            set
            {
                _salesComparisonReportDetails = value;
                OnPropertyChanged(() => SalesComparisonReportDetails);
            }
        }

        /// <summary>
        /// The temperatures shown beside the sales; no call of the program gets them, so none are
        /// shown.
        /// </summary>
        public ObservableCollection<WeatherStatus> WeatherStatus
        {
            get { return _weatherStatus; }
            set
            {
                _weatherStatus = value;
                OnPropertyChanged(() => WeatherStatus);
            }
        }

        public bool BeverageColorMode
        {
            get { return _beverageColorMode; }
            set
            {
                _beverageColorMode = value;
                OnPropertyChanged(() => BeverageColorMode);
            }
        }

        protected override void GenerateReport()
        {
            // The foreach variable is fresh on each pass, so each callback files its sales under
            // its own type.
            foreach (var itemType in new[] { ItemTypes.Tap, ItemTypes.BottleDisplay })
            {
                GetFromEachStore<ItemSale>((companyId, locationId) => $"ItemSales/{companyId}/{locationId}/{itemType}/{StartEpoch}/{EndEpoch}",
                    sales => SetSales(itemType, sales));
            }
        }

        private void SetSales(ItemTypes itemType, List<ItemSale> sales)
        {
            _sales[itemType] = sales.Where(s => !s.Voided).ToList();

            // Days are the local calendar dates of DateSold after ToLocalTime, in ascending order;
            // a day with no sales of that type has no detail entry.
            SalesComparisonReportItems = new ObservableCollection<SalesComparisonReportItem>(_sales.Select(type => new SalesComparisonReportItem
            {
                BeverageName = type.Key.ToString(),
                BeverageType = type.Key.ToString(),
                SalesComparisionReportDetails = type.Value.GroupBy(s => s.DateSold.ToLocalTime().Date).OrderBy(day => day.Key)
                    .Select(day => new SalesComparisonReportItem.SalesComparisionReportDetail { TimePeriod = day.Key, Sales = day.Sum(s => s.Price), Count = day.Count() })
                    .ToList()
            }));

            // Both types' sales are pooled per local day before totalling. Example: tap 100 and
            // bottles 20 on one day, and tap 50 on the next, give days of 120 and 50, a total of
            // 170, an average of 85 and a peak of 120 on the first day.
            var days = _sales.Values.SelectMany(s => s).GroupBy(s => s.DateSold.ToLocalTime().Date)
                .Select(day => new { Date = day.Key, Sales = day.Sum(s => s.Price) }).ToList();
            // OrderByDescending is stable, so a tie keeps the day that comes first among the
            // pooled groups; with no sales the peak is null, and so are PeakSales and
            // PeakSalesDate.
            var peak = days.OrderByDescending(day => day.Sales).FirstOrDefault();
            // The average is over days that had sales, not over every day in the range; it is 0
            // rather than letting Average throw on an empty list.
            SalesComparisonReportDetails = new SalesComparisonReportDetails
            {
                DateRange = $"{ReportStartDate:d} - {ReportEndDate:d}",
                TotalSales = days.Sum(day => day.Sales),
                AverageSales = days.Count > 0 ? days.Average(day => day.Sales) : 0,
                PeakSales = peak?.Sales,
                PeakSalesDate = peak?.Date
            };
        }
    }
}
