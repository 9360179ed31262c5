/*
 * Runs a menu display screen. It receives menu settings over the mediator, loads the store
 * location and related data from the dashboard service into the shared local state, builds the
 * on-screen elements, and then polls on a timer. The constructor registers with the mediator and
 * checks for an update. A "gotomenu" message reaches SetMenuSettings, which applies colours,
 * offsets, backgrounds and resources, then awaits SetStoreLocation. That method can shut the
 * application down; otherwise it builds the display, broadcasts "startservices" and starts the
 * heartbeat. Each tick refreshes the clock, the store log and social data, and CheckForRefresh
 * reloads changed data and posts a status report. _isStartingUp forces a full load until the first
 * complete refresh pass clears it.
 */
using ZalroDex.Common.Models;
using ZalroDex.Common.Utilities;
using ZalroDex.LocalState;
using ZalroDex.MenuElementViews;
using ZalroDex.Services.ServiceInterfaces;
using ZalroDex.Utility;
using ZalroDex.Views;
using log4net;
using log4net.Config;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reactive.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;
using Application = System.Windows.Application;
using EventLog = ZalroDex.Common.Models.EventLog;
using MessageBox = System.Windows.MessageBox;
using ResourceDictionary = System.Windows.ResourceDictionary;
using UserControl = System.Windows.Controls.UserControl;
using XamlReader = System.Windows.Markup.XamlReader;

namespace ZalroDex.ViewModels
{
    [ExportViewModel("FlexDashboardViewModel")]
    public class FlexDashboardViewModel : NotifyPropertyChangedBase
    {
        private readonly IMediator _mediator;
        private readonly IDashboardService _dashboardService;
        /// <summary>
        /// Time taken at the last heartbeat. It backs TodaysDate and TodaysMonth, which have no
        /// setters, so the heartbeat raises their change notifications by hand after updating this
        /// field.
        /// </summary>
        private DateTime _currentDateTime;
        /// <summary>
        /// Starts at MinValue so the first heartbeat at or after 03:00 local time always finds 24
        /// hours elapsed and synchronises the clock.
        /// </summary>
        private DateTime _lastClockSync = DateTime.MinValue;
        /// <summary>
        /// True from construction until CheckForRefresh completes a full pass. While it is set,
        /// status text reports loading progress and every data set is fetched regardless of the
        /// server's refresh flags.
        /// </summary>
        private bool _isStartingUp;


        /// <summary>
        /// Shared state object from CurrentLocalState.GetCurrentLocalState. This class writes
        /// fetched settings, location, events, images and social data into it for other views to
        /// read.
        /// </summary>
        private readonly CurrentLocalState _currentLocalState;
        private string _menuId;
        private StoreLocation _storeLocation;
        private string _locationId;
        private string _companyId;
        /// <summary>
        /// Heartbeat period in seconds. It starts at zero, so the first SetStoreLocation with a
        /// non-zero frequency always creates the timer. A later settings message with the same
        /// frequency keeps the running subscription.
        /// </summary>
        private int _updateFrequency;
        /// <summary>
        /// Current heartbeat subscription. It is disposed before a new one replaces it, so only one
        /// timer drives MenuHeartbeatRoutine at a time.
        /// </summary>
        private IDisposable _hearbeatSubscription;
        private string _menuType;
        private MenuSettings _menuSettings;
        private Thickness _displayLocationAdjustment;
        private string _literal;
        private DateTime _displayTime;
        private int _screenNumber;
        private string _status;
        private Brush _backgroundColor;
        private UIElement _newMenuElement;
        private bool _updateGrid;
        private bool _menuVisibleOverride;
        private bool _menuVisible;
        private bool _backgroundIsVideo;
        private Uri _menuBackgroundUri;
        private Uri _menuBackgroundVideoUri;
        private string _menuInstalledMessage;
        private string _installedMenuCount;
        private string _enteredMenuId;
        private bool _menuIdOk;
        private static readonly log4net.ILog Log = LogManager.GetLogger(typeof(FlexDashboardViewModel));
        public DelegateCommand FirstTimeCommand { get; set; }
        public DelegateCommand CancelFirstTimeCommand { get; set; }


        public class InstallInfo
        {
            public string MenuId { get; set; }
        }


        [ImportingConstructor]
        public FlexDashboardViewModel(IMediator mediator, IDashboardService dashboardService)
        {
            // Loads logging configuration from the named file, resolved against the current
            // directory, every time this view model is constructed.
            XmlConfigurator.Configure(new FileInfo("ZalroDex.exe.log4net"));
            _isStartingUp = true;
            _dashboardService = dashboardService;
            _mediator = mediator;
            // Registering lets mediator messages reach the methods marked as message sinks, such
            // as SetMenuSettings for "gotomenu".
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();
            ShowSetupCommand = new DelegateCommand(ShowSetup);
            CheckUpdateCommand = new DelegateCommand(CheckUpdate);
            ReloadItemsCommand = new DelegateCommand(ReloadItems);
            // The update check runs during construction, so an update window can appear before any
            // menu settings have arrived.
            CheckUpdate();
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

        public MenuSettings MenuSettings
        {
            get { return _menuSettings; }
            set
            {
                _menuSettings = value;
                OnPropertyChanged(() => MenuSettings);
            }
        }

        public Thickness DisplayLocationAdjustment
        {
            get { return _displayLocationAdjustment; }
            set
            {
                _displayLocationAdjustment = value;
                OnPropertyChanged(() => DisplayLocationAdjustment);
            }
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

        public DateTime TodaysDate => _currentDateTime;
        /// <summary>
        /// Full month name in the current culture, upper-cased invariantly; for example, a date in
        /// March under an English culture gives "MARCH".
        /// </summary>
        public string TodaysMonth => $"{_currentDateTime:MMMM}".ToUpperInvariant();

        public DateTime DisplayTime
        {
            get { return _displayTime; }
            set
            {
                _displayTime = value;
                OnPropertyChanged(() => DisplayTime);
            }
        }

        public int ScreenNumber
        {
            get { return _screenNumber; }
            set
            {
                _screenNumber = value;
                OnPropertyChanged(() => ScreenNumber);
            }
        }

        public string Status
        {
            get { return _status; }
            set
            {
                _status = value;
                OnPropertyChanged(() => Status);
            }
        }

        public Brush BackgroundColor
        {
            get { return _backgroundColor; }
            set
            {
                _backgroundColor = value;
                OnPropertyChanged(() => BackgroundColor);
            }
        }

        public UIElement NewMenuElement
        {
            get { return _newMenuElement; }
            set
            {
                _newMenuElement = value;
                OnPropertyChanged(() => NewMenuElement);
            }
        }

        public bool UpdateGrid
        {
            get { return _updateGrid; }
            set
            {
                _updateGrid = value;
                OnPropertyChanged(() => UpdateGrid);
            }
        }

        public bool MenuVisibleOverride
        {
            get { return _menuVisibleOverride; }
            set
            {
                _menuVisibleOverride = value;
                OnPropertyChanged(() => MenuVisibleOverride);
            }
        }

        public bool MenuVisible
        {
            get { return _menuVisible; }
            set
            {
                _menuVisible = value;
                OnPropertyChanged(() => MenuVisible);
            }
        }

        public bool BackgroundIsVideo
        {
            get { return _backgroundIsVideo; }
            set
            {
                _backgroundIsVideo = value;
                OnPropertyChanged(() => BackgroundIsVideo);
            }
        }

        public Uri MenuBackgroundUri
        {
            get { return _menuBackgroundUri; }
            set
            {
                _menuBackgroundUri = value;
                OnPropertyChanged(() => MenuBackgroundUri);
            }
        }

        public Uri MenuBackgroundVideoUri
        {
            get { return _menuBackgroundVideoUri; }
            set
            {
                _menuBackgroundVideoUri = value;
                OnPropertyChanged(() => MenuBackgroundVideoUri);
            }
        }

        public DelegateCommand ShowSetupCommand { get; set; }

        public DelegateCommand CheckUpdateCommand { get; set; }

        public DelegateCommand ReloadItemsCommand { get; set; }

        public string MenuInstalledMessage
        {
            get { return _menuInstalledMessage; }
            set
            {
                _menuInstalledMessage = value;
                OnPropertyChanged(() => MenuInstalledMessage);
            }
        }

        public string InstalledMenuCount
        {
            get { return _installedMenuCount; }
            set
            {
                _installedMenuCount = value;
                OnPropertyChanged(() => InstalledMenuCount);
            }
        }

        public string EnteredMenuId
        {
            get { return _enteredMenuId; }
            set
            {
                _enteredMenuId = value;
                OnPropertyChanged(() => EnteredMenuId);
                // Validity requires the trimmed input to be exactly 24 characters of digits and
                // lowercase a to f. For example, " 0123456789abcdef01234567 " passes after
                // trimming, while the same text with uppercase letters, or with 23 characters,
                // fails.
                MenuIdOk = _enteredMenuId.Trim().Length == 24 &&
                           Regex.IsMatch(_enteredMenuId.Trim(), "^[0-9a-f]+$");
            }
        }

        public bool MenuIdOk
        {
            get { return _menuIdOk; }
            set
            {
                _menuIdOk = value;
                OnPropertyChanged(() => MenuIdOk);
            }
        }

        /// <summary>
        /// Timer callback. The tick count argument is not read, and calls arrive on the
        /// synchronization context captured when the subscription was made.
        /// </summary>
        private void MenuHeartbeatRoutine(long timer)
        {
            try
            {
                Log.Debug("Menu Heartbeat Routine started");
                _currentDateTime = DateTime.Now;
                // DisplayTime is shifted by the configured ClockOffset in minutes; for example, an
                // offset of -5 at 20:00 shows 19:55, while TodaysDate keeps the unshifted time.
                DisplayTime = DateTime.Now.AddMinutes(MenuSettings.ClockOffset);
                OnPropertyChanged(() => TodaysDate);
                OnPropertyChanged(() => TodaysMonth);
                // Neither task is awaited, so the store log and social requests run concurrently
                // and this method returns before they finish. Each method catches and logs its own
                // errors.
                GetStoreLog();
                GetSocialMedia();
                // Syncs at most once per 24 hours, and only from 03:00 onward. For example, with
                // the last sync at 03:10 yesterday, a tick at 03:15 today syncs, while one at
                // 02:59 waits. The timestamp is updated even after a failed sync, so a failure
                // waits a full day before retrying.
                if (DateTime.Now.Hour >= 3 && (DateTime.Now - _lastClockSync).TotalHours >= 24)
                {
                    try
                    {
                        SyncTime.Synchronize();
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Error Syncing Time: ", ex);
                    }
                    _lastClockSync = DateTime.Now;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error during starting Menu Heartbeat Routine", ex);
            }
        }


        /// <summary>
        /// Handler for the "gotomenu" message. Because it is async void, the try block is what
        /// catches failures from SetStoreLocation; otherwise they would go unobserved.
        /// </summary>
        [MediatorMessageSink("gotomenu", ParameterType = typeof(MenuSettings))]
        public async void SetMenuSettings(MenuSettings menuSettings)
        {
            try
            {
                Log.Debug("Menu Settings retrieved");
                MenuSettings = menuSettings;
                _menuId = menuSettings.Id;
                // The same settings object is stored in local state, so later changes to
                // _menuSettings in the status reports are visible through local state too.
                _currentLocalState.MenuSettings = MenuSettings;
                ScreenNumber = _menuSettings.PreferredMonitorNumber;
                // A colour value of zero means black. Any other value is turned into a colour
                // whose alpha is forced to 255, so the background is always fully opaque.
                if (_menuSettings.MenuBackgroundColor == 0)
                {
                    BackgroundColor = new SolidColorBrush(Colors.Black);
                }
                else
                {
                    var z = ColorCreator.GenerateColor(_menuSettings.MenuBackgroundColor);
                    z.A = 255;
                    BackgroundColor = new SolidColorBrush(z);
                }
                // Only the left and top offsets move the display; the right and bottom margins
                // stay zero.
                DisplayLocationAdjustment = new Thickness(_menuSettings.LeftOffset, menuSettings.TopOffset, 0, 0);
                BackgroundIsVideo = menuSettings.BackgroundIsVideo;
                // The background URIs are replaced only when a new URL is present, so an empty URL
                // leaves the previous background in place.
                if (!string.IsNullOrEmpty(menuSettings.MenuBackgroundUrl))
                {
                    MenuBackgroundUri = new Uri(menuSettings.MenuBackgroundUrl);
                }
                if (!string.IsNullOrEmpty(menuSettings.MenuBackgroundVideoUrl))
                {
                    MenuBackgroundVideoUri = new Uri(menuSettings.MenuBackgroundVideoUrl);
                }
                // The XAML string is parsed into a dictionary that replaces every merged
                // dictionary in the application resources. A parse failure jumps to the catch
                // below and skips loading the store location.
                if (!string.IsNullOrEmpty(MenuSettings.MenuResourceDictionary))
                {
                    var resourceDirectoryString = MenuSettings.MenuResourceDictionary;
                    var customResourceDictionary =
                        (ResourceDictionary)XamlReader.Parse(resourceDirectoryString);
                    Application.Current.Resources.MergedDictionaries.Clear();
                    Application.Current.Resources.MergedDictionaries.Add(customResourceDictionary);
                }
                // Seeds the transfer counters with the monthly totals reported in the settings.
                // The status reports later read these totals back.
                ByteTransferTotal.AddBytes(_menuSettings.MonthlyBytesTransferred,
                    _menuSettings.MonthlyApiAccesses);
                if (_isStartingUp) Status = "Loading Store Location Info";
                await SetStoreLocation();
            }
            catch (Exception ex)
            {
                Log.Error("Error setting Menu Settings", ex);
            }
        }

        private async Task SetStoreLocation()
        {
            // The request path combines the company and location IDs from the settings; the result
            // may be null.
            _storeLocation =
                (StoreLocation)
                await
                    _dashboardService.DashboardGetMethodAsync(
                        $"StoreLocation/{MenuSettings.CompanyId}/{MenuSettings.LocationId}",
                        typeof(StoreLocation));
            Log.Debug("Store Location retrieved");
            _currentLocalState.StoreLocation = _storeLocation;

            // Display assets are fetched before the null check below, so they load even when the
            // application is about to shut down.
            _currentLocalState.MenuDisplayAssets =
                (List<MenuDisplayAsset>)
                await
                    _dashboardService.DashboardGetMethodAsync($"MenuDisplayAssets/{_menuId}",
                        typeof(IEnumerable<MenuDisplayAsset>));
            // Without a store location nothing else can run, so the application shuts down and no
            // display, services or heartbeat are started.
            if (_storeLocation == null)
            {
                Log.Error("Error Updating Menu - no store location settings found");
                Application.Current.Shutdown();
                return;
            }
            // Both loaders read StoreLocation from local state on a pool thread. That is why the
            // location is stored there before these calls.
            GetBeverageCategories();
            GetCustomIcons();

            // For a suspended account, answering Yes deletes the stored install files so a new
            // Menu ID is asked for on restart. Either answer then shuts the application down.
            if (_storeLocation.AccountSuspended)
            {
                var result = MessageBox.Show(
                    "This Account for this menu has been suspended. You want to reinitialize menu?",
                    "SelnoNia Menu", MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                if (result == MessageBoxResult.Yes)
                {
                    try
                    {
                        var configDirName =
                            Path.Combine(
                                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                @"SelnoNia\ZalroDex");
                        // Checks indexes 1 to 9. Index 1 maps to InstallInfo.xml and higher
                        // indexes add a suffix; for example, 3 gives InstallInfo_3.xml. Missing
                        // files are skipped.
                        int menuIndex = 1;
                        while (menuIndex < 10)
                        {
                            var existingConfigFileName = Path.Combine(configDirName,
                                $@"InstallInfo{(menuIndex > 1 ? "_" + menuIndex.ToString(): "")}.xml");
                            if (File.Exists(existingConfigFileName)) File.Delete(existingConfigFileName);
                            menuIndex++;
                        }
                        MessageBox.Show("Menu reinitialized. A Menu ID will need to be entered when menu is restarted", "SelnoNia Menu",
                            MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Error Reinitializing Menu", ex);
                    }
                    
                }
                Application.Current.Shutdown();
                return;
            }

            //check for Culture Info
            var currentCultureOverride = Properties.Settings.Default.DefaultCultureOverride;
            // A non-null culture override from the store that differs from the saved setting is
            // persisted. The application shuts down once the box returns OK, so the new culture
            // applies on the next start.
            if (_storeLocation.DefaultCultureOverride != null &&
                _storeLocation.DefaultCultureOverride != currentCultureOverride)
            {
                Properties.Settings.Default.DefaultCultureOverride = _storeLocation.DefaultCultureOverride;
                Properties.Settings.Default.Save();
                if (MessageBox.Show("The Default Culture Settings have been changed. The menu needs to be restarted to take effect", "SelnoNia Menu",
                            MessageBoxButton.OK, MessageBoxImage.Exclamation) == MessageBoxResult.OK)
                {
                    Application.Current.Shutdown();
                    return;
                }
            }

            // Raises a change notification for Literal without changing it, so bound views re-read
            // the current value.
            OnPropertyChanged(() => Literal);
            try
            {
                ConfigureDisplay();
            }
            catch (Exception ex)
            {
                // A menu element that can't be built leaves the others, and the heartbeat below.
                Log.Error("Error Configuring Display", ex);
            }
            // Services are started only after the display elements have been created and sent
            // their parameters.
            _mediator.NotifyColleagues("startservices",true);
            // These IDs feed the request paths of the heartbeat fetches. The location comes from
            // the settings and the company from the fetched store location.
            _locationId = MenuSettings.LocationId;
            _companyId = _storeLocation.CompanyId;
            try
            {
                Log.Debug("Reoccurring activities setup");
                // Observable.Timer fires once immediately and then every frequency seconds; for
                // example, 60 gives ticks at 0, 60 and 120 seconds.
                var frequency = MenuSettings.MenuUpdateFrequency;
                if (_updateFrequency != frequency)
                {
                    _updateFrequency = frequency;
                    var heartbeat = Observable.Timer(TimeSpan.FromSeconds(0),
                        TimeSpan.FromSeconds(_updateFrequency));

                    if (_hearbeatSubscription != null) _hearbeatSubscription.Dispose();
                    // ObserveOn uses the context current at this point, so each tick runs
                    // MenuHeartbeatRoutine there rather than on a timer thread.
                    _hearbeatSubscription = heartbeat.ObserveOn(SynchronizationContext.Current).Subscribe(MenuHeartbeatRoutine);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error Setting up reoccurring activities", ex);
            }
        }

        /// <summary>
        /// Starts a pool task whose async lambda stores the company's beverage categories in local
        /// state. Nothing waits for it, and errors are only logged.
        /// </summary>
        private void GetBeverageCategories()
        {
            Task.Factory.StartNew(async () =>
            {
                try
                {
                    _currentLocalState.BeverageCategories = (List<BeverageCategory>)
                        await
                            _dashboardService.DashboardGetMethodAsync(
                                $"BeverageCategories/{_currentLocalState.StoreLocation.CompanyId}",
                                typeof(IEnumerable<BeverageCategory>));
                }
                catch (Exception ex)
                {
                    Log.Error("Error Getting Custom Beverage Icons", ex);
                }

            });
        }

        /// <summary>
        /// Same pattern as GetBeverageCategories, storing the company's custom beverage icons in
        /// local state.
        /// </summary>
        private void GetCustomIcons()
        {
            Task.Factory.StartNew(async () =>
            {
                try
                {
                    _currentLocalState.CustomBeverageIcons = (List<CustomBeverageIcon>)
                        await
                            _dashboardService.DashboardGetMethodAsync(
                                $"CustomBeverageIcons/{_currentLocalState.StoreLocation.CompanyId}",
                                typeof(IEnumerable<CustomBeverageIcon>));
                }
                catch (Exception ex)
                {
                    Log.Error("Error Getting Custom Beverage Icons", ex);
                }

            });
        }

        /// <summary>
        /// Same pattern, keyed by the given menu ID, replacing the display assets in local state.
        /// </summary>
        private void GetMenuDisplayAssets(string menuId)
        {
            Task.Factory.StartNew(async () =>
            {
                try
                {
                    _currentLocalState.MenuDisplayAssets = (List<MenuDisplayAsset>) await
                            _dashboardService.DashboardGetMethodAsync($"MenuDisplayAssets/{menuId}",
                                typeof(IEnumerable<MenuDisplayAsset>));
                }
                catch (Exception ex)
                {
                    Log.Error("Error Getting Menu Display Assets", ex);
                }
            });
        }


        /// <summary>
        /// Runs on each heartbeat. It fetches the store's open/closed log, decides whether the menu
        /// is shown, and when hidden, posts a status report before checking for refreshes.
        /// </summary>
        private async Task GetStoreLog()
        {
            try
            {
                Log.Debug("Getting Store Log");
                var storeLocationLog =
                    (StoreLocationLog)
                    await
                        _dashboardService.DashboardGetMethodAsync(
                            $"StoreLocationLogs/{_companyId}/{_locationId}",
                            typeof(StoreLocationLog));
                // When the service recorded an error, the previous log and visibility are kept and
                // CheckForRefresh is skipped for this tick.
                if (_dashboardService.CurrentException != null) return;
                _currentLocalState.StoreLocationLog = storeLocationLog;
                // The menu is shown if ShowMenuWhenClosed is set, or if a log exists and either
                // TimeClosed is null or the override is on. For example, a log with TimeClosed set
                // and the override off hides the menu, while the same log with the override on
                // shows it. A null log hides the menu unless ShowMenuWhenClosed is set.
                if ((storeLocationLog != null &&
                     !(storeLocationLog.TimeClosed != null && !MenuVisibleOverride)) ||
                    _menuSettings.ShowMenuWhenClosed)
                {
                    Status = _isStartingUp ? "Loading Menu Items" : "";
                    MenuVisible = true;
                }
                else
                {
                    // Counters reset when the month of the last report differs from the current
                    // UTC month; only the month number is compared, so the same month in a later
                    // year does not reset them.
                    if (_menuSettings.LastPhoneHome.Month != DateTime.UtcNow.Month)
                        ByteTransferTotal.Reset();
                    MenuVisible = false;
                    Status = _storeLocation.StoreDescription + " Closed";
                    var osInfo = System.Environment.OSVersion;
                    string computerManufacturer = string.Empty;
                    string computerModel = string.Empty;
                    var computer = ComputerProperties.RetrieveComputerModel();
                    if (computer != null)
                    {
                        computerManufacturer = computer.Item1;
                        computerModel = computer.Item2;
                    }
                    var osName = ComputerProperties.FriendlyOSName();

                    // First IPv4 address of this host, or null when there is none.
                    var localIPAddress = Dns.GetHostEntry(Dns.GetHostName())
                        .AddressList.FirstOrDefault(o => o.AddressFamily == AddressFamily.InterNetwork)?.ToString();

                    // Hardware address of the first interface that is up, as PhysicalAddress
                    // formats it, or null when none is up.
                    var localMACAddress = NetworkInterface.GetAllNetworkInterfaces()
                        .Where(nic => nic.OperationalStatus == OperationalStatus.Up)
                        .Select(nic => nic.GetPhysicalAddress().ToString())
                        .FirstOrDefault();

                    _menuSettings.MenuVersion = Assembly.GetEntryAssembly().GetName().Version.ToString();
                    _menuSettings.DateTurnedOn = _currentLocalState.MenuSettings.DateTurnedOn;
                    _menuSettings.LastPhoneHome = DateTime.UtcNow;
                    _menuSettings.OperatingSystem = !string.IsNullOrEmpty(osName) ? osName : osInfo.VersionString;
                    _menuSettings.MenuIPAddress = localIPAddress;
                    _menuSettings.MenuMACAddress = localMACAddress;
                    _menuSettings.MonthlyApiAccesses = ByteTransferTotal.TotalApiAccessCount;
                    _menuSettings.MonthlyBytesTransferred = ByteTransferTotal.TotalBytesTransferred;

                    var fileinfo = new FileInfo(Assembly.GetEntryAssembly().Location);
                    _menuSettings.MenuDate = fileinfo.LastWriteTime;

                    var menuStatus = new MenuStatus(_menuSettings) { ComputerManufacturer = computerManufacturer, ComputerModel = computerModel };
                    // Posts the closed-state status report without waiting for it; the report in
                    // CheckForRefresh uses the synchronous call instead.
                    _dashboardService.CallDashboardPostMethod("MenuStatus",
                        menuStatus);
                }
                // Runs after every successful store log fetch, whether the menu is visible or
                // hidden.
                CheckForRefresh();
            }
            catch (Exception ex)
            {

                Log.Error("Error Getting Store Log", ex);
            }
        }

        private async Task GetSocialMedia()
        {
            try
            {
                Log.Debug("Getting Social Media");
                var socialCheckins =
                    (IEnumerable<SocialCheckin>)
                    await
                        _dashboardService.DashboardGetMethodAsync($"SocialCheckins/{_companyId}/{_locationId}",
                            typeof(IEnumerable<SocialCheckin>));
                // A null check-in result is stored as an empty list, so readers of local state
                // never see null from this path.
                _currentLocalState.SocialCheckins = socialCheckins != null ? socialCheckins.ToList() : new List<SocialCheckin>();
                // Now-playing data is requested only when the store has an access token; otherwise
                // the previous value in local state is kept.
                if (_storeLocation.SpotifyAccessToken!=null)
                {
                    Log.Debug("Getting Spotify");
                    var spotifyNowPlaying =
                        (SpotifyNowPlaying)
                        await
                            _dashboardService.DashboardGetMethodAsync(
                                $"SpotifyNowPlaying/{_companyId}/{_locationId}",
                                typeof(SpotifyNowPlaying));
                    _currentLocalState.SpotifyNowPlaying = spotifyNowPlaying;

                }

            }
            catch (Exception ex)
            {

                Log.Error("Error Getting Social Media", ex);
            }

        }

        /// <summary>
        /// Runs on a pool task. It asks the server which data sets changed, reloads them into local
        /// state, handles a layout restart, then posts a full status report and ends the startup
        /// phase.
        /// </summary>
        private void CheckForRefresh()
        {
            Task.Factory.StartNew(async () =>
            {
                try
                {
                    Log.Debug("Getting Needs Refresh List");
                    var needsRefreshList = (NeedsRefreshList)await _dashboardService.DashboardGetMethodAsync($"AppRefresh/Menu/{_menuId}", typeof(NeedsRefreshList));
                    // A current or upcoming item change, or startup, broadcasts "refreshmenu" and
                    // clears the status text.
                    if (needsRefreshList.NeedsCurrentItemsRefresh || needsRefreshList.NeedsUpcomingItemsRefresh || _isStartingUp)
                    {
                        _mediator.NotifyColleagues("refreshmenu");
                        Status = "";
                    }
                    if (needsRefreshList.NeedsEventRefresh || _isStartingUp)
                    {
                        var upcomingEventList = (IEnumerable<EventLog>)await
                                _dashboardService.DashboardGetMethodAsync($"EventLogForMenu/{_menuId}/upcoming",
                                    typeof(IEnumerable<EventLog>));
                        // Keeps upcoming events that are neither deactivated nor canceled, whose
                        // go-active time in local time is not before now, and whose event is
                        // marked for the menu, ordered by that time. For example, an event set for
                        // 18:00 and checked at 19:00 is dropped.
                        _currentLocalState.UpcomingEvents =
                            upcomingEventList.Where(el => !el.DeActivated && !el.Canceled && el.GoActiveDate.ToLocalTime() >= DateTime.Now && el.Event.ShowOnMenu)
                                .OrderBy(e => e.GoActiveDate).ToList();

                        var currentEventList =
                            (IEnumerable<EventLog>)
                            await
                                _dashboardService.DashboardGetMethodAsync($"EventLogForMenu/{_menuId}/current",
                                    typeof(IEnumerable<EventLog>));
                        // Today's events must be activated, not deactivated and not canceled,
                        // ordered by go-active time.
                        _currentLocalState.TodaysEventsInstances =
                            currentEventList.Where(el => el.Activated && !el.DeActivated && !el.Canceled)
                                .OrderBy(el => el.GoActiveDate)
                                .ToList();
                        var menuPageImages =
                            (IEnumerable<MenuPageImage>)
                            await
                                _dashboardService.DashboardGetMethodAsync(
                                    $"MenuPageImagesForMenu/{_menuId}",
                                    typeof(IEnumerable<MenuPageImage>));
                        _currentLocalState.CurrentMenuPageImages = menuPageImages.ToList();
                    }
                    if (needsRefreshList.NeedsAdImageRefresh || _isStartingUp)
                    {
                        var adImageLogs =
                            (IEnumerable<AdImageLog>)
                            await
                                _dashboardService.DashboardGetMethodAsync($"AdImageLogForMenu/{_menuId}",
                                        typeof(IEnumerable<AdImageLog>));
                        _currentLocalState.CurrentAdImages = adImageLogs.ToList();
                    }
                    // A layout change broadcasts a reload, stops other processes with the same
                    // name (compared case-sensitively), starts the executable by name through the
                    // shell, then ends this process, so nothing after this block runs.
                    if (needsRefreshList.NeedsLayoutRefresh)
                    {
                        ReloadItems();
                        var processInfo = Process.GetCurrentProcess();
                        foreach (
                            var proc in Process.GetProcesses().Where(fp => fp.Id != processInfo.Id &&
                                 fp.ProcessName.Equals(processInfo.ProcessName,
                                     StringComparison.Ordinal)))
                        {
                            proc.Kill();
                        }
                        var startInfo = new ProcessStartInfo()
                        {
                            CreateNoWindow = false,
                            UseShellExecute = true,
                            FileName = "zalrodex.exe"
                        };
                        try
                        {
                            Process.Start(startInfo);

                        }
                        catch (Exception ex)
                        {
                        }

                        processInfo.Kill();

                    }
                    // This report repeats the one in GetStoreLog, adds NeedsSocialRefresh set to
                    // false, and is posted synchronously on this pool thread.
                    if (_menuSettings.LastPhoneHome.Month != DateTime.UtcNow.Month)
                        ByteTransferTotal.Reset();
                    string computerManufacturer = string.Empty;
                    string computerModel = string.Empty;
                    var computer = ComputerProperties.RetrieveComputerModel();
                    if (computer != null)
                    {
                        computerManufacturer = computer.Item1;
                        computerModel = computer.Item2;
                    }
                    var osName = ComputerProperties.FriendlyOSName();

                    var localIPAddress = Dns.GetHostEntry(Dns.GetHostName())
                        .AddressList.FirstOrDefault(o => o.AddressFamily == AddressFamily.InterNetwork)?.ToString();

                    var localMACAddress = NetworkInterface.GetAllNetworkInterfaces()
                        .Where(nic => nic.OperationalStatus == OperationalStatus.Up)
                        .Select(nic => nic.GetPhysicalAddress().ToString())
                        .FirstOrDefault();
                    var osInfo = System.Environment.OSVersion;
                    _menuSettings.MenuVersion = Assembly.GetEntryAssembly().GetName().Version.ToString();
                    _menuSettings.DateTurnedOn = _currentLocalState.MenuSettings.DateTurnedOn;
                    _menuSettings.LastPhoneHome = DateTime.UtcNow;
                    _menuSettings.OperatingSystem = !string.IsNullOrEmpty(osName) ? osName: osInfo.VersionString;
                    _menuSettings.MonthlyApiAccesses = ByteTransferTotal.TotalApiAccessCount;
                    _menuSettings.MonthlyBytesTransferred = ByteTransferTotal.TotalBytesTransferred;
                    _menuSettings.NeedsSocialRefresh = false;
                    _menuSettings.MenuIPAddress = localIPAddress;
                    _menuSettings.MenuMACAddress = localMACAddress;

                    var fileinfo = new FileInfo(Assembly.GetEntryAssembly().Location);
                    _menuSettings.MenuDate = fileinfo.LastWriteTime;

                    var menuStatus = new MenuStatus(_menuSettings) { ComputerManufacturer = computerManufacturer, ComputerModel = computerModel };
                    _dashboardService.CallDashboardPostMethodSync("MenuStatus",
                        menuStatus);
                    // Cleared only after every step above has succeeded, so an exception leaves
                    // the startup phase on and the next tick retries the full load.
                    _isStartingUp = false;
                }
                catch (Exception ex)
                {
                    Log.Error("Error Checking Refresh Status", ex);
                }
            });
        }



        /// <summary>
        /// Creates one view per menu element, in ascending ZIndex order. An element without XAML
        /// gets a built-in view chosen by its type and the 4K or category flags. An element with
        /// XAML gets its parsed content. Types with no matching case leave the control null and are
        /// skipped.
        /// </summary>
        private void ConfigureDisplay()
        {
            Status = "";
            MenuVisible = true;
            var is4K = _menuSettings.Is4K;
            var categoryDisplay = _menuSettings.DisplayByBeverageCategory;
            foreach (var menuElement in _menuSettings.MenuElements.OrderBy(me => me.ZIndex))
            {

                UserControl newControl = null;
                if (string.IsNullOrEmpty(menuElement.Xaml))
                {
                    switch (menuElement.ElementType)
                    {
                        case MenuElements.Advertisements:
                            newControl = new AdSpaceMEView();
                            break;
                        case MenuElements.BarLogo:
                            newControl = new BarLogoMEView();
                            break;
                        case MenuElements.SelnoNiaLogo:
                            newControl = new SelnoNiaLogoMEView();
                            break;
                        case MenuElements.Events:
                            // The 4K flag picks the high-resolution variant for events, social
                            // location, social media and tapping-soon.
                            newControl = is4K ? new Events4KMEView() : (UserControl) new EventsMEView();
                            break;
                        case MenuElements.LastCall:
                            newControl = new LastCallMEView();
                            break;
                        case MenuElements.Menu:
                            newControl = categoryDisplay ? (UserControl) new MenuByCategoryMEView() : new MenuMEView();
                            break;
                        case MenuElements.SocialLocation:
                            newControl = is4K ? new SocialLocation4KMEView() : (UserControl) new SocialLocationMEView();
                            break;
                        case MenuElements.SocialMedia:
                            newControl = is4K ? new SocialMedia4KMEView() : (UserControl) new SocialMediaMEView();
                            break;
                        case MenuElements.TappingSoon:
                            newControl = is4K ? new TappingSoon4KMEView() : (UserControl) new TappingSoonMEView();
                            break;
                        case MenuElements.MenuPageImage:
                            newControl = new MenuPageImageMEView();
                            break;
                        case MenuElements.NYECountdown:
                            newControl = new NYECountdownMEView();
                            break;


                    }
                }
                else
                {
                    // Parsed XAML is cast to the element's view type. For logo, ad, last-call,
                    // countdown and page-image elements, the cast requires that exact view class;
                    // a mismatch throws and ends the loop, so elements with higher ZIndex are not
                    // added.
                    switch (menuElement.ElementType)
                    {
                        case MenuElements.Advertisements:
                            newControl = (AdSpaceMEView) XamlReader.Parse(menuElement.Xaml);
                            break;
                        case MenuElements.BarLogo:
                            newControl = (BarLogoMEView) XamlReader.Parse(menuElement.Xaml);
                            break;
                        case MenuElements.SelnoNiaLogo:
                            newControl = (SelnoNiaLogoMEView) XamlReader.Parse(menuElement.Xaml);
                            break;
                        case MenuElements.Events:
                            newControl = (UserControl)XamlReader.Parse(menuElement.Xaml);
                            break;
                        case MenuElements.LastCall:
                            newControl = (LastCallMEView) XamlReader.Parse(menuElement.Xaml);
                            break;
                        case MenuElements.Menu:
                            newControl = (UserControl) XamlReader.Parse(menuElement.Xaml);
                            break;
                        case MenuElements.NYECountdown:
                            newControl = (NYECountdownMEView)XamlReader.Parse(menuElement.Xaml);
                            break;
                        case MenuElements.SocialLocation:
                            newControl = (UserControl)XamlReader.Parse(menuElement.Xaml);
                            break;
                        case MenuElements.SocialMedia:
                            newControl = (UserControl)XamlReader.Parse(menuElement.Xaml);
                            break;
                        case MenuElements.TappingSoon:
                            newControl = (UserControl) XamlReader.Parse(menuElement.Xaml);
                            break;
                        case MenuElements.MenuPageImage:
                            newControl = (MenuPageImageMEView) XamlReader.Parse(menuElement.Xaml);
                            break;


                    }
                }

                if (newControl != null)
                {
                    // The element's four edge values become the control's margin, which positions
                    // it inside the display.
                    newControl.Margin = new Thickness(menuElement.Left, menuElement.Top, menuElement.Right,
                        menuElement.Bottom);
                    // The message name is "setparameters" plus the enum name, for example
                    // "setparametersBarLogo". It is sent once the control exists, so a view that
                    // registered during construction can receive its parameters.
                    _mediator.NotifyColleagues("setparameters" + menuElement.ElementType, menuElement.Parameters);
                    // Elements are published one at a time through NewMenuElement. The
                    // true-then-false pulse on UpdateGrid raises two notifications for each
                    // element before the next one overwrites the property.
                    NewMenuElement = newControl;
                    UpdateGrid = true;
                    UpdateGrid = false;

                }
            }
        }


        /// <summary>
        /// "gotosettings" is sent before ShowDialog because ShowDialog blocks until the setup
        /// window closes.
        /// </summary>
        private void ShowSetup()
        {
            var setupWin = new MenuSetupWindow();
            _mediator.NotifyColleagues("gotosettings", ScreenNumber);
            setupWin.ShowDialog();
        }

        private void CheckUpdate()
        {
            var version = Assembly.GetEntryAssembly().GetName().Version.ToString();
            _dashboardService.CallDashboardGetMethod($"ApplicationUpdate/Menu/{version.Replace(".", "-")}",
                typeof(string), (u) => IsUpdateAvailable((string)u), "");
        }

        /// <summary>
        /// An empty or null link means no update. Otherwise a modal window is shown with the
        /// download link.
        /// </summary>
        private void IsUpdateAvailable(string updateLink)
        {
            if (!string.IsNullOrEmpty(updateLink))
            {
                var updateWin = new UpdateWindow() {DownloadUri = updateLink};
                updateWin.ShowDialog();
            }
        }

        /// <summary>
        /// Broadcasts "reloaditems" with no payload. It is also called just before a layout restart
        /// in CheckForRefresh.
        /// </summary>
        private void ReloadItems()
        {
            _mediator.NotifyColleagues("reloaditems");
        }
    }
}
