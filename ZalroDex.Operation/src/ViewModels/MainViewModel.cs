/*
 * Main-screen view model for a venue. On "selectlocation" it stores the venue and loads four
 * menu-item lists (taps, keg queue, bottles, bottle queue) plus the venue's lookup lists and
 * orders, all through dashboard GET calls whose paths come from StorePath. Each list is put in
 * MainGridSort's default order and stored twice: once in a bound property and once in the shared
 * CurrentLocalState object that other screens read. Mediator messages from other screens trigger
 * partial reloads. SortGridCommand swaps in a re-sorted copy of one grid's collection. Every load
 * reads _storeLocation, so a venue must be selected before any reload message arrives.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;

using log4net;
using log4net.Config;

using ZalroDex.Common.Models;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Utilities;
using ZalroDex.Operation.Views;
using ZalroDex.Services.ServiceInterfaces;

using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels
{
    /// <summary>
    /// The venue's main screen: the kegs on tap, the keg queue and the bottles, loaded when a
    /// venue is selected and reloaded when a screen reports a change. The program's screens open
    /// from here.
    /// </summary>
    [ExportViewModel("MainViewModel")]
    public class MainViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(MainViewModel));
        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
        private StoreLocation _storeLocation;
        private ObservableCollection<MenuItem> _currentKegs;
        private ObservableCollection<MenuItem> _beveragesInKegQueue;
        private ObservableCollection<MenuItem> _currentBottles;
        private ObservableCollection<MenuItem> _beveragesInBottleQueue;
        private bool _closeWindow;

        [ImportingConstructor]
        public MainViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            // The config file path is relative to the working directory, and it is read again
            // every time this view model is constructed.
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
            _dashboardService = dashboardService;
            _mediator = mediator;
            // Registration is what lets the MediatorMessageSink methods below receive messages by
            // name.
            _mediator.Register(this);
            // The Load methods write their results into this object, which is how other screens
            // see the same lists and flags.
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            // The tuple holds (grid name, column UniqueName, sort state), in the order
            // MainGridSort.Sort takes them.
            SortGridCommand = new DelegateCommand<Tuple<string, string, string>>(SortGrid);
            WhatsNewCommand = new DelegateCommand(WhatsNew);
            AboutCommand = new DelegateCommand(() => new AboutWindow().ShowDialog());
            LogOutCommand = new DelegateCommand(LogOut);
            ExitCommand = new DelegateCommand(Exit);
            EditBeverageCommand = new DelegateCommand(EditBeverage);
            NewBeverageCommand = new DelegateCommand(NewBeverage);
            ReportsCommand = new DelegateCommand(() => new ReportSelectorWindow().Show());
            CiderStyleReportCommand = new DelegateCommand(() => new Views.Reports.CiderStyleReportWindow().Show());
            SearchHistoryCommand = new DelegateCommand(() => new SearchHistoryWindow().Show());
            DataExportCommand = new DelegateCommand(() => new DataExportWindow().Show());
            PosApiUsageCommand = new DelegateCommand(PosApiUsage);
            BottleStatsCommand = new DelegateCommand(BottleStats);
            // SelectedMenuItem is read when the command runs, not when the lambda is built, so the
            // opened screen gets the current selection.
            OpenScreenCommand = new DelegateCommand<string>(screen => ScreenOpener.Open(screen, SelectedMenuItem, _mediator));
            // StoreLocation is likewise read at execution time, so the screen gets the venue
            // selected at that moment.
            OpenVenueScreenCommand = new DelegateCommand<string>(screen => VenueScreenOpener.Open(screen, StoreLocation, _mediator));
        }

        /// <summary>
        /// Receives (grid name, column UniqueName, new sort state) from the grids' Sorting handler.
        /// </summary>
        public DelegateCommand<Tuple<string, string, string>> SortGridCommand { get; set; }
        public DelegateCommand WhatsNewCommand { get; set; }
        public DelegateCommand AboutCommand { get; set; }
        public DelegateCommand LogOutCommand { get; set; }
        public DelegateCommand ExitCommand { get; set; }
        public DelegateCommand EditBeverageCommand { get; set; }
        public DelegateCommand NewBeverageCommand { get; set; }
        public DelegateCommand ReportsCommand { get; set; }
        public DelegateCommand CiderStyleReportCommand { get; set; }
        public DelegateCommand SearchHistoryCommand { get; set; }
        public DelegateCommand DataExportCommand { get; set; }
        public DelegateCommand PosApiUsageCommand { get; set; }
        public DelegateCommand BottleStatsCommand { get; set; }

        /// <summary>
        /// Opens a day-to-day screen by name (see <see cref="ScreenOpener"/>) for the selected row.
        /// </summary>
        public DelegateCommand<string> OpenScreenCommand { get; set; }

        /// <summary>
        /// Opens a venue settings screen by name (see <see cref="VenueScreenOpener"/>).
        /// </summary>
        public DelegateCommand<string> OpenVenueScreenCommand { get; set; }

        /// <summary>
        /// The row selected in the grid last selected in or focused; its beverage is the one the
        /// beverage editor opens.
        /// </summary>
        public MenuItem SelectedMenuItem { get; set; }

        public StoreLocation StoreLocation
        {
            get { return _storeLocation; }
            set
            {
                _storeLocation = value;
                OnPropertyChanged(() => StoreLocation);
            }
        }

        public ObservableCollection<MenuItem> CurrentKegs
        {
            get { return _currentKegs; }
            set
            {
                _currentKegs = value;
                OnPropertyChanged(() => CurrentKegs);
            }
        }

        public ObservableCollection<MenuItem> BeveragesInKegQueue
        {
            get { return _beveragesInKegQueue; }
            set
            {
                _beveragesInKegQueue = value;
                OnPropertyChanged(() => BeveragesInKegQueue);
            }
        }

        public ObservableCollection<MenuItem> CurrentBottles
        {
            get { return _currentBottles; }
            set
            {
                _currentBottles = value;
                OnPropertyChanged(() => CurrentBottles);
            }
        }

        public ObservableCollection<MenuItem> BeveragesInBottleQueue
        {
            get { return _beveragesInBottleQueue; }
            set
            {
                _beveragesInBottleQueue = value;
                OnPropertyChanged(() => BeveragesInBottleQueue);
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

        /// <summary>
        /// Loads everything the venue's screens read from the local state, and tells the screens
        /// that wait for the venue.
        /// </summary>
        [MediatorMessageSink("selectlocation", ParameterType = typeof(StoreLocation))]
        public void SelectLocation(StoreLocation storeLocation)
        {
            // This must be set first because every Load call builds its path from _storeLocation
            // through StorePath.
            StoreLocation = storeLocation;
            LoadTaps();
            LoadKegQueue();
            LoadBottles();
            LoadBottleQueue();
            LoadVenueLists();
            LoadCurrentOrders();
            // The message is sent once all loads have been issued; whether their callbacks have
            // run by then depends on the dashboard service.
            _mediator.NotifyColleagues("selectstore", storeLocation);
        }

        /// <summary>
        /// The kegs on tap and the venue's taps (their pressure and temperature) load again; the
        /// keg queue too when a screen marked it stale.
        /// </summary>
        [MediatorMessageSink("updatetapstatus", ParameterType = typeof(bool))]
        public void UpdateTapStatus(bool update)
        {
            LoadTaps();
            LoadVenueTaps();
            // The queue reloads only while this flag is false. LoadKegQueue's callback sets it
            // back to true.
            if (!_currentLocalState.TapQueueInitalized)
            {
                LoadKegQueue();
            }
        }

        /// <summary>
        /// Inventory changes touch the bottles on display and in the queue alike, so both reload.
        /// </summary>
        [MediatorMessageSink("updatebottlestatus", ParameterType = typeof(bool))]
        public void UpdateBottleStatus(bool update)
        {
            LoadBottles();
            LoadBottleQueue();
        }

        /// <summary>
        /// A saved beverage shows in every list that holds it.
        /// </summary>
        [MediatorMessageSink("updatebeverage", ParameterType = typeof(Beverage))]
        public void BeverageUpdated(Beverage beverage)
        {
            LoadTaps();
            LoadKegQueue();
            LoadBottles();
            LoadBottleQueue();
        }

        [MediatorMessageSink("getcurrentorders")]
        public void GetCurrentOrders()
        {
            LoadCurrentOrders();
        }

        [MediatorMessageSink("logout")]
        private void CloseOnLogOut()
        {
            // The flag is pulsed so each logout counts as a change and the flag is false again for
            // the next one.
            CloseWindow = true;
            CloseWindow = false;
        }

        private string StorePath(string method)
        {
            // For example, method "MenuItems" with company "c1" and location "l7" gives
            // "MenuItems/c1/l7". This throws if no venue has been selected yet.
            return string.Format("{0}/{1}/{2}", method, _storeLocation.CompanyId, _storeLocation.LocationId);
        }

        private void LoadMenuItems(string itemType, Action<IEnumerable<MenuItem>> setItems)
        {
            try
            {
                // With the item type appended, the path becomes e.g. "MenuItems/c1/l7/Tap". A null
                // result is replaced by an empty list, so the setter never receives null.
                _dashboardService.CallDashboardGetMethod(StorePath("MenuItems") + "/" + itemType, typeof(IEnumerable<MenuItem>),
                    o => setItems((IEnumerable<MenuItem>)o ?? new List<MenuItem>()));
            }
            catch (Exception ex)
            {
                // A thrown failure is logged and shown to the user. The bound lists keep their
                // previous contents.
                Log.Error("Error Loading " + itemType, ex);
                MessageBox.Show("Error Loading " + itemType, "ZalroDex Operations", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void LoadTaps()
        {
            LoadMenuItems("Tap", items =>
            {
                // Taps are ordered by DisplayOrder. Items without a display detail sort last
                // because they get int.MaxValue.
                CurrentKegs = new ObservableCollection<MenuItem>(MainGridSort.DefaultOrder(MainGridSort.TapGrid, items));
                // The local state holds the same collection instance. SortGrid later assigns a new
                // collection to the property and leaves the local state's copy untouched.
                _currentLocalState.CurrentKegs = CurrentKegs;
            });
        }

        /// <summary>
        /// The grid shows one row per beverage, the oldest keg standing for it with the number of
        /// queued kegs in QuantityInStock.
        /// </summary>
        private void LoadKegQueue()
        {
            LoadMenuItems("KegQueue", items =>
            {
                // ToList runs the sort once, and the same sorted list feeds both the local state
                // and the grouping.
                var allKegs = MainGridSort.DefaultOrder(MainGridSort.KegQueueGrid, items).ToList();
                // The local state gets every queued keg, while the grid below gets one row per
                // beverage.
                _currentLocalState.AllBeveragesInKegQueue = allKegs;
                // Kegs are grouped by beverage Id, or by the item's own Id when there is no
                // beverage, so such items stay separate. GroupBy keeps the source order, so each
                // group's first item is its oldest keg.
                BeveragesInKegQueue = new ObservableCollection<MenuItem>(allKegs
                    .GroupBy(mi => mi.MenuItemProductDetail?.Beverage?.Id ?? mi.Id)
                    .Select(g =>
                    {
                        // Example: three queued kegs of one beverage become a single row whose
                        // QuantityInStock is 3. The item is changed in place, and it is the same
                        // instance held in AllBeveragesInKegQueue.
                        g.First().QuantityInStock = g.Count();
                        return g.First();
                    }));
                _currentLocalState.BeveragesInKegQueue = BeveragesInKegQueue;
                // The flag is set only after both lists are assigned, which is what
                // UpdateTapStatus checks before skipping a queue reload.
                _currentLocalState.TapQueueInitalized = true;
            });
        }

        private void LoadBottles()
        {
            LoadMenuItems("BottleDisplay", items =>
            {
                CurrentBottles = new ObservableCollection<MenuItem>(MainGridSort.DefaultOrder(MainGridSort.BottleGrid, items));
                _currentLocalState.CurrentBottles = CurrentBottles;
            });
        }

        private void LoadBottleQueue()
        {
            LoadMenuItems("BottleQueue", items =>
            {
                BeveragesInBottleQueue = new ObservableCollection<MenuItem>(MainGridSort.DefaultOrder(MainGridSort.BottleQueueGrid, items));
                _currentLocalState.BeveragesInBottleQueue = BeveragesInBottleQueue;
                _currentLocalState.BottleQueueInitalized = true;
            });
        }

        /// <summary>
        /// The venue's taps, storage locations and glassware, and the company's beverage categories.
        /// </summary>
        private void LoadVenueLists()
        {
            try
            {
                // This call sits inside the try, so a throw here is logged and also skips the
                // three calls after it.
                LoadVenueTaps();
                _dashboardService.CallDashboardGetMethod(string.Format("BeverageCategories/{0}", _storeLocation.CompanyId), typeof(IEnumerable<BeverageCategory>),
                    o => _currentLocalState.BeverageCategories = (IEnumerable<BeverageCategory>)o);
                _dashboardService.CallDashboardGetMethod(StorePath("StorageLocations"), typeof(IEnumerable<StorageLocation>),
                    o => _currentLocalState.StorageLocations = new ObservableCollection<StorageLocation>((IEnumerable<StorageLocation>)o ?? new List<StorageLocation>()));
                // Glassware is requested without the venue path, and only each item's Name is
                // kept.
                _dashboardService.CallDashboardGetMethod("Glassware", typeof(IEnumerable<Glassware>),
                    o => _currentLocalState.Glassware = ((IEnumerable<Glassware>)o ?? new List<Glassware>()).Select(g => g.Name).ToList());
            }
            catch (Exception ex)
            {
                Log.Error("Error Loading Taps and Categories", ex);
            }
        }

        /// <summary>
        /// The venue's taps, with the pressure and temperature each is set to.
        /// </summary>
        private void LoadVenueTaps()
        {
            _dashboardService.CallDashboardGetMethod(StorePath("MenuDisplayItems") + "/Tap", typeof(IEnumerable<Tap>),
                o => _currentLocalState.Taps = (IEnumerable<Tap>)o);
        }

        /// <summary>
        /// The venue's distributors, then the orders placed with each of them.
        /// </summary>
        private void LoadCurrentOrders()
        {
            try
            {
                // Orders are fetched only from inside this callback, because they need each
                // distributor's Id.
                _dashboardService.CallDashboardGetMethod(StorePath("StoreLocationDistributor"), typeof(IEnumerable<StoreLocationDistributor>),
                    o => SetLocalDistributors((IEnumerable<StoreLocationDistributor>)o));
            }
            catch (Exception ex)
            {
                Log.Error("Error Loading Distributors", ex);
            }
        }

        private void SetLocalDistributors(IEnumerable<StoreLocationDistributor> localDistributors)
        {
            _currentLocalState.LocalDistributors = localDistributors?.ToList() ?? new List<StoreLocationDistributor>();
            // The empty list goes into the local state before it is filled. Each order callback
            // then adds to this same instance, so readers see orders as they arrive.
            var orders = new List<Order>();
            _currentLocalState.CurrentOrders = orders;
            // The range runs from a fixed start to one day after today, both formatted as
            // yyyy-MM-dd for the path.
            var start = new DateTime(2014, 1, 1).ToString("yyyy-MM-dd");
            var end = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd");
            // Entries with no Distributor are skipped, since the path needs its Id.
            foreach (var localDistributor in _currentLocalState.LocalDistributors.Where(ld => ld.Distributor != null))
            {
                // For example, the path is "DistributorOrder/c1/l7/d9/<start>/<end>", and a null
                // result adds nothing.
                _dashboardService.CallDashboardGetMethod(string.Format("{0}/{1}/{2}/{3}", StorePath("DistributorOrder"), localDistributor.Distributor.Id, start, end),
                    typeof(IEnumerable<Order>), o => orders.AddRange((IEnumerable<Order>)o ?? new List<Order>()));
            }
        }

        private void SortGrid(Tuple<string, string, string> sort)
        {
            // A grid name not listed here falls through, and no collection changes.
            switch (sort.Item1)
            {
                case MainGridSort.TapGrid:
                    CurrentKegs = Sorted(sort, CurrentKegs);
                    break;
                case MainGridSort.KegQueueGrid:
                    BeveragesInKegQueue = Sorted(sort, BeveragesInKegQueue);
                    break;
                case MainGridSort.BottleGrid:
                    CurrentBottles = Sorted(sort, CurrentBottles);
                    break;
                case MainGridSort.BottleQueueGrid:
                    BeveragesInBottleQueue = Sorted(sort, BeveragesInBottleQueue);
                    break;
            }
        }

        private static ObservableCollection<MenuItem> Sorted(Tuple<string, string, string> sort, IEnumerable<MenuItem> items)
        {
            // A fresh collection replaces the bound one, so the grid rebinds to the new order. A
            // null list stays null instead of being passed to Sort.
            return items == null ? null : new ObservableCollection<MenuItem>(MainGridSort.Sort(sort.Item1, items, sort.Item2, sort.Item3));
        }

        private void WhatsNew()
        {
            var whatsNewWindow = new WhatsNewWindow();
            // The venue is broadcast before ShowDialog, which blocks until the window closes.
            _mediator.NotifyColleagues("selectstore", StoreLocation);
            whatsNewWindow.ShowDialog();
        }

        /// <summary>
        /// Back to the sign-in window; "logout" closes the venue windows.
        /// </summary>
        private void LogOut()
        {
            // The sign-in window opens before "logout" is sent. CloseOnLogOut in this class also
            // receives that message and closes this window.
            var loginWindow = new LoginWindow();
            loginWindow.Show();
            _mediator.NotifyColleagues("logout");
        }

        private void EditBeverage()
        {
            var beverage = SelectedMenuItem?.MenuItemProductDetail?.Beverage;
            if (beverage != null)
            {
                // With no selected row, or a row without a beverage, nothing opens.
                EditWindowFactory.EditBeverage(_mediator, beverage);
            }
        }

        /// <summary>
        /// A new beverage of the selected row's type, from the same producer.
        /// </summary>
        private void NewBeverage()
        {
            var beverage = SelectedMenuItem?.MenuItemProductDetail?.Beverage;
            if (beverage != null)
            {
                EditWindowFactory.NewBeverage(_mediator, beverage.BeverageType, beverage.BeverageProducer);
            }
        }

        private void Exit()
        {
            Application.Current.Shutdown();
        }

        private void PosApiUsage()
        {
            var posApiUsageWindow = new PosApiUsageWindow();
            // The message goes out before the window is shown.
            _mediator.NotifyColleagues("getapiusage");
            posApiUsageWindow.Show();
        }

        /// <summary>
        /// The sales of the selected bottle.
        /// </summary>
        private void BottleStats()
        {
            // The pattern match is false for a null selection and for keg rows, so only bottle
            // rows open the stats window.
            if (SelectedMenuItem?.MenuItemProductDetail is BottleSupply bottleSupply)
            {
                var bottleStatsWindow = new BottleStatsWindow();
                _mediator.NotifyColleagues("selectbottlesupply", bottleSupply);
                bottleStatsWindow.Show();
            }
        }
    }
}
