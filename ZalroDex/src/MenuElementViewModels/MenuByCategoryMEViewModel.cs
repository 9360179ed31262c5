/*
 * Drives a menu display: reads menu settings from the shared local state, fetches the menu's items
 * from the dashboard service and splits the current page of them into left and right columns.
 * Constructor timers either alternate a master menu between Draft and Bottle, or rotate display
 * ranges and cultures for other menus. A separate 5-second poll mirrors bar-open and event data.
 * GetMenuItems runs when the mediator delivers "refreshmenu" or "reloaditems", stores the items
 * and calls DisplayMenuItems, which every later rotation reuses. Page count and current page
 * number are written back to local state, where PageNumberMEViewModel reads them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Globalization;
using Microsoft.CSharp.RuntimeBinder;
using System.IO;
using ZalroDex.Common.Models;
using ZalroDex.LocalState;
using ZalroDex.Utility;
using ZalroDex.Services.ServiceInterfaces;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;
using log4net;
using log4net.Config;

namespace ZalroDex.MenuElementViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("MenuByCategoryMEViewModel")]
    public class MenuByCategoryMEViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(MenuByCategoryMEViewModel));

        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
        private readonly MenuSettings _menuSettings;
        private readonly string _menuId;
        private readonly int _menuTypeChangeFrequency;
        private int _rangeIndex;
        private readonly List<string> _displayRanges;
        private int _cultureIndex;
        private readonly List<string> _displayCultures;
        private readonly List<string> _menuTypes = new List<string>() { "Draft", "Bottle"};
        private List<MenuItem> _menuItems;
        private int _menuTypeIndex;
        private readonly IDisposable _menuChangeSubscription;
        private string _literal;
        private string _menuType;
        private bool _barOpen;
        private bool _menuRightVisible;
        private Thickness _leftMenuColumnMargins;
        private Thickness _rightMenuColumnMargins;
        private ObservableCollection<MenuItem> _leftCurrentMenuItems;
        private ObservableCollection<MenuItem> _rightCurrentMenuItems;
        private ObservableCollection<EventLog> _todaysEventsInstances;

        [ImportingConstructor]
        public MenuByCategoryMEViewModel(IMediator mediator, IDashboardService dashboardService)
        {
            XmlConfigurator.Configure(new FileInfo(@"ZalroDex.exe.log4net"));
            _dashboardService = dashboardService;
            _mediator = mediator;
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();
            _menuSettings = _currentLocalState.MenuSettings;
            _menuId = _menuSettings.Id;
            // A setting such as "1-10;11-20" gives two page ranges, and null or empty gives none.
            // An empty entry from a stray ';' leaves DisplayMenuItems on its default or previous
            // bounds.
            _displayRanges = !string.IsNullOrEmpty(_menuSettings.DisplayRange)
                ? _menuSettings.DisplayRange.Split(';').ToList()
                : new List<string>();

            // Entries are culture names such as "en-US", applied one per page turn in
            // DisplayMenuItems.
            _displayCultures = !string.IsNullOrEmpty(_menuSettings.DisplayCulture)
                ? _menuSettings.DisplayCulture.Split(';').ToList()
                : new List<string>();

            RightMenuVisible = !_menuSettings.SingleColumn;
            // Rotation is only needed when there is more than one range or more than one culture
            // to cycle through.
            bool dynamicData = _displayRanges.Count > 1 || _displayCultures.Count > 1;

            // master menu allows us to control the drink types displayed for the draft and bottle menus
            if (_menuSettings.MenuType == "Master")
            {
                // MenuType is still null during construction, so a master menu always starts on
                // _menuTypes[0], "Draft".
                if (string.IsNullOrEmpty(MenuType))
                {
                    MenuType = _menuTypes[_menuTypeIndex];
                    _currentLocalState.CurrentMenuType = MenuType;
                }

                var menuTypeChangeFrequency = _menuSettings.MenuTypeChangeFrequency;
                // The field is still 0 here, so the timer starts unless the configured frequency
                // is 0. With 0 the type never rotates and stays Draft.
                if (_menuTypeChangeFrequency != menuTypeChangeFrequency)
                {
                    _menuTypeChangeFrequency = menuTypeChangeFrequency;
                    var period = Observable.Timer( // convert subscription to observable sequence
                        TimeSpan.FromSeconds(0), // don't delay
                        TimeSpan.FromSeconds(_menuTypeChangeFrequency));
                    // The subscription is still null during construction, so this Dispose is
                    // skipped.
                    _menuChangeSubscription?.Dispose();
                    // The first tick comes at once, and ChangeMenuType uses the index before
                    // advancing it. With a frequency of 60 the menu shows Draft at 0 s, Bottle at
                    // 60 s and Draft at 120 s.
                    _menuChangeSubscription = period
                        .ObserveOn(SynchronizationContext.Current)
                        .SubscribeWeakly(this, (viewModel, i) => viewModel.ChangeMenuType(i));
                }
            }
            else
            {
                // Any value other than "Draft" is fetched as bottle items by GetMenuItems.
                MenuType = _menuSettings.MenuType;
                _currentLocalState.CurrentMenuType = MenuType;

                //dynamic ranges/languages not currently supported in master menu!
                if (dynamicData)
                {
                    var menuTypeChangeFrequency = _menuSettings.MenuTypeChangeFrequency;
                    // The same zero-frequency rule as the master branch applies: 0 disables
                    // rotation.
                    if (_menuTypeChangeFrequency != menuTypeChangeFrequency)
                    {
                        _menuTypeChangeFrequency = menuTypeChangeFrequency;
                        var period = Observable.Timer( // convert subscription to observable sequence
                            TimeSpan.FromSeconds(0), // don't delay
                            TimeSpan.FromSeconds(_menuTypeChangeFrequency));
                        _menuChangeSubscription?.Dispose();
                        // ChangeMenuRangeCulture advances before it displays, so the first
                        // immediate tick already moves from range 0 to range 1. With "1-10;11-20",
                        // page 2 is the first page requested.
                        _menuChangeSubscription = period
                            .ObserveOn(SynchronizationContext.Current)
                            .SubscribeWeakly(this, (viewModel, i) => viewModel.ChangeMenuRangeCulture(i));
                    }
                }

            }

            // Unlike the rotation timer, this subscription is not kept in a field. It calls
            // CheckBarOpenAndEventStatus immediately and then every 5 seconds.
            var period2 = Observable.Timer( // convert subscription to observable sequence
                TimeSpan.FromSeconds(0), // don't delay
                TimeSpan.FromSeconds(5)); // sample every 5 seconds   
            period2
                .ObserveOn(SynchronizationContext.Current)
                .SubscribeWeakly(this, (viewModel, i) => viewModel.CheckBarOpenAndEventStatus());
        }

        
        public string Literal
        {
            get { return _literal; }
            set
            {
                _literal = value;
                OnPropertyChanged(() => Literal);
            }
        }

        public string MenuType
        {
            get { return _menuType; }
            set
            {
                _menuType = value;
                OnPropertyChanged(() => MenuType);
            }
        }
        
        public bool BarOpen
        {
            get { return _barOpen; }
            set
            {
                _barOpen = value;
                OnPropertyChanged(() => BarOpen);
            }
        }
        
        public bool RightMenuVisible
        {
            get { return _menuRightVisible; }
            set
            {
                _menuRightVisible = value;
                OnPropertyChanged(() => RightMenuVisible);
            }
        }

        public Thickness LeftMenuColumnMargins
        {
            get { return _leftMenuColumnMargins; }
            set
            {
                _leftMenuColumnMargins = value;
                OnPropertyChanged(() => LeftMenuColumnMargins);
            }
        }

        public Thickness RightMenuColumnMargins
        {
            get { return _rightMenuColumnMargins; }
            set
            {
                _rightMenuColumnMargins = value;
                OnPropertyChanged(() => RightMenuColumnMargins);
            }
        }

        public ObservableCollection<MenuItem> LeftCurrentMenuItems
        {
            get { return _leftCurrentMenuItems; }
            set
            {
                _leftCurrentMenuItems = value;
                OnPropertyChanged(() => LeftCurrentMenuItems);
            }
        }

        public ObservableCollection<MenuItem> RightCurrentMenuItems
        {
            get { return _rightCurrentMenuItems; }
            set
            {
                _rightCurrentMenuItems = value;
                OnPropertyChanged(() => RightCurrentMenuItems);
            }
        }

        public ObservableCollection<EventLog> TodaysEventsInstances
        {
            get { return _todaysEventsInstances; }
            set
            {
                _todaysEventsInstances = value;
                OnPropertyChanged(() => TodaysEventsInstances);
            }
        }

        [MediatorMessageSink("refreshmenu")]
        [MediatorMessageSink("reloaditems")]
        public void GetMenuItems()
        {
            // The fetch runs on a thread-pool task. The code after the await, including
            // DisplayMenuItems and its property setters, therefore does not run on the timer's
            // synchronization context.
            Task.Factory.StartNew(async () =>
            {
                try
                {
                    // Draft menus ask for "Tap" items, and any other type asks for
                    // "BottleDisplay".
                    var itemType = _menuType == "Draft" ? "Tap" : "BottleDisplay";

                    // For a Draft menu with id 7 the path starts "MenuItemsForMenu/7/Tap/". The
                    // cast needs the result to be a List<MenuItem> at run time; otherwise it
                    // throws and the catch logs it.
                    _menuItems =
                        (List<MenuItem>) await _dashboardService.DashboardGetMethodAsync($"MenuItemsForMenu/{_menuId}/{itemType}/{_menuSettings.ShowEmptyTaps}",
                            typeof(IEnumerable<MenuItem>));

                    // Local state keeps the same list for other readers.
                    _currentLocalState.MenuItems = _menuItems;
                    DisplayMenuItems();
                }
                catch (Exception ex)
                {
                    Log.Error("Error Getting Menu Items", ex);
                }
            });
        }

        private void DisplayMenuItems()
        {
            // Rotation ticks that arrive before the first fetch completes do nothing here.
            if (_menuItems == null) return;
            try
            {
                const double offset = 0;
                // A LeftOffset of 920 gives (1920 − 920) / 2 + 5 = 505, used as the right column's
                // left margin. The left column gets no margin.
                double leftOffset = (1920 - _menuSettings.LeftOffset) / 2 + 5;

                    LeftMenuColumnMargins =
                        new Thickness(0, 0, 0, 0);
                    RightMenuColumnMargins =
                        new Thickness(leftOffset, 0, offset, 0);

                    if (_displayCultures.Count > 0)
                    {
                        var currentCulture = _displayCultures[_cultureIndex];
                        // Sets the UI culture of whichever thread runs this call. An unknown
                        // culture name throws and is logged by the catch below.
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(currentCulture);
                    }


                    // Without ranges, 0 to 9999 is the window of DisplayOrder values shown.
                    var startItem = 0;
                    var endItem = 9999;
                    bool done = false;
                    var rangesTried = 0;
                    List<MenuItem> displayItems = new List<MenuItem>();
                    // The loop looks for the first range, starting at _rangeIndex, that holds at
                    // least one item with product detail. With "1-10;11-20;21-30" at index 1 and
                    // no product in 11–20, it moves to index 2. If no range has one, it stops
                    // after trying each once and shows the last range tried, which stays in
                    // _rangeIndex for the next turn.
                    while (!done)
                    {
                        if (_displayRanges.Count > 0)
                        {
                            var currentRange = _displayRanges[_rangeIndex];
                            if (!string.IsNullOrEmpty(currentRange))
                            {
                                var rangeBoundaries = currentRange.Split('-');
                                // A range without '-' or with non-numeric bounds throws here, and
                                // the catch skips the whole display.
                                startItem = int.Parse(rangeBoundaries[0]);
                                endItem = int.Parse(rangeBoundaries[1]);
                            }
                        }
                        else
                        {
                            done = true;
                        }
                        // Both bounds are inclusive.
                        displayItems = _menuItems.Where(mi =>
                            mi.MenuItemDisplayDetail.DisplayOrder >= startItem &&
                            mi.MenuItemDisplayDetail.DisplayOrder <= endItem).ToList();
                        if (displayItems.Any(dmi => dmi.MenuItemProductDetail != null))
                        {
                            done = true;
                        }
                        else if (_displayRanges.Count == 0 || ++rangesTried >= _displayRanges.Count)
                        {
                            done = true;
                        }
                        else
                        {
                            //doing this so we don't display empty pages
                            _rangeIndex = (_rangeIndex + 1) % _displayRanges.Count;
                        }
                    }

                    // With no ranges the page count is 0 and the page number is 1.
                    _currentLocalState.MenuPageCount = _displayRanges.Count;
                    _currentLocalState.CurrentMenuPageNumber = _rangeIndex + 1;
                    var displayItemsCount = displayItems.Count;
                    // Seven items give Ceiling(3.5) = 4 on the left and 3 on the right.
                    var splitItemCount = (int) Math.Ceiling(displayItemsCount/2.0);

                    if (_menuSettings.SingleColumn)
                        LeftCurrentMenuItems =  new ObservableCollection<MenuItem>(displayItems);
                    else 
                        LeftCurrentMenuItems =  new ObservableCollection<MenuItem>(displayItems.Take(splitItemCount));

                    // The right collection gets the remainder even for single-column menus. What
                    // differs for them is RightMenuVisible, set false in the constructor.
                    RightCurrentMenuItems = new ObservableCollection<MenuItem>(displayItems.Skip(splitItemCount));

                    // A new tick value on each display gives bindings a changed Literal even when
                    // the items are the same.
                    Literal = DateTime.Now.Ticks.ToString(CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                Log.Error("Error Displaying Menu Items", e);
                return;
            }
        }

        private void ChangeMenuType(long ticks)
        {
            try
            {
                // Uses the current index before advancing it at the end, so MasterCurrentMenuType
                // records the type now shown.
                MenuType = _menuTypes[_menuTypeIndex];
                _currentLocalState.CurrentMenuType = MenuType;
                // tell the menu items to refresh
                OnPropertyChanged(() => Literal);

                //save master menu settings
                _menuSettings.LastMenuTypeChange = DateTime.UtcNow;
                _menuSettings.MasterCurrentMenuType = _menuTypeIndex;
                // The settings object is sent back with the time of change and the index of the
                // type now shown.
                _dashboardService.CallDashboardPostMethod("MenuSetting", _menuSettings);

                //skip waiting for the periodic update from dashboard: fetch the new type's items
                GetMenuItems();

                // Wraps through 0, 1, 0 …. An exception earlier in the try skips this step, so the
                // same type is used again on the next tick.
                _menuTypeIndex = (_menuTypeIndex + 1) % _menuTypes.Count;
            }
            catch (Exception)
            {
                Log.Error("Error Changing Menu Type");
            }
        }

        private void ChangeMenuRangeCulture(long ticks)
        {
            try
            {
                // Ranges and cultures advance independently. With three ranges and two cultures,
                // the page and culture pairs repeat every six ticks.
                if (_displayRanges.Count > 0)
                    _rangeIndex = (_rangeIndex + 1) % _displayRanges.Count;

                if (_displayCultures.Count > 0)
                    _cultureIndex = (_cultureIndex + 1) % _displayCultures.Count;

                // Sends the 1-based page before DisplayMenuItems runs. That method may move past
                // empty ranges, so the page announced can differ from the page finally shown and
                // written to local state.
                _mediator.NotifyColleagues("gotopage", _rangeIndex + 1);

                // tell the menu items to refresh
                DisplayMenuItems();

            }
            catch (Exception)
            {
                Log.Error("Error Changing Range/Culture");
            }
        }

        private void CheckBarOpenAndEventStatus()
        {
            try
            {
                // Open means a location log exists and has no closing time yet.
                BarOpen = _currentLocalState.StoreLocationLog != null &&
                          !_currentLocalState.StoreLocationLog.TimeClosed.HasValue;

                // A new collection is made on every poll, so TodaysEventsInstances raises a change
                // every 5 seconds even when the events are unchanged. Null in local state keeps
                // the previous collection.
                if (_currentLocalState.TodaysEventsInstances != null)
                    TodaysEventsInstances =
                        new ObservableCollection<EventLog>(_currentLocalState.TodaysEventsInstances);

            }
            catch (Exception e)
            {
                Log.Error("Error Changing Status", e);
            }
        }

    }
}
