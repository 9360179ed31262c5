/*
 * Shows sales statistics for a selected bottle supply and lets the user open a beverage history
 * report or save a menu item history. A "selectbottlesupply" mediator message stores the supply
 * and requests its item sales. SetSalesHistory turns those sales into two count series: one per
 * display size and one per local calendar day. A separate menu item history, held in _itemHistory,
 * is filtered by ShowInQueue whenever that setting changes or the history is set, and SaveKegs
 * posts that same history back one item at a time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using ZalroDex.Common.Models;
using ZalroDex.Operation.Views.Reports;
using ZalroDex.Services.ServiceInterfaces;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels
{
    [ExportViewModel("BottleStatsViewModel")]
    public class BottleStatsViewModel : NotifyPropertyChangedBase
    {
        readonly IDashboardService _dashboardService;

        readonly IMediator _mediator;

        /// <summary>
        /// Unfiltered source for KegHistory; it stays null until SetHistory runs, which is why
        /// DisplayHistory checks for null.
        /// </summary>
        IEnumerable<MenuItem> _itemHistory;

        MenuItem _menuItem;

        BottleSupply _bottleSupply;

        bool _closeWindow;

        bool _isLoadingHistory;

        ObservableCollection<MenuItem> _kegHistory;

        ObservableCollection<SaleBreakdown> _salesBreakdown;

        ObservableCollection<SaleBreakdown> _salesTimeline;

        bool _showInQueue;

        [ImportingConstructor]
        public BottleStatsViewModel(IMediator mediator, IDashboardService dashboardService)
        {
            log4net.Config.XmlConfigurator.Configure(new System.IO.FileInfo("ZalroDex.Operation.exe.log4net"));
            _dashboardService = dashboardService;
            // Switches the injected service into admin mode before any request is made through it.
            _dashboardService.IsAdminMode = true;
            _mediator = mediator;
            _mediator.Register(this);

            BeverageHistoryCommand = new DelegateCommand(BeverageHistory);
            SaveKegsCommand = new DelegateCommand(SaveKegs);

            // The setter also calls DisplayHistory, which does nothing here because _itemHistory
            // is still null.
            ShowInQueue = false;
        }

        #region properties

        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(BottleStatsViewModel));

        public DelegateCommand BeverageHistoryCommand { get; set; }

        public DelegateCommand SaveKegsCommand { get; set; }

        public MenuItem MenuItem
        {
            get { return _menuItem; }
            set
            {
                _menuItem = value;
                OnPropertyChanged(() => MenuItem);
            }
        }

        public BottleSupply BottleSupply
        {
            get { return _bottleSupply; }
            set
            {
                _bottleSupply = value;
                OnPropertyChanged(() => BottleSupply);
            }
        }

        public bool CloseWindow
        {
            get { return _closeWindow; }
            set
            {
                _closeWindow = value;
                OnPropertyChanged(() => CloseWindow);
            }
        }

        public bool IsLoadingHistory
        {
            get { return _isLoadingHistory; }
            set
            {
                _isLoadingHistory = value;
                OnPropertyChanged(() => IsLoadingHistory);
            }
        }

        public ObservableCollection<MenuItem> KegHistory
        {
            get { return _kegHistory; }
            set
            {
                _kegHistory = value;
                OnPropertyChanged(() => KegHistory);
            }
        }

        public ObservableCollection<SaleBreakdown> SalesBreakdown
        {
            get { return _salesBreakdown; }
            set
            {
                _salesBreakdown = value;
                OnPropertyChanged(() => SalesBreakdown);
            }
        }

        public ObservableCollection<SaleBreakdown> SalesTimeline
        {
            get { return _salesTimeline; }
            set
            {
                _salesTimeline = value;
                OnPropertyChanged(() => SalesTimeline);
            }
        }

        public bool ShowInQueue
        {
            get { return _showInQueue; }
            set
            {
                _showInQueue = value;
                OnPropertyChanged(() => ShowInQueue);
                // Filters the stored history again, so the bound list follows the setting without
                // another request.
                DisplayHistory();
            }
        }
        #endregion

        #region Mediator methods
        [MediatorMessageSink("selectbottlesupply", ParameterType = typeof(BottleSupply))]
        public void GotoBottleSupply(BottleSupply bottleSupply)
        {
            GotoKeg(bottleSupply, false);
        }

        /// <summary>
        /// When useMenuItem is false, the previous MenuItem is cleared so it does not stay beside a
        /// different supply; sales are then requested by the supply's Id.
        /// </summary>
        private void GotoKeg(BottleSupply bottleSupply, bool useMenuItem)
        {
            if (!useMenuItem)
            {
                MenuItem = null;
            }

            BottleSupply = bottleSupply;

            _dashboardService.CallDashboardGetMethod($"ItemSales/{BottleSupply.Id}", typeof(IEnumerable<ItemSale>), o => SetSalesHistory((IEnumerable<ItemSale>)o), "");
        }

        private void SetHistory(IEnumerable<MenuItem> itemHistory)
        {
            _itemHistory = itemHistory;
            DisplayHistory();
            IsLoadingHistory = false;
        }

        private void DisplayHistory()
        {
            if (_itemHistory != null)
            {
                // When ShowInQueue is true every item passes; otherwise only items whose display
                // detail type is "Tap" remain. The result is sorted with the most recently put-on
                // item first.
                KegHistory =
                    new ObservableCollection<MenuItem>(
                        _itemHistory.Where(
                            mi => ShowInQueue || (!ShowInQueue && mi.MenuItemDisplayDetail.ItemType == "Tap"))
                            .OrderByDescending(mi => mi.DatePutOn));
            }
        }

        private void SetSalesHistory(IEnumerable<ItemSale> salesHistory)
        {
            // Materialised once so that both groupings below enumerate the same list.
            var itemSales = salesHistory.ToList();

            // Sorting by Size before grouping fixes the group order, since GroupBy keeps the order
            // in which keys first appear; for example, sizes 16, 12, 16 shown as "16oz", "12oz",
            // "16oz" give "12oz" with a count of 1, then "16oz" with a count of 2.
            var breakdown =
                itemSales.OrderBy(s => s.Size)
                    .GroupBy(s => s.DisplaySize)
                    .Select(g => new SaleBreakdown { DisplayName = g.Key, Count = g.Count() });
            SalesBreakdown = new ObservableCollection<SaleBreakdown>(breakdown);
            
            // Groups by local month and day, so sales on the same local day merge into one point
            // and the points follow date order; the key has no year, so the same day in different
            // years also merges.
            var timeline =
                itemSales.OrderBy(s => s.DateSold)
                    .GroupBy(s => s.DateSold.ToLocalTime().ToString("MM/dd"))
                    .Select(g => new SaleBreakdown {DisplayName = g.Key, Count = g.Count()});
            SalesTimeline = new ObservableCollection<SaleBreakdown>(timeline);
        }
        #endregion

        public class SaleBreakdown
        {
            public string DisplayName { get; set; }

            public int Count { get; set; }
        }

        private void BeverageHistory()
        {
            // ShowDialog blocks until the report window closes, so the selection message has to be
            // sent between creating the window and showing it; BottleSupply must already be set.
            var rw = new BeverageHistoryReportWindow();
            // The history report reads the beverage and the full name of the keg it is sent.
            _mediator.NotifyColleagues("selectbeverageforreport", new Keg { Beverage = BottleSupply.Beverage, FullBeverageName = BottleSupply.FullBeverageName });
            rw.ShowDialog();
        }

        private void SaveKegs()
        {
            // The wait cursor covers all of the synchronous posts below and is restored after the
            // last one.
            Mouse.OverrideCursor = Cursors.Wait;
            // A null history means nothing has been loaded, so nothing is posted; otherwise each
            // item is posted in its own request to the "MenuItem" route.
            foreach(MenuItem mi in _itemHistory ?? Enumerable.Empty<MenuItem>())
            {
                _dashboardService.CallDashboardPostMethodSync("MenuItem", mi);
            }

            Mouse.OverrideCursor = null;
        }
    }
}
