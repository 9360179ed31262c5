/*
 * Reports the kegs among the tap analytics rows for the dates received. After each store answers,
 * SetInventory gets the cumulative rows and keeps only Keg product details. It sorts them by full
 * beverage name and recomputes the keg price total and the deposit total, so in a regional report
 * the figures grow as stores respond.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using ZalroDex.Common.Models;
using ZalroDex.Operation.Utilities;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels.Reports
{
    /// <summary>
    /// The inventory report: the kegs on tap in the dates received, with what they cost and the
    /// deposits they hold.
    /// </summary>
    [ExportViewModel("InventoryReportViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class InventoryReportViewModel : DateRangeReportViewModel
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(InventoryReportViewModel));

        private ObservableCollection<MenuItem> _inventoryItems;
        private double _totalKegValue;
        private double _totalDeposits;

        [ImportingConstructor]
        public InventoryReportViewModel(IDashboardService dashboardService, IMediator mediator)
            : base(dashboardService, mediator)
        {
        }

        public ObservableCollection<MenuItem> InventoryItems
        {
            get { return _inventoryItems; }
            set
            {
                _inventoryItems = value;
                OnPropertyChanged(() => InventoryItems);
            }
        }

        public double TotalKegValue
        {
            get { return _totalKegValue; }
            set
            {
                _totalKegValue = value;
                OnPropertyChanged(() => TotalKegValue);
            }
        }

        public double TotalDeposits
        {
            get { return _totalDeposits; }
            set
            {
                _totalDeposits = value;
                OnPropertyChanged(() => TotalDeposits);
            }
        }

        protected override void GenerateReport()
        {
            GetFromEachStore<MenuItem>((companyId, locationId) => $"MenuItemAnalytics/{companyId}/{locationId}/Tap/{StartEpoch}/{EndEpoch}", SetInventory);
        }

        private void SetInventory(List<MenuItem> menuItems)
        {
            // Bottles and any other non-keg details are dropped before listing and totaling.
            var kegs = menuItems.Where(mi => mi.MenuItemProductDetail is Keg).ToList();
            InventoryItems = new ObservableCollection<MenuItem>(kegs.OrderBy(mi => mi.MenuItemProductDetail.FullBeverageName));
            // A keg without a price counts as 0. Example: prices 120, none and 80 total 200.
            TotalKegValue = kegs.Sum(mi => mi.MenuItemProductDetail.KegPrice ?? 0);
            // Deposits are totaled by the shared Aggregates helper over the same keg list as the
            // value.
            TotalDeposits = Aggregates.TotalDeposits<MenuItem>(kegs);
        }
    }
}
