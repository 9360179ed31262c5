/*
 * Lists the current kegs from the shared local state as taps. Picking a tap fetches every sale of
 * that keg's product, while picking a date only refilters the held sales, with no new fetch.
 * SetSales takes the chosen local day, splits it into unvoided and voided lists in sale-time
 * order, and totals the unvoided sales per DisplaySize. Delete and void act on CurrentSale through
 * synchronous dashboard calls and then update the held sales.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using ZalroDex.Common.Models;
using ZalroDex.Operation.LocalState;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using log4net.Config;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;
using MenuItem = ZalroDex.Common.Models.MenuItem;

namespace ZalroDex.Operation.ViewModels
{
    /// <summary>
    /// The sales of the keg on one tap on one day: the sales, the voided ones, a total per pour
    /// size, and deleting or voiding a sale. The delete command takes no parameter and removes the
    /// current sale, so the window runs it once per selected row.
    /// </summary>
    [ExportViewModel("ManageSalesViewModel")]
    public class ManageSalesViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ManageSalesViewModel));

        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
        private MenuItem _selectedTap;
        private DateTime _selectedDate;
        /// <summary>
        /// Every fetched sale of the selected keg's product, across all days. It starts empty so
        /// that SetSales works even before any fetch.
        /// </summary>
        private List<ItemSale> _allSales = new List<ItemSale>();
        private ObservableCollection<ItemSale> _sales;
        private ObservableCollection<ItemSale> _voidedSales;
        private List<SalesAggregate> _salesAggregates;
        private ItemSale _currentSale;

        [ImportingConstructor]
        public ManageSalesViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
            _dashboardService = dashboardService;
            _mediator = mediator;
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            // The taps are a snapshot taken at construction, so kegs put on later are not listed;
            // a null CurrentKegs gives an empty list.
            Taps = (_currentLocalState.CurrentKegs ?? Enumerable.Empty<MenuItem>()).ToList();
            // The field is set directly, so SetSales does not run during construction, and the
            // lists stay null until a tap is picked.
            _selectedDate = DateTime.Today;
            DeleteSaleCommand = new DelegateCommand(DeleteSale);
            VoidSaleCommand = new DelegateCommand(VoidSale);
        }

        public DelegateCommand DeleteSaleCommand { get; set; }
        public DelegateCommand VoidSaleCommand { get; set; }

        /// <summary>
        /// The kegs on tap; a sale belongs to the keg's product.
        /// </summary>
        public List<MenuItem> Taps { get; private set; }

        public MenuItem SelectedTap
        {
            get { return _selectedTap; }
            set
            {
                _selectedTap = value;
                OnPropertyChanged(() => SelectedTap);
                // Each tap change fetches again; for a null tap or one with no product, GetSales
                // returns early and the lists keep what they showed.
                GetSales();
            }
        }

        public DateTime SelectedDate
        {
            get { return _selectedDate; }
            set
            {
                _selectedDate = value;
                OnPropertyChanged(() => SelectedDate);
                // A date change only refilters _allSales, with no server call.
                SetSales();
            }
        }

        public ObservableCollection<ItemSale> Sales
        {
            get { return _sales; }
            set
            {
                _sales = value;
                OnPropertyChanged(() => Sales);
            }
        }

        public ObservableCollection<ItemSale> VoidedSales
        {
            get { return _voidedSales; }
            set
            {
                _voidedSales = value;
                OnPropertyChanged(() => VoidedSales);
            }
        }

        public List<SalesAggregate> SalesAggregates
        {
            get { return _salesAggregates; }
            set
            {
                _salesAggregates = value;
                OnPropertyChanged(() => SalesAggregates);
            }
        }

        public ItemSale CurrentSale
        {
            get { return _currentSale; }
            set
            {
                _currentSale = value;
                OnPropertyChanged(() => CurrentSale);
            }
        }

        private void GetSales()
        {
            if (SelectedTap?.MenuItemProductDetail == null)
            {
                return;
            }

            _dashboardService.CallDashboardGetMethod($"ItemSales/{SelectedTap.MenuItemProductDetail.Id}", typeof(IEnumerable<ItemSale>),
                o =>
                {
                    // A null result becomes an empty list, which clears all three views through
                    // SetSales.
                    _allSales = ((IEnumerable<ItemSale>)o ?? Enumerable.Empty<ItemSale>()).ToList();
                    SetSales();
                }, "");
        }

        /// <summary>
        /// Sales are stamped in UTC; the day is the local day picked.
        /// </summary>
        private void SetSales()
        {
            // The conversion matters near midnight: for example, a sale stamped 03:00 UTC falls on
            // the previous day for a computer five hours behind UTC. The ordering is by the
            // stamped time.
            var daySales = _allSales.Where(s => s.DateSold.ToLocalTime().Date == SelectedDate.Date).OrderBy(s => s.DateSold).ToList();
            Sales = new ObservableCollection<ItemSale>(daySales.Where(s => !s.Voided));
            VoidedSales = new ObservableCollection<ItemSale>(daySales.Where(s => s.Voided));
            // Only unvoided sales are totalled. For example, three "16 oz" sales at 6.0 each give
            // Count 3 and Total 18.0. Groups appear in the order their first sale occurs.
            SalesAggregates = Sales.GroupBy(s => s.DisplaySize)
                .Select(g => new SalesAggregate { DisplaySize = g.Key, Count = g.Count(), Total = g.Sum(s => s.Price) })
                .ToList();
        }

        private void DeleteSale()
        {
            if (CurrentSale == null)
            {
                return;
            }

            try
            {
                // The server delete comes first, and the held lists change only if it does not
                // throw.
                _dashboardService.CallDashboardDeleteMethodSync($"ItemSale/{CurrentSale.Id}", null);
                _allSales.Remove(CurrentSale);
                Sales.Remove(CurrentSale);
            }
            catch (Exception ex)
            {
                Log.Error("Error Deleting Sale", ex);
                MessageBox.Show("Error Deleting Sale: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void VoidSale()
        {
            if (CurrentSale == null)
            {
                return;
            }

            try
            {
                // The flag is set on the held object, which is also what gets posted; SetSales
                // then moves the sale to VoidedSales and drops it from the totals.
                CurrentSale.Voided = true;
                _dashboardService.CallDashboardPostMethodSync("ItemSale", CurrentSale);
                SetSales();
            }
            catch (Exception ex)
            {
                Log.Error("Error Voiding Sale", ex);
                MessageBox.Show("Error Voiding Sale: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
    }

    /// <summary>
    /// The number and total of one day's sales of one pour size.
    /// </summary>
    public class SalesAggregate
    {
        /// <summary>
        /// The pour size that groups the sales; Count is how many sales had it and Total is the sum
        /// of their Price.
        /// </summary>
        public string DisplaySize { get; set; }
        public int Count { get; set; }
        public double Total { get; set; }
    }
}
