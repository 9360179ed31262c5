/*
 * Shows one item type's sales over the base's epoch range, one row per display size.
 * GenerateReport fetches the current ItemType's sales and hands them to SetSummary, which keeps
 * the raw list and builds the sorted rows. Changing the sort order runs SetSummary again on that
 * kept list without fetching.
 */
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
    /// The sales summary report: the sales of one item type in the dates received, one row per
    /// serving size, voided sales left out.
    /// </summary>
    [ExportViewModel("SalesSummaryReportViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SalesSummaryReportViewModel : DateRangeReportViewModel
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SalesSummaryReportViewModel));

        /// <summary>
        /// Starts empty, so picking a sort order before any fetch gives an empty table. It holds
        /// the raw list with voided sales included, and SetSummary filters them out each time.
        /// </summary>
        private List<ItemSale> _sales = new List<ItemSale>();
        private ObservableCollection<SalesSummaryReportItem> _salesSummaryReportItems;
        private ItemTypes _itemType;
        private SalesReportSortOrder _salesReportSortOrder;

        [ImportingConstructor]
        public SalesSummaryReportViewModel(IDashboardService dashboardService, IMediator mediator)
            : base(dashboardService, mediator)
        {
        }

        public ObservableCollection<SalesSummaryReportItem> SalesSummaryReportItems
        {
            get { return _salesSummaryReportItems; }
            set
            {
                _salesSummaryReportItems = value;
                OnPropertyChanged(() => SalesSummaryReportItems);
            }
        }

        /// <summary>
        /// Choosing another type gets its sales.
        /// </summary>
        public ItemTypes ItemType
        {
            get { return _itemType; }
            set
            {
                _itemType = value;
                OnPropertyChanged(() => ItemType);
                // Fetches only once a report end date has been set; before that, the type is just
                // stored for the next GenerateReport.
                if (ReportEndDate != default) GenerateReport();
            }
        }

        public SalesReportSortOrder SalesReportSortOrder
        {
            get { return _salesReportSortOrder; }
            set
            {
                _salesReportSortOrder = value;
                OnPropertyChanged(() => SalesReportSortOrder);
                SetSummary(_sales);
            }
        }

        protected override void GenerateReport()
        {
            GetFromEachStore<ItemSale>((companyId, locationId) => $"ItemSales/{companyId}/{locationId}/{ItemType}/{StartEpoch}/{EndEpoch}", SetSummary);
        }

        private void SetSummary(List<ItemSale> sales)
        {
            _sales = sales;
            // Size is taken from the first sale in each display-size group. Example: three
            // non-voided 16oz sales at 5 and one 32oz sale at 9 give a 16oz row with quantity 3
            // and price 15, and a 32oz row with quantity 1 and price 9.
            var rows = sales.Where(s => !s.Voided).GroupBy(s => s.DisplaySize).Select(g => new SalesSummaryReportItem
            {
                BeverageType = ItemType.ToString(),
                DisplaySize = g.Key,
                Size = g.First().Size,
                Quantity = g.Count(),
                Price = g.Sum(s => s.Price)
            });
            // Sorting by TotalSales puts the highest price total first; any other order sorts
            // ascending by display size.
            SalesSummaryReportItems = new ObservableCollection<SalesSummaryReportItem>(SalesReportSortOrder == SalesReportSortOrder.TotalSales
                ? rows.OrderByDescending(r => r.Price)
                : rows.OrderBy(r => r.DisplaySize));
        }
    }
}
