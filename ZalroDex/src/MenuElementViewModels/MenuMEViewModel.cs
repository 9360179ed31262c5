/*
 * Drives a menu display screen that shows beverage items in two columns. Pages come from
 * configured ranges, and the screen can also rotate through cultures or switch between draft and
 * bottle items. The constructor loads cached menu items and tap details from JSON files under the
 * common application data folder. It then starts Rx timers that run on the synchronization context
 * current at construction: they turn pages, cultures or menu type, check the open state every 5
 * seconds, and advance keg time on tap every 60 seconds. Mediator messages trigger GetMenuItems,
 * which fetches from the dashboard service on a worker task, merges, saves and publishes the list;
 * the rotation and timing paths usually end in DisplayMenuItems, which builds the bound left and
 * right collections.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.Awards;
using ZalroDex.Common.Models.Certificates;
using ZalroDex.LocalState;
using ZalroDex.Utility;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using log4net.Config;
using MoreLinq;
using Newtonsoft.Json;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.MenuElementViewModels
{
    /// <summary>
    /// Because of the NonShared creation policy, MEF makes a new instance for each import, so each
    /// import gets its own timers, mediator registration and copy of the cached list.
    /// </summary>
    [ExportViewModel("MenuMEViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MenuMEViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof (MenuMEViewModel));

        /// <summary>
        /// Working list of menu items, holding both fetched items and TempId placeholders for empty
        /// taps; loaded from MenuItems.json at start, changed by the merge and written back after
        /// each refresh.
        /// </summary>
        private List<MenuItem> _menuItems = new List<MenuItem>();
        /// <summary>
        /// Tap display details from the last full refresh; placeholders are built from these when a
        /// tap loses its item.
        /// </summary>
        private List<MenuItemDisplayDetail> _emptyTaps = new List<MenuItemDisplayDetail>();
        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        /// <summary>
        /// Shared state object: this view model reads settings, store status, events and categories
        /// from it and writes menu items, page numbers, certificates and awards into it.
        /// </summary>
        private readonly CurrentLocalState _currentLocalState;
        private readonly MenuSettings _menuSettings;
        private readonly string _menuId;
        private readonly string _configDirName;
        /// <summary>
        /// Seconds between page or culture turns; stays 0 unless there is more than one range or
        /// culture, and ResumeShowingPage reuses it for the restarted timer.
        /// </summary>
        private readonly int _menuTypeChangeFrequency;
        /// <summary>
        /// Zero-based index into _displayRanges of the page shown; moved by ChangeMenuRangeCulture
        /// and by DisplayMenuItems when it passes over pages with no product.
        /// </summary>
        private int _rangeIndex;
        private int _rangeNextIndex;
        /// <summary>
        /// Page turns counted since the last ad; reset to 0 when an ad is requested.
        /// </summary>
        private int _pagesBetweenAdsIndex;
        /// <summary>
        /// Ranges from the DisplayRange setting split on ';'; each is parsed later as start-end,
        /// optionally with a leading b for a bottle page.
        /// </summary>
        private readonly List<string> _displayRanges;
        /// <summary>
        /// Index into _displayCultures, advanced on every page/culture tick independently of the
        /// range index.
        /// </summary>
        private int _cultureIndex;
        private readonly List<string> _displayCultures;
        /// <summary>
        /// When set, the next refresh also fetches all taps and passes True to the item request. It
        /// is set when the cache is missing or unreadable, when the last phone home is over a day
        /// old, or by ReloadItems, and cleared only after a refresh succeeds.
        /// </summary>
        private bool _needAllActive = false;
        /// <summary>
        /// Set while GetMenuItems fetches and merges, so UpdateTimeOnTap leaves TimeOn values alone
        /// during that time.
        /// </summary>
        private bool _refreshingMenuItems = false;
        /// <summary>
        /// Time on tap per menu item Id for keg taps; set from the served TimeOn on load or merge
        /// and advanced by UpdateTimeOnTap.
        /// </summary>
        private Dictionary<string, double> _baseTimeOnTap = new Dictionary<string, double>();
        /// <summary>
        /// Order a Master menu alternates through; _menuTypeIndex points at the one the next tick
        /// shows.
        /// </summary>
        private readonly List<string> _menuTypes = new List<string> {"Draft", "Bottle"};
        private int _menuTypeIndex;
        /// <summary>
        /// Subscription of the page/culture timer; disposed when an ad is requested and replaced by
        /// ResumeShowingPage.
        /// </summary>
        private IDisposable _menuChangeSubscription;

        [ImportingConstructor] 
        public MenuMEViewModel(IMediator mediator, IDashboardService dashboardService)
        {
            // The relative file name resolves against the current directory, and logging is
            // configured again on every construction.
            XmlConfigurator.Configure(new FileInfo("ZalroDex.exe.log4net"));
            
            // Any failure below is only logged: fields set so far keep their values and no later
            // timer is started.
            try
            {
                _dashboardService = dashboardService;
                _mediator = mediator;
                // Registration lets the mediator deliver "reloaditems", "refreshmenu" and
                // "showpage" to the sinks below.
                _mediator.Register(this);

                _currentLocalState = CurrentLocalState.GetCurrentLocalState();
                _menuSettings = _currentLocalState.MenuSettings;
                _menuId = _menuSettings.Id;
                // An empty setting gives no ranges, which makes DisplayMenuItems put every item of
                // the menu's type on one page.
                _displayRanges = !string.IsNullOrEmpty(_menuSettings.DisplayRange)
                    ? _menuSettings.DisplayRange.Split(';').ToList()
                    : new List<string>();
                _displayCultures = !string.IsNullOrEmpty(_menuSettings.DisplayCulture)
                    ? _menuSettings.DisplayCulture.Split(';').ToList()
                    : new List<string>();

                // The initial right column state follows SingleColumn only; the first display
                // recomputes it per page type.
                RightMenuVisible = _menuSettings.SingleColumn == false;

                // Rotation is only needed when there is more than one range or more than one
                // culture to go through.
                bool rangeCultureChange = (_displayRanges.Count > 1 || _displayCultures.Count > 1);

                _configDirName = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    "SelnoNia\\ZalroDex");

                string emptyTapsFileName = Path.Combine(_configDirName, "EmptyTaps.json");
                _emptyTaps = GetEmptyTaps(emptyTapsFileName);

                var menuItemFileName = Path.Combine(_configDirName, "MenuItems.json");

                // GetStoredMenuItems may set _needAllActive as a side effect when the cache cannot
                // be used.
                _menuItems = GetStoredMenuItems(menuItemFileName);

                // Must follow loading, because base times are taken from the cached TimeOn values.
                GenerateBaseTimeDictionary();

                // More than one day since LastPhoneHome forces a full fetch on the next refresh.
                if (DateTime.UtcNow - _menuSettings.LastPhoneHome > new TimeSpan(1, 0, 0, 0))
                {
                    _needAllActive = true;
                }

                MenuType = _menuSettings.MenuType;
                // Published so others can read the menu type; ChangeMenuType overwrites it on each
                // turn.
                _currentLocalState.CurrentMenuType = MenuType;

                // A master menu turns between the draft and the bottle items.
                if (MenuType == "Master" && _menuSettings.MenuTypeChangeFrequency > 0)
                {
                    // A zero due time makes the first tick fire at once, then one every
                    // MenuTypeChangeFrequency seconds, each handled on the captured
                    // synchronization context.
                    Observable.Timer(TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(_menuSettings.MenuTypeChangeFrequency))
                        .ObserveOn(SynchronizationContext.Current)
                        .SubscribeWeakly(this, (viewModel, i) => viewModel.ChangeMenuType(i));
                }

                // Every 5 seconds, starting at once, the open state and highlighted events are
                // refreshed.
                var maintTimer = Observable.Timer(TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(5));

                maintTimer.ObserveOn(SynchronizationContext.Current)
                    .SubscribeWeakly(this, (viewModel, i) => viewModel.CheckBarOpenAndEventStatus());
                
                if (rangeCultureChange)
                {
                    // _menuTypeChangeFrequency is still 0 at this point, so any nonzero frequency
                    // starts the timer, while a frequency of 0 starts no rotation at all.
                    int newFrequency = _menuSettings.MenuTypeChangeFrequency;
                    if (_menuTypeChangeFrequency != newFrequency)
                    {
                        _menuTypeChangeFrequency = newFrequency;
                        var rangeCultureTimer = Observable.Timer(TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(_menuTypeChangeFrequency));
                        _menuChangeSubscription = rangeCultureTimer.ObserveOn(SynchronizationContext.Current)
                            .SubscribeWeakly(this, (viewModel, i) => viewModel.ChangeMenuRangeCulture(i));
                    }
                }

                // Every 60 seconds, starting at once, time on tap advances and the page is
                // redrawn; the first tick draws the cached items before any fetch.
                var updateTimer = Observable.Timer(TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(60));

                updateTimer.ObserveOn(SynchronizationContext.Current)
                    .SubscribeWeakly(this, (viewModel, i) => viewModel.UpdateTimeOnTap());
            }
            catch (Exception ex)
            {
                Log.Error("Error in MenuME ViewModel Constructor", ex);
            }
        }

        #region Properties

        private string _literal;

        /// <summary>
        /// Gets the current tick count at the end of each display, so its value changes on every
        /// redraw; ChangeMenuType also raises its change notification.
        /// </summary>
        public string Literal
        {
            get { return _literal; }
            set
            {
                _literal = value;
                OnPropertyChanged(() => Literal);
            }
        }

        private string _menuType;

        public string MenuType
        {
            get { return _menuType; }
            set
            {
                _menuType = value;
                OnPropertyChanged(() => MenuType);
            }
        }

        private bool _showMenu;

        /// <summary>
        /// Set by the 5-second status check from the open state and ShowMenuWhenClosed.
        /// </summary>
        public bool ShowMenu
        {
            get => _showMenu;
            set
            {
                _showMenu = value;
                OnPropertyChanged(() => ShowMenu);
            }
        }

        private bool _menuRightVisible;

        /// <summary>
        /// Recomputed on every display from the page type and the single column settings.
        /// </summary>
        public bool RightMenuVisible
        {
            get { return _menuRightVisible; }
            set
            {
                _menuRightVisible = value;
                OnPropertyChanged(() => RightMenuVisible);
            }
        }
        
        private Thickness _leftMenuColumnMargins;

        /// <summary>
        /// Always set to zero margins by DisplayMenuItems.
        /// </summary>
        public Thickness LeftMenuColumnMargins
        {
            get { return _leftMenuColumnMargins; }
            set
            {
                _leftMenuColumnMargins = value;
                OnPropertyChanged(() => LeftMenuColumnMargins);
            }
        }

        private Thickness _rightMenuColumnMargins;

        /// <summary>
        /// Its left margin pushes the right column past the left half of the screen; set on every
        /// display.
        /// </summary>
        public Thickness RightMenuColumnMargins
        {
            get { return _rightMenuColumnMargins; }
            set
            {
                _rightMenuColumnMargins = value;
                OnPropertyChanged(() => RightMenuColumnMargins);
            }
        }

        private ObservableCollection<MenuItem> _leftCurrentMenuItems;

        /// <summary>
        /// Replaced with a new collection on every display rather than edited in place.
        /// </summary>
        public ObservableCollection<MenuItem> LeftCurrentMenuItems
        {
            get { return _leftCurrentMenuItems; }
            set
            {
                _leftCurrentMenuItems = value;
                OnPropertyChanged(() => LeftCurrentMenuItems);
            }
        }

        private ObservableCollection<MenuItem> _rightCurrentMenuItems;

        public ObservableCollection<MenuItem> RightCurrentMenuItems
        {
            get { return _rightCurrentMenuItems; }
            set
            {
                _rightCurrentMenuItems = value;
                OnPropertyChanged(() => RightCurrentMenuItems);
            }
        }

        private ObservableCollection<MenuItem> _leftNextMenuItems;

        public ObservableCollection<MenuItem> LeftNextMenuItems
        {
            get { return _leftNextMenuItems; }
            set
            {
                _leftNextMenuItems = value;
                OnPropertyChanged(() => LeftNextMenuItems);
            }
        }

        private ObservableCollection<MenuItem> _rightNextMenuItems;

        public ObservableCollection<MenuItem> RightNextMenuItems
        {
            get { return _rightNextMenuItems; }
            set
            {
                _rightNextMenuItems = value;
                OnPropertyChanged(() => RightNextMenuItems);
            }
        }

        private ObservableCollection<EventLog> _todaysEventsInstances;

        /// <summary>
        /// Today's events that have HighlightBeer set, rebuilt every 5 seconds from local state.
        /// </summary>
        public ObservableCollection<EventLog> TodaysEventsInstances
        {
            get { return _todaysEventsInstances; }
            set
            {
                _todaysEventsInstances = value;
                OnPropertyChanged(() => TodaysEventsInstances);
            }
        }

        #endregion

        /// <summary>
        /// Forces a full reload. It clears the in-memory list and deletes the cached file first, so
        /// nothing from the old list survives into the merge.
        /// </summary>
        [MediatorMessageSink("reloaditems")]
        public void ReloadItems()
        {
            _needAllActive = true;
            _menuItems?.Clear();
            var menuItemFileName = Path.Combine(_configDirName, "MenuItems.json");

            try
            {
                // Deleting a file that does not exist is not an error; any other failure here is
                // ignored, and the file is written again after a successful fetch.
                File.Delete(menuItemFileName);
            }
            catch (Exception e)
            {
                // ignored
            }

            GetMenuItems();
        }

        /// <summary>
        /// Refreshes the menu on a thread pool task, so the call returns at once. A full refresh
        /// first reloads the tap list and adds placeholders; then items are fetched, merged, saved
        /// and published, and certificates, awards and time on tap are updated.
        /// </summary>
        [MediatorMessageSink("refreshmenu")]
        public void GetMenuItems()
        {
            // Call a new thread so that we don't block the UI
            Task.Factory.StartNew(async () =>
            {
                try
                {
                    _refreshingMenuItems = true;

                    if (_needAllActive)
                    {
                        // Tap details for the store's company and location; they replace
                        // _emptyTaps and are saved for the next start.
                        var taps = (List<MenuItemDisplayDetail>) await
                            _dashboardService.DashboardGetMethodAsync(
                                $"MenuDisplayItems/{_currentLocalState.StoreLocation.CompanyId}/{_currentLocalState.StoreLocation.LocationId}/Tap",
                                typeof(IEnumerable<MenuItemDisplayDetail>));
                        _emptyTaps = taps;

                        string emptyTapsFileName = Path.Combine(_configDirName, "EmptyTaps.json");
                        SaveEmptyTaps(emptyTapsFileName);

                        // The list is changed under the lock that the synchronized methods
                        // below hold, so the UI timers never read it half changed.
                        if (_menuSettings.ShowEmptyTaps)
                        {
                            lock (this)
                            {
                                // Each in-use tap with no item on its display detail Id gets a
                                // placeholder whose Id is "TempId" plus the tap Id, marked active,
                                // with DatePutOn at DateTime.MinValue.
                                foreach (var tap in taps.Where(t => t.NotInUse == false))
                                {
                                    if (_menuItems != null &&
                                        !_menuItems.Exists(
                                            mi => mi.MenuItemDisplayDetail.Id == tap.Id))
                                    {
                                        var menuItem = new MenuItem()
                                        {
                                            Id = "TempId" + tap.Id,
                                            MenuItemDisplayDetail = tap,
                                            Active = true,
                                            DatePutOn = DateTime.MinValue
                                        };

                                        _menuItems.Add(menuItem);
                                    }
                                }
                            }
                        }
                    }

                    // The flag is formatted into the path as True or False.
                    var menuItems =
                        (List<MenuItem>) await
                            _dashboardService.DashboardGetMethodAsync(
                                $"MenuItemsForMenu/{_menuId}/{_needAllActive}", typeof(IEnumerable<MenuItem>));
                        

                    // Ordering by LastUpdate means a later update to the same item or slot is
                    // applied last and wins the merge.
                    MergeMenuItems(
                       menuItems
                            .OrderBy(mi => mi.LastUpdate)
                            .ToList());

                    var menuItemFileName = Path.Combine(_configDirName, "MenuItems.json");

                    SaveMenuItems(menuItemFileName);

                    // Cleared before UpdateTimeOnTap below so that call advances the times.
                    _refreshingMenuItems = false;

                    UpdateCertificates();
                    UpdateAwards();
                    // The shared state gets this same list instance, not a copy.
                    _currentLocalState.MenuItems = _menuItems;
                    UpdateTimeOnTap();
                    // Cleared only when every step above succeeded; if any of them throws, the
                    // flag stays set and the next refresh asks for everything again.
                    _needAllActive = false;
                }
                catch (Exception ex)
                {
                    Log.Error("Error Getting Menu Items", ex);
                }
            });
        }

        // The merge on the worker thread, and the display and time updates on the UI timers,
        // hold one lock, so none of them sees the list or the base times while another changes them.
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void MergeMenuItems(List<MenuItem> menuItems)
        {
            // This is an incremental merge of menu items

            // Is there an empty tap we can replace
            bool restoreEmptyTap = false;

            // Each incoming item replaces the stored item with the same Id, or the one in the same
            // display slot (same non-null display detail Id and same ItemType); this is how a new
            // keg takes over a tap or its placeholder. An inactive incoming item removes a stored
            // item only when the Ids match, so a slot match alone leaves the current item in
            // place.
            foreach (var menuItem in menuItems)
            {
                var displacedMenuItem =
                    _menuItems.FirstOrDefault(
                        mi => mi.Id == menuItem.Id 
                              || (menuItem.MenuItemDisplayDetail.Id != null
                                  && mi.MenuItemDisplayDetail.Id == menuItem.MenuItemDisplayDetail.Id
                                  && menuItem.MenuItemDisplayDetail.ItemType == mi.MenuItemDisplayDetail.ItemType)
                    );

                if (displacedMenuItem != null && (menuItem.Active || 
                              (!menuItem.Active && menuItem.Id == displacedMenuItem.Id)))
                {
                    _menuItems.Remove(displacedMenuItem);
                    // The restore flag is raised only when the displaced item had a base time and
                    // its Id does not start with TempId.
                    if (_baseTimeOnTap.ContainsKey(displacedMenuItem.Id))
                    {
                        _baseTimeOnTap.Remove(displacedMenuItem.Id);
                        if (!displacedMenuItem.Id.StartsWith("TempId"))
                        {
                            restoreEmptyTap = true;
                        }
                    }
                }

                // Inactive items are never added, so an inactive update for a known Id only
                // removes that item.
                if (menuItem.Active) _menuItems.Add(menuItem);

                // For keg taps the base time is reset to the served TimeOn, so the served value
                // replaces the one advanced locally.
                if (menuItem.MenuItemDisplayDetail.ItemType == "Tap" &&
                    menuItem.MenuItemProductDetail is Keg)
                {
                    double timeOnValue = ((Keg)menuItem.MenuItemProductDetail).TimeOn;
                    if (_baseTimeOnTap.ContainsKey(menuItem.Id))
                    {
                        _baseTimeOnTap[menuItem.Id] = timeOnValue;
                    }
                    else
                    {
                        _baseTimeOnTap.Add(menuItem.Id, timeOnValue);
                    }
                }
            }

            // Placeholders come back for in-use taps left with no item. Example: a stored keg on
            // tap 5 gets an inactive update with its own Id; it is removed with its base time, and
            // tap 5 gets a placeholder with Id TempId5.
            if (_menuSettings.ShowEmptyTaps && restoreEmptyTap)
            {
                foreach (var tap in _emptyTaps.Where(t => t.NotInUse == false))
                {
                    if (_menuItems != null &&
                        !_menuItems.Exists(
                            mi => mi.MenuItemDisplayDetail.Id == tap.Id))
                    {
                        var menuItem = new MenuItem()
                        {
                            Id = "TempId" + tap.Id,
                            MenuItemDisplayDetail = tap,
                            Active = true,
                            DatePutOn = DateTime.MinValue
                        };

                        _menuItems.Add(menuItem);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the visible page. It sorts tap and bottle items by their configured sorts, picks
        /// the item type and position range for the current page, splits that page into two columns
        /// and sets the margins.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void DisplayMenuItems()
        {
            bool isBottles = false;

            // With no items the method returns at once, and the columns keep what they last
            // showed.
            if (_menuItems == null || _menuItems.Count == 0)
                return;
            
            try
            {
                bool endNow = false;

                double screenWidth = _currentLocalState.MenuSettings.Is4K ? 3840 : 1920;

                double leftMarginLeft = 0;
                // Example: a 1920 wide screen with LeftOffset 100 gives (1920 - 100) / 2 + 5 = 915
                // as the right column's left margin.
                double rightMarginLeft = ((screenWidth - _menuSettings.LeftOffset) / 2) + 5;

                LeftMenuColumnMargins = new Thickness(0, 0, 0, 0);
                // Thickness takes left, top, right, bottom, so the right column's right margin is
                // leftMarginLeft, which is 0.
                RightMenuColumnMargins = new Thickness(rightMarginLeft, 0, leftMarginLeft, 0);

                // The culture is set on the calling thread before the lists are built; an unknown
                // culture name throws, and nothing is redrawn on that tick.
                if (_displayCultures.Count > 0)
                {
                    string newCulture = _displayCultures[_cultureIndex];
                    if (!string.IsNullOrEmpty(newCulture))
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(newCulture);
                }

                // Defaults that take in every position when a page has no range text.
                int startItem = 0;
                int endItem = 9999;

                bool draftSortValidate = false;
                bool bottleSortValidate = false;
               
                
                // Tap items only. Items without product detail sort last under Alphabetical
                // ("zzzz"), Category (int.MaxValue) and both color sorts. Under ABV and KegLevel
                // they count as 0. A category missing from the list gets index -1 and sorts first.
                // Every sort breaks ties by DisplayOrder, and an unknown or empty DisplaySort
                // falls back to DisplayOrder.
                var sortedMenuItems = _menuSettings.DisplaySort switch
                {
                    "Alphabetical" => _menuItems
                        .Where(mi => mi.MenuItemDisplayDetail.ItemType == "Tap")
                        .OrderBy(mi => mi.MenuItemProductDetail != null
                            ? mi.MenuItemProductDetail.FullProducerList + mi.MenuItemProductDetail.BeverageNameWithVintage
                            : "zzzz")
                        .ThenBy(mi => mi.MenuItemDisplayDetail.DisplayOrder)
                        .ToList(),
                    "Category" => _menuItems
                        .Where(mi => mi.MenuItemDisplayDetail.ItemType == "Tap")
                        .OrderBy(mi => mi.MenuItemProductDetail != null
                            ? _currentLocalState
                                .BeverageCategories.OrderBy(bc => bc.DisplayOrder)
                                .ToList()
                                .FindIndex(bc => bc.CategoryName == mi.MenuItemProductDetail.BeverageCategory)
                            : int.MaxValue)
                        .ThenBy(mi => mi.MenuItemDisplayDetail.DisplayOrder)
                        .ToList(),
                    "ABV" => _menuItems
                        .Where(mi => mi.MenuItemDisplayDetail.ItemType == "Tap")
                        .OrderByDescending(mi => mi.MenuItemProductDetail?.Beverage.Abv ?? 0d)
                        .ThenBy(mi => mi.MenuItemDisplayDetail.DisplayOrder)
                        .ToList(),
                    "ColorLTD" => _menuItems
                        .Where(mi => mi.MenuItemDisplayDetail.ItemType == "Tap")
                        .OrderByDescending(mi => mi.MenuItemProductDetail != null
                            ? ZalroDex.Utility.ColorCreator.RGBToGray(mi.MenuItemProductDetail.Beverage.StyleColor)
                            : int.MinValue)
                        .ThenBy(mi => mi.MenuItemDisplayDetail.DisplayOrder)
                        .ToList(),
                    "ColorDTL" => _menuItems
                        .Where(mi => mi.MenuItemDisplayDetail.ItemType == "Tap")
                        .OrderBy(mi => mi.MenuItemProductDetail != null
                            ? ZalroDex.Utility.ColorCreator.RGBToGray(mi.MenuItemProductDetail.Beverage.StyleColor)
                            : int.MaxValue)
                        .ThenBy(mi => mi.MenuItemDisplayDetail.DisplayOrder)
                        .ToList(),
                    "KegLevel" => _menuItems
                        .Where(mi => mi.MenuItemDisplayDetail.ItemType == "Tap")
                        .OrderByDescending(mi => mi.MenuItemProductDetail?.PercentFull ?? 0d)
                        .ThenBy(mi => mi.MenuItemDisplayDetail.DisplayOrder)
                        .ToList(),
                    _ => _menuItems
                        .Where(mi => mi.MenuItemDisplayDetail.ItemType == "Tap")
                        .OrderBy(mi => mi.MenuItemDisplayDetail.DisplayOrder)
                        .ToList()
                };

                // Marks the DisplayOrder fallback; only then are range bounds read as DisplayOrder
                // values instead of positions.
                if (!new[] { "Alphabetical", "Category", "ABV", "ColorLTD", "ColorDTL", "KegLevel" }
                        .Contains(_menuSettings.DisplaySort))
                    draftSortValidate = true;

                // Bottle items are BottleDisplay items, or BottleQueue items when the list holds
                // no BottleDisplay item at all. The sorts mirror the tap sorts with a B prefix,
                // and there is no bottle sort by keg level.
                List<MenuItem> sortedBottleMenuItems = _menuSettings.DisplayBottleSort switch
                {
                    "BAlphabetical" => _menuItems
                        .Where(mi => mi.MenuItemDisplayDetail.ItemType == "BottleDisplay"
                                     || (_menuItems.All(msi => msi.MenuItemDisplayDetail.ItemType != "BottleDisplay")
                                         && mi.MenuItemDisplayDetail.ItemType == "BottleQueue"))
                        .OrderBy(mi => mi.MenuItemProductDetail != null
                            ? mi.MenuItemProductDetail.FullProducerList + mi.MenuItemProductDetail.BeverageNameWithVintage
                            : "zzzz")
                        .ThenBy(mi => mi.MenuItemDisplayDetail.DisplayOrder)
                        .ToList(),
                    "BCategory" => _menuItems
                        .Where(mi => mi.MenuItemDisplayDetail.ItemType == "BottleDisplay"
                                     || (_menuItems.All(msi => msi.MenuItemDisplayDetail.ItemType != "BottleDisplay")
                                         && mi.MenuItemDisplayDetail.ItemType == "BottleQueue"))
                        .OrderBy(mi => mi.MenuItemProductDetail != null
                            ? _currentLocalState.BeverageCategories
                                .OrderBy(bc => bc.DisplayOrder)
                                .ToList()
                                .FindIndex(bc => bc.CategoryName == mi.MenuItemProductDetail.BeverageCategory)
                            : int.MaxValue)
                        .ThenBy(mi => mi.MenuItemDisplayDetail.DisplayOrder)
                        .ToList(),
                    "BABV" => _menuItems
                        .Where(mi => mi.MenuItemDisplayDetail.ItemType == "BottleDisplay"
                                     || (_menuItems.All(msi => msi.MenuItemDisplayDetail.ItemType != "BottleDisplay")
                                         && mi.MenuItemDisplayDetail.ItemType == "BottleQueue"))
                        .OrderByDescending(mi => mi.MenuItemProductDetail?.Beverage.Abv ?? 0d)
                        .ThenBy(mi => mi.MenuItemDisplayDetail.DisplayOrder)
                        .ToList(),
                    "BColorLTD" => _menuItems
                        .Where(mi => mi.MenuItemDisplayDetail.ItemType == "BottleDisplay"
                                     || (_menuItems.All(msi => msi.MenuItemDisplayDetail.ItemType != "BottleDisplay")
                                         && mi.MenuItemDisplayDetail.ItemType == "BottleQueue"))
                        .OrderByDescending(mi => mi.MenuItemProductDetail != null
                            ? ZalroDex.Utility.ColorCreator.RGBToGray(mi.MenuItemProductDetail.Beverage.StyleColor)
                            : int.MinValue)
                        .ThenBy(mi => mi.MenuItemDisplayDetail.DisplayOrder)
                        .ToList(),
                    "BColorDTL" => _menuItems
                        .Where(mi => mi.MenuItemDisplayDetail.ItemType == "BottleDisplay"
                                     || (_menuItems.All(msi => msi.MenuItemDisplayDetail.ItemType != "BottleDisplay")
                                         && mi.MenuItemDisplayDetail.ItemType == "BottleQueue"))
                        .OrderBy(mi => mi.MenuItemProductDetail != null
                            ? ZalroDex.Utility.ColorCreator.RGBToGray(mi.MenuItemProductDetail.Beverage.StyleColor)
                            : int.MaxValue)
                        .ThenBy(mi => mi.MenuItemDisplayDetail.DisplayOrder)
                        .ToList(),
                    _ => _menuItems
                        .Where(mi => mi.MenuItemDisplayDetail.ItemType == "BottleDisplay"
                                     || (_menuItems.All(msi => msi.MenuItemDisplayDetail.ItemType != "BottleDisplay")
                                         && mi.MenuItemDisplayDetail.ItemType == "BottleQueue"))
                        .OrderBy(mi => mi.MenuItemDisplayDetail.DisplayOrder)
                        .ToList()
                };

                if (!new[] { "BAlphabetical", "BCategory", "BABV", "BColorLTD", "BColorDTL" }
                        .Contains(_menuSettings.DisplayBottleSort))
                    bottleSortValidate = true;
                

                // Bottles are appended after taps, but each page filters by type again, so order
                // only matters within one type.
                if (sortedBottleMenuItems != null)
                {
                    sortedMenuItems.AddRange(sortedBottleMenuItems);
                }

                List<MenuItem> menuItemsByPage = new List<MenuItem>();

                List<MenuItem> sortedMenuItemsByType = new List<MenuItem>();

                int loops = 0;

                // At most _displayRanges.Count + 1 passes. With several ranges, a page holding no
                // item with product detail is passed over by moving _rangeIndex on. If no range
                // has such an item, the page built in the last pass is shown.
                while (!endNow && loops <= _displayRanges.Count)
                {
                    if (_displayRanges.Count > 0)
                    {
                        string range = _displayRanges[_rangeIndex];
                        // A range with a leading b, or any range on a Bottle menu, selects non-Tap
                        // items; the b is stripped before parsing.
                        if (range.ToLowerInvariant().StartsWith("b") || MenuType == "Bottle")
                        {
                            isBottles = true;
                            // When DisplayGroup is set, only items of that group are kept.
                            sortedMenuItemsByType =
                                sortedMenuItems.Where(mi => mi.MenuItemDisplayDetail.ItemType != "Tap"
                                                            && (string.IsNullOrEmpty(_menuSettings.DisplayGroup)
                                                                || (!string.IsNullOrEmpty(_menuSettings.DisplayGroup)
                                                                    && mi.MenuItemDisplayDetail.DisplayGroup ==
                                                                    _menuSettings.DisplayGroup))).ToList();

                            if (range.ToLowerInvariant().StartsWith("b"))
                                range = range.Substring(1);
                        }
                        else
                        {
                            isBottles = false;
                            sortedMenuItemsByType =
                                sortedMenuItems.Where(mi => mi.MenuItemDisplayDetail.ItemType == "Tap"
                                                            && (string.IsNullOrEmpty(_menuSettings.DisplayGroup)
                                                                || (!string.IsNullOrEmpty(_menuSettings.DisplayGroup)
                                                                    && mi.MenuItemDisplayDetail.DisplayGroup ==
                                                                    _menuSettings.DisplayGroup))).ToList();
                        }

                        // An empty range text keeps the bounds from the defaults or from the
                        // previous pass.
                        if (!string.IsNullOrEmpty(range))
                        {
                            // The text must be start-end; a missing dash or a non-number throws,
                            // and the error is logged with nothing redrawn.
                            string[] splitRange = range.Split('-');
                            startItem = int.Parse(splitRange[0]);
                            endItem = int.Parse(splitRange[1]);

                            // && binds tighter than ||, so DisplayOrder bounds apply to tap pages
                            // under the fallback tap sort and to bottle pages under the fallback
                            // bottle sort.
                            if (!isBottles && draftSortValidate || isBottles && bottleSortValidate)
                            {
                                // Bounds become 1-based positions. Example: tap DisplayOrders 2,
                                // 4, 7, 9 with range 3-8. The first item at or above 3 is order 4
                                // at position 2, and the last at or below 8 is order 7 at position
                                // 3, so the page shows orders 4 and 7. A bound that matches no
                                // item keeps its raw number.
                                int originalStartItem = startItem;
                                MenuItem startMenuItem = sortedMenuItemsByType.FirstOrDefault(smi =>
                                    smi.MenuItemDisplayDetail.DisplayOrder >= originalStartItem);
                                if (startMenuItem != null)
                                    startItem = sortedMenuItemsByType.IndexOf(startMenuItem) + 1;

                                int originalEndItem = endItem;
                                // Searched from the highest DisplayOrder down, so the first hit is
                                // the largest order not above the bound.
                                MenuItem endMenuItem =
                                    sortedMenuItemsByType
                                        .OrderByDescending(mi => mi.MenuItemDisplayDetail.DisplayOrder)
                                        .FirstOrDefault(smi => smi.MenuItemDisplayDetail.DisplayOrder <= originalEndItem);
                                if (endMenuItem != null)
                                    endItem = sortedMenuItemsByType.IndexOf(endMenuItem) + 1;

                            }
                        }
                    }
                    else
                    {
                        // Without ranges the page holds every item of the menu's type.
                        isBottles = MenuType == "Bottle";
                        sortedMenuItemsByType =
                            sortedMenuItems.Where(mi => (mi.MenuItemDisplayDetail.ItemType != "Tap") == isBottles
                                                        && (string.IsNullOrEmpty(_menuSettings.DisplayGroup)
                                                            || mi.MenuItemDisplayDetail.DisplayGroup ==
                                                            _menuSettings.DisplayGroup)).ToList();
                        endNow = true;
                    }

                    // Position is the 1-based index in the type-filtered list; IndexOf returns the
                    // first equal item.
                    menuItemsByPage = sortedMenuItemsByType.Where(
                        smi => (sortedMenuItemsByType.IndexOf(smi) + 1 >= startItem)
                               && (sortedMenuItemsByType.IndexOf(smi) + 1 <= endItem)).ToList();


                    if (_displayRanges.Count > 1)
                    {
                        // Stop at the first page that has at least one item with product detail,
                        // so pages showing only empty taps are passed over.
                        if (!endNow && menuItemsByPage.Any(dmi => dmi.MenuItemProductDetail != null))
                        {
                            endNow = true;
                        }
                        else
                        {
                            // Otherwise try the next range, wrapping to the first after the last.
                            _rangeIndex = (_rangeIndex + 1) % _displayRanges.Count;
                            loops++;
                        }
                    }
                    else
                    {
                        endNow = true;
                    }
                }

                // Page count and 1-based page number are published for other views to read.
                _currentLocalState.MenuPageCount = _displayRanges.Count;
                _currentLocalState.CurrentMenuPageNumber = _rangeIndex + 1;
                int tapsCount = menuItemsByPage.Count;

                // Example: 7 items give a marker of 4, so 4 go left and 3 right; 0 items give 0
                // and both columns empty.
                int columnMarker = (int) Math.Ceiling(tapsCount / 2d);

                // In single column mode, or on bottle pages with BottlesSingleColumn, the left
                // column holds the whole page.
                if ((_menuSettings.SingleColumn) || (isBottles && _menuSettings.BottlesSingleColumn))
                    LeftCurrentMenuItems = new ObservableCollection<MenuItem>(menuItemsByPage);
                else
                    LeftCurrentMenuItems =
                        new ObservableCollection<MenuItem>(menuItemsByPage.Take(columnMarker));

                // The right column always gets the items past the marker; the visibility below
                // decides whether it is shown.
                RightCurrentMenuItems = new ObservableCollection<MenuItem>(menuItemsByPage.Skip(columnMarker));

                // Works out to this: a tap page shows the right column unless SingleColumn is set,
                // and a bottle page shows it unless BottlesSingleColumn is set.
                RightMenuVisible = !(isBottles || _menuSettings.SingleColumn) || (isBottles && !_menuSettings.BottlesSingleColumn);

                Literal = DateTime.Now.Ticks.ToString(CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                Log.Error("Error Displaying Menu Items", ex);
            }
        }
        
        /// <summary>
        /// Shows the menu type at _menuTypeIndex, records it in the settings and posts them to the
        /// dashboard service, redraws, then moves the index on. The first tick therefore shows
        /// Draft and the next Bottle.
        /// </summary>
        private void ChangeMenuType(long ticks)
        {
            try
            {
                MenuType = _menuTypes[_menuTypeIndex];
                _currentLocalState.CurrentMenuType = MenuType;
                OnPropertyChanged(() => Literal);
                _menuSettings.LastMenuTypeChange = DateTime.UtcNow;
                // The stored index is the one now shown, taken before the increment below.
                _menuSettings.MasterCurrentMenuType = _menuTypeIndex;
                _dashboardService.CallDashboardPostMethod("MenuSetting", _menuSettings);

                DisplayMenuItems();
                // Wraps at 2, so the type alternates on every tick.
                _menuTypeIndex = ++_menuTypeIndex % _menuTypes.Count;
            }
            catch (Exception ex)
            {
                Log.Error("Error Changing Menu Type");
            }
        }

        /// <summary>
        /// Turns page and culture on each timer tick, hands some ticks to ads instead, then sends
        /// the page number to colleagues and redraws.
        /// </summary>
        private void ChangeMenuRangeCulture(long ticks)
        {
            try
            {
                if (_displayRanges.Count > 0)
                {
                    // Ads are handed a turn only when the menu has an ad element and ads are
                    // loaded; otherwise no "showpage" would come back.
                    if (_menuSettings.TreatAdsAsPages && _currentLocalState.CurrentAdImages != null
                        && _menuSettings.MenuElements.Any(me => me.ElementType == MenuElements.Advertisements))
                    {
                        // Example: with PagesPerAd 3 the counter reaches 1, 2 and 3 on page turns,
                        // and on the next tick it reaches 4, which requests an ad instead. A
                        // PagesPerAd of 0 or less counts as 1.
                        _pagesBetweenAdsIndex++;
                        if (_pagesBetweenAdsIndex > Math.Max(_menuSettings.PagesPerAd, 1))
                        {
                            // The timer is stopped so pages do not turn while the ad shows.
                            // Returning leaves range and culture unchanged until "showpage"
                            // restarts the timer.
                            if (_menuChangeSubscription != null)
                                _menuChangeSubscription.Dispose();
                            _mediator.NotifyColleagues("showad");
                            _pagesBetweenAdsIndex = 0;
                            return;
                        }
                    }

                    // The index wraps at the range count, so the last page is followed by the
                    // first.
                    _rangeIndex = ++_rangeIndex % _displayRanges.Count;
                    _rangeNextIndex = (_rangeIndex + 1) % _displayRanges.Count;
                }

                // Cultures cycle on their own count, independently of the ranges.
                if (_displayCultures.Count > 0)
                    _cultureIndex = ++_cultureIndex % _displayCultures.Count;

                // The number sent is the one chosen here; DisplayMenuItems may move further past
                // pages with no product and records its own number in the local state.
                _mediator.NotifyColleagues("gotopage", _rangeIndex + 1);

                DisplayMenuItems();
            }
            catch (Exception ex)
            {
                Log.Error("Error Changing Range/Culture");
            }
        }

        [MediatorMessageSink("showpage")]
        private void ResumeShowingPage()
        {
            // Resume showing pages; the ad view model also sends "showpage" after its first ad,
            // while the constructor's timer still runs, so that one is stopped first.
            _menuChangeSubscription?.Dispose();
            // The new timer's first tick comes at once, so the page after the ad is turned to
            // right away.
            var rangeCultureTimer = Observable.Timer(TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(_menuTypeChangeFrequency));
            _menuChangeSubscription = rangeCultureTimer.ObserveOn(SynchronizationContext.Current)
                .SubscribeWeakly(this, (viewModel, i) => viewModel.ChangeMenuRangeCulture(i));
        }

        private void CheckBarOpenAndEventStatus()
        {
            try
            {
                // Open means a store location log exists and has no closing time.
                bool open = _currentLocalState.StoreLocationLog != null && !_currentLocalState.StoreLocationLog.TimeClosed.HasValue;

                ShowMenu = open || _menuSettings.ShowMenuWhenClosed;

                // Only events flagged HighlightBeer are kept; without an event list the previous
                // collection stays.
                if (_currentLocalState.TodaysEventsInstances != null)
                    TodaysEventsInstances = new ObservableCollection<EventLog>(_currentLocalState.TodaysEventsInstances
                        .Where(te => te.Event.HighlightBeer));
            }
            catch (Exception ex)
            {
                Log.Error("Error Changing Status", ex);
            }
        }

        /// <summary>
        /// Runs every 60 seconds and after each refresh. TimeOn values are left alone during a
        /// refresh, but the page is redrawn either way.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void UpdateTimeOnTap()
        {
            try
            {
                if (_refreshingMenuItems == false)
                {
                    var kegs = _menuItems.Where(mi => mi.MenuItemProductDetail is Keg).ToList();
                    foreach (var menuItem in kegs)
                    {
                        // Only items with a base time and a LastRefreshDateTime other than
                        // DateTime.MinValue advance.
                        if (_baseTimeOnTap.ContainsKey(menuItem.Id) && menuItem.LastRefreshDateTime != DateTime.MinValue)
                        {
                            // The time on tap grows from the base value saved at merge time by the
                            // minutes since the item's last refresh. For example, a base of 120
                            // refreshed 30 minutes ago shows 150. The new value becomes the base as
                            // of now, so the cached items hold matching values when read at start.
                            var now = DateTime.UtcNow;
                            double minutesDifference = (now - menuItem.LastRefreshDateTime).TotalMinutes;
                            ((Keg) menuItem.MenuItemProductDetail).TimeOn =
                                _baseTimeOnTap[menuItem.Id] + minutesDifference;
                            _baseTimeOnTap[menuItem.Id] = ((Keg) menuItem.MenuItemProductDetail).TimeOn;
                            menuItem.LastRefreshDateTime = now;
                            OnPropertyChanged(() => ((Keg) menuItem.MenuItemProductDetail).TimeOn);
                        }
                    }
                }

                DisplayMenuItems();
            }
            catch (Exception ex)
            {
                Log.Error("Error Updating Time On Tap", ex);
            }
        }

        /// <summary>
        /// Collects the latest certificate for each distinct beverage and each distinct producer,
        /// keeping the first one met per Id, and replaces the shared list in local state.
        /// </summary>
        private void UpdateCertificates()
        {
            try
            {
                List<CertificateInstance> validCertificates = _menuItems
                    .Where(mi => mi.MenuItemProductDetail?.Beverage?.LatestCertificate != null).Select(
                        mi => (mi.MenuItemProductDetail.Beverage.LatestCertificate)).DistinctBy(c => c.BeverageId)
                    .ToList();

                List<CertificateInstance> validProducerCertificates = _menuItems
                    .Where(mi => mi.MenuItemProductDetail?.Beverage?.BeverageProducer?.LatestCertificate != null)
                    .Select(mi => (mi.MenuItemProductDetail.Beverage.BeverageProducer.LatestCertificate))
                    .DistinctBy(c => c.BeverageProducerId).ToList();

                // Beverage certificates come first in the combined list, followed by producer
                // certificates.
                validCertificates.AddRange(validProducerCertificates);

                _currentLocalState.Certificates = validCertificates;
            }
            catch (Exception ex)
            {
                Log.Error("Error Updating Certificates", ex);
            }
        }

        private void UpdateAwards()
        {
            try
            {
                // Distinct compares awards with the award type's default equality.
                var validAwards = _menuItems
                    .Where(mi => mi.MenuItemProductDetail?.Beverage?.LatestAward != null).Select(
                        mi => (mi. MenuItemProductDetail.Beverage.LatestAward)).Distinct().ToList();

                _currentLocalState.Awards = validAwards;
            }
            catch (Exception ex)
            {
                Log.Error("Error Updating Certificates", ex);
            }
        }

        /// <summary>
        /// Seeds base times from the cached items at start, using the same rule as the merge: Tap
        /// items whose product is a Keg.
        /// </summary>
        private void GenerateBaseTimeDictionary()
        {
            foreach (MenuItem menuItem in _menuItems.Where(
                mi => mi.MenuItemDisplayDetail.ItemType == "Tap"
                      && mi.MenuItemProductDetail is Keg))
            {
                double timeOnValue = ((Keg) menuItem.MenuItemProductDetail).TimeOn;
                if (_baseTimeOnTap.ContainsKey(menuItem.Id))
                {
                    _baseTimeOnTap[menuItem.Id] = timeOnValue;
                }
                else
                {
                    _baseTimeOnTap.Add(menuItem.Id, timeOnValue);
                }
            }
        }

        /// <summary>
        /// Reads the cached items. A missing file, a file holding JSON null or an unreadable file
        /// yields an empty list and sets _needAllActive, so the first refresh fetches everything.
        /// </summary>
        private List<MenuItem> GetStoredMenuItems(string fileName)
        {
            // TypeNameHandling.None ignores type names in the JSON. Replace makes the reader
            // create new collections and objects rather than filling ones already set up by
            // constructors.
            var settings = new JsonSerializerSettings()
            {
                TypeNameHandling = TypeNameHandling.None,
                ObjectCreationHandling = ObjectCreationHandling.Replace
            };

            if (File.Exists(fileName))
            {
                try
                {
                    using (TextReader textReader = new StreamReader(fileName))
                    {
                        var content = textReader.ReadToEnd();
                        List<MenuItem> results = (List<MenuItem>) JsonConvert.DeserializeObject(content, 
                            typeof(List<MenuItem>), settings);
                        if (results == null)
                        {
                            _needAllActive = true;
                            return new List<MenuItem>();
                        }

                        return results;
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("Error Reading Starting Menu Items", ex);
                    _needAllActive = true;
                    return new List<MenuItem>();
                }
            }
            _needAllActive = true;

            return new List<MenuItem>();
        }

        /// <summary>
        /// Uses the same reading rules as the item cache but leaves _needAllActive alone. No file
        /// gives an empty tap list, so placeholders cannot be restored until a full refresh.
        /// </summary>
        private List<MenuItemDisplayDetail> GetEmptyTaps(string fileName)
        {
            var settings = new JsonSerializerSettings()
            {
                TypeNameHandling = TypeNameHandling.None,
                ObjectCreationHandling = ObjectCreationHandling.Replace
            };

            if (File.Exists(fileName))
            {
                try
                {
                    using (TextReader textReader = new StreamReader(fileName))
                    {
                        var content = textReader.ReadToEnd();
                        List<MenuItemDisplayDetail> results = (List<MenuItemDisplayDetail>) JsonConvert.DeserializeObject(content, typeof(List<MenuItemDisplayDetail>),
                             settings);
                        if (results == null)
                        {
                            return new List<MenuItemDisplayDetail>();
                        }

                        return results;
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("Error Reading Empty Taps", ex);
                    return new List<MenuItemDisplayDetail>();
                }
            }

            return new List<MenuItemDisplayDetail>();
        }

        /// <summary>
        /// Overwrites MenuItems.json with the current list. A missing folder or a locked file
        /// throws inside the try and is only logged.
        /// </summary>
        private void SaveMenuItems(string fileName)
        {
            try
            {
                // ToList makes a separate list, so serialization walks a fixed sequence of items.
                var outputMenuItems = _menuItems.ToList();

                TextWriter tw = new StreamWriter(fileName);
                using (tw)
                {
                    string content = JsonConvert.SerializeObject(outputMenuItems);
                    tw.Write(content);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error Saving Menu Items", ex);
            }
        }

        /// <summary>
        /// Overwrites EmptyTaps.json with the tap list from the last full refresh; any failure is
        /// only logged.
        /// </summary>
        private void SaveEmptyTaps(string fileName)
        {
            try
            {
                TextWriter tw = new StreamWriter(fileName);
                using (tw)
                {
                    var content = JsonConvert.SerializeObject(_emptyTaps);
                    tw.Write(content);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error Saving Empty Tap List", ex);
            }
        }
    }
}
