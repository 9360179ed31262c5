using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Animation;
using System.Xml.Serialization;
using ZalroDex.Common.Models;
using ZalroDex.LocalState;
using ZalroDex.Services.ServiceInterfaces;
using ZalroDex.Utility;
using ZalroDex.Views;
using log4net;
using Newtonsoft.Json;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.ViewModels
{
    /// <summary>
    /// View Model for Main Dashboard View.
    /// </summary>
    [ExportViewModel("MainViewModel")]
    public class MainViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// The logging object.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(MainViewModel));

        /// <summary>
        /// Mediator object.
        /// </summary>
        private readonly IMediator _mediator;

        /// <summary>
        /// The dashboard service.
        /// </summary>
        private readonly IDashboardService _dashboardService;

        /// <summary>
        /// The visual state manager
        /// </summary>
        private readonly IVisualStateManager _visualStateManager;

        /// <summary>
        /// The configuration dir name
        /// </summary>
        private readonly string _configDirName;

        /// <summary>
        /// The configuration file name
        /// </summary>
        private readonly string _configFileName;

        /// <summary>
        /// The current local state
        /// </summary>
        private readonly CurrentLocalState _currentLocalState;

        /// <summary>
        /// The menu window
        /// </summary>
        private MenuWindow _dashboardWindow;

        /// <summary>
        /// The menu identifier
        /// </summary>
        private string _menuId;

        /// <summary>
        /// The menu window loaded
        /// </summary>
        private bool _menuLoaded;

        /// <summary>
        /// The close window
        /// </summary>
        private bool _closeWindow;

        /// <summary>
        /// The menu type
        /// </summary>
        private string _menuType;

        /// <summary>
        /// The menu settings
        /// </summary>
        private MenuSettings _menuSettings;

        /// <summary>
        /// The display location adjustment
        /// </summary>
        private Thickness _displayLocationAdjustment;

        /// <summary>
        /// The literal
        /// </summary>
        private string _literal;

        /// <summary>
        /// The display date and time.
        /// </summary>
        private DateTime _displayTime;

        /// <summary>
        /// Screen number
        /// </summary>
        private int _screenNumber;

        /// <summary>
        /// Status for first run
        /// </summary>
        private string _status;

        /// <summary>
        /// The menu visible override property
        /// </summary>
        private bool _menuVisibleOverride;

        /// <summary>
        /// The menu visible property.
        /// </summary>
        private bool _menuVisible;

        /// <summary>
        /// The already installed message displayed if there is already other menusettings installed on the computer
        /// </summary>
        private string _menuInstalledMessage;

        /// <summary>
        /// The number of installed menus on the computer
        /// </summary>
        private string _installedMenuCount;

        /// <summary>
        /// The menu Id typed in by the user
        /// </summary>
        private string _enteredMenuId;

        /// <summary>
        /// The flag that indicates the menu ID is alphanumeric and 24 characters
        /// </summary>
        private bool _menuIdOk;
        /// <summary>
        /// Gets or sets the First Time command
        /// </summary>
        /// <value>
        /// The First Command Time
        /// </value>
        public DelegateCommand FirstTimeCommand { get; set; }

        /// <summary>
        /// Gets or sets the Cancel First Time command
        /// </summary>
        /// <value>
        /// The Cancel First Command Time
        /// </value>
        public DelegateCommand CancelFirstTimeCommand { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [close window].
        /// </summary>
        /// <value><c>true</c> if [close window]; otherwise, <c>false</c>.</value>
        public bool CloseWindow
        {
            get => _closeWindow;

            set
            {
                _closeWindow = value;
                OnPropertyChanged(() => CloseWindow);
            }
        }

        /// <summary>
        /// The menus that have already been installed
        /// </summary>
        private readonly List<string> _alreadyInstalledMenus = new List<string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="MainViewModel" /> class.
        /// </summary>
        /// <param name="mediator">Mediator Object</param>
        /// <param name="dashboardService">Dashboard Service Object</param>
        /// <param name="visualStateManager">Visual State Manager Object</param>
        [ImportingConstructor]
        public MainViewModel(IMediator mediator, IDashboardService dashboardService, IVisualStateManager visualStateManager)
        {
            // Loads log4net settings from a path relative to the working directory, the same as
            // the setup view model does.
            log4net.Config.XmlConfigurator.Configure(new System.IO.FileInfo("ZalroDex.exe.log4net"));

            _dashboardService = dashboardService;
            _visualStateManager = visualStateManager;
            _mediator = mediator;
            _mediator.Register(this);
            // The local state object is shared so LoadMenuSettings can publish the fetched
            // settings to it.
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            this.FirstTimeCommand = new DelegateCommand(this.FirstTime);
            this.CancelFirstTimeCommand = new DelegateCommand(this.CancelFirstTime);
            this.ShowSetupCommand = new DelegateCommand(this.ShowSetup);

            _configDirName = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"SelnoNia\ZalroDex");
            var screenCount = DpiManagement.GetScreenCount();

            var instanceCount = MultiInstance.GetInstanceCount();
            // With several running instances on a multi-screen machine, each one takes the next
            // free slot. On a single screen, the other copies are killed and this one takes over
            // slot 1.
            if (instanceCount > 1)
            {
                if (screenCount > 1)
                {
                    this.InstalledMenuCount = (instanceCount - 1).ToString(CultureInfo.InvariantCulture);
                    this.MenuInstalledMessage = instanceCount > 2 ? "Menus are already installed" : "Menu is already installed";
                    // Collects the ids held by the earlier slots so FirstTime can refuse a menu
                    // that is already shown on another screen.
                    for (var i = 1; i < instanceCount; i++)
                    {
                        var configFileName = Path.Combine(this._configDirName, string.Format("InstallInfo{0}.xml", i > 1 ? "_" + i : string.Empty));
                        var menuId = this.ReadMenuSettings(configFileName);
                        this._alreadyInstalledMenus.Add(menuId);
                    }
                }
                else
                {
                    var currentProcess = Process.GetCurrentProcess();
                    foreach (var process in Process.GetProcesses().Where(process => process.Id != currentProcess.Id && process.ProcessName.Equals(currentProcess.ProcessName, StringComparison.Ordinal)))
                    {
                        process.Kill();
                    }
                    // A count of 0 makes the file name below fall back to the bare
                    // InstallInfo.xml, the same as a count of 1.
                    instanceCount = 0;
                }
            }
            // Instance n uses InstallInfo_n.xml, and instances 0 and 1 use InstallInfo.xml. For
            // example, the third instance reads InstallInfo_3.xml.
            this._configFileName = Path.Combine(this._configDirName, string.Format("InstallInfo{0}.xml", instanceCount > 1 ? "_" + instanceCount : string.Empty));
            // If a file exists for the next slot, this instance starts one more copy of the exe so
            // every configured screen gets a menu.
            var newInstanceFileName = Path.Combine(this._configDirName, string.Format("InstallInfo{0}.xml", "_" + (instanceCount + 1)));
            if (File.Exists(this._configFileName))
            {
                if (WindowsUserPermissions.IsAdministrator())
                {
                    // Only an administrator can change the folder's permissions; otherwise the
                    // step is skipped.
                    WindowsUserPermissions.GrantAccess(this._configDirName);
                }

                this._menuId = this.ReadMenuSettings(this._configFileName);
                this.EnteredMenuId = this._menuId;
                // ReadMenuSettings returns an empty string on failure, so an unreadable file fails
                // this length check and leads to the first-run screen.
                if (this._menuId.Length == 24)
                {
                    if (!this.CheckConnection())
                    {
                        MessageBox.Show("There is no Internet connection. Menu will now shut down", "Dashboard", MessageBoxButton.OK, MessageBoxImage.Error);
                        // Shutdown does not stop this constructor, so it returns here.
                        Application.Current.Shutdown();
                        return;
                    }

                    this.Status = "Loading Menu Settings";

                    // This call is not awaited, so the constructor carries on while the settings
                    // are fetched, and errors are logged inside the method.
                    this.LoadMenuSettings();




                    if (File.Exists(newInstanceFileName))
                    {
                        var pathToExe = System.Reflection.Assembly.GetExecutingAssembly().CodeBase;
                        System.Diagnostics.Process.Start(pathToExe);
                    }
                }
                else
                {
                    this._visualStateManager.GoToState("FirstRun");
                }
            }
            else
            {
                this._visualStateManager.GoToState("FirstRun");
            }

        }

        /// <summary>
        /// Reloads the Menu Settings
        /// </summary>
        [MediatorMessageSink("reloadmenusettings")]
        public void ReloadMenuSettings()
        {
            if (this._dashboardWindow != null)
            {
                // Runs on the window's dispatcher so the new window is created on the UI thread.
                this._dashboardWindow.Dispatcher.Invoke(this.LoadMenuSettings);
            }
        }

        /// <summary>
        /// Loads the Menu period
        /// </summary>
        public async Task LoadMenuSettings()
        {
            try
            {
                Log.Debug("Loading Menu Settings");

                // The web service is keyed by the menu id, for example MenuSettings/<id>. A null
                // result throws on the next line and is logged by the catch.
                this.MenuSettings = (MenuSettings)await this._dashboardService.DashboardGetMethodAsync("MenuSettings/" + this._menuId, typeof(MenuSettings));
                Log.Debug("Menu Settings retrieved");
                this.MenuSettings.DateTurnedOn = DateTime.Now;
                this._currentLocalState.MenuSettings = this.MenuSettings;


                // The DPI setup runs before the new window is created so that the window opens
                // with the adjusted settings.
                DpiManagement.FixDPI(
                    this.MenuSettings.RunsOnDedicatedMachine,
                    this.MenuSettings.PreferredMonitorNumber,
                    this.MenuSettings.Is4K,
                    this.MenuSettings.Orientation == "Landscape",
                    this.MenuSettings.MonitorDPI);


                MenuWindow oldWindow = null;
                // The old window is hidden first and closed only after the new one is shown, so
                // the screen is never left empty during a reload.
                if (this._menuLoaded)
                {
                    this._dashboardWindow.Hide();
                    oldWindow = this._dashboardWindow;
                }

                _dashboardWindow = new FlexDashboardWindow();

                // The settings are sent to listeners before Show so the menu view has its data
                // when it first renders.
                _mediator.NotifyColleagues("gotomenu", this._menuSettings);
                try
                {
                    this._dashboardWindow.Show();
                }
                catch (NullReferenceException)
                {
                }



                // Only the current window shuts the app down when closed. The replaced window is
                // flagged not to, so closing it does not end the process.
                this._dashboardWindow.DontShutdownOnClose = false;
                this._menuLoaded = true;

                if (oldWindow != null)
                {
                    oldWindow.DontShutdownOnClose = true;
                    oldWindow.Close();
                }

                // Signals the view to close the startup window once a menu is up.
                this.CloseWindow = true;
            }
            catch (Exception ex)
            {
                Log.Error("Error setting Menu Settings", ex);
            }
        }

        /// <summary>
        /// Gets or sets the menu type.
        /// </summary>
        /// <value>The menu type.</value>
        public string MenuType
        {
            get { return this._menuType; }
            set
            {
                this._menuType = value;
                this.OnPropertyChanged(() => this.MenuType);
            }
        }

        /// <summary>
        /// Gets or sets the menu settings.
        /// </summary>
        /// <value>The menu settings.</value>
        public MenuSettings MenuSettings
        {
            get { return this._menuSettings; }
            set
            {
                this._menuSettings = value;
                this.OnPropertyChanged(() => this.MenuSettings);
            }
        }

        /// <summary>
        /// Gets or sets the display location adjustment.
        /// </summary>
        /// <value>The display location adjustment.</value>
        public Thickness DisplayLocationAdjustment
        {
            get { return this._displayLocationAdjustment; }
            set
            {
                this._displayLocationAdjustment = value;
                this.OnPropertyChanged(() => this.DisplayLocationAdjustment);
            }
        }

        /// <summary>
        /// Gets or sets the literal.
        /// </summary>
        /// <value>The literal.</value>
        public string Literal
        {
            get { return this._literal; }
            set
            {
                this._literal = value;
                this.OnPropertyChanged(() => this.Literal);
            }
        }

        /// <summary>
        /// Gets or sets the display date and time.
        /// </summary>
        /// <value>The Display Date And Time.</value>
        public DateTime DisplayTime
        {
            get
            {
                return this._displayTime;
            }

            set
            {
                this._displayTime = value;
                this.OnPropertyChanged(() => this.DisplayTime);
            }
        }

        /// <summary>
        /// Screen Number
        /// </summary>
        public int ScreenNumber
        {
            get
            {
                return this._screenNumber;
            }
            set
            {
                this._screenNumber = value;
                this.OnPropertyChanged(() => this.ScreenNumber);
            }
        }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>The status.</value>
        public string Status
        {
            get
            {
                return this._status;
            }
            set
            {
                this._status = value;
                this.OnPropertyChanged(() => this.Status);
            }
        }

        /// <summary>
        /// Gets or sets the menu visible override.
        /// </summary>
        /// <value>The menu visible override.</value>
        public bool MenuVisibleOverride
        {
            get
            {
                return this._menuVisibleOverride;
            }

            set
            {
                this._menuVisibleOverride = value;
                this.OnPropertyChanged(() => this.MenuVisibleOverride);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [menu visible].
        /// </summary>
        /// <value><c>true</c> if [menu visible]; otherwise, <c>false</c>.</value>
        public bool MenuVisible
        {
            get
            {
                return _menuVisible;
            }

            set
            {
                _menuVisible = value;
                OnPropertyChanged(() => MenuVisible);
            }
        }

        /// <summary>
        /// Gets or sets the show setup command
        /// </summary>
        /// <value>
        /// Show Setup Command.
        /// </value>
        public DelegateCommand ShowSetupCommand { get; set; }

        /// <summary>
        /// Gets or sets the already installed message.
        /// </summary>
        /// <value>The message displayed when the Menu is already installed.</value>
        public string MenuInstalledMessage
        {
            get
            {
                return this._menuInstalledMessage;
            }
            set
            {
                this._menuInstalledMessage = value;
                OnPropertyChanged(() => MenuInstalledMessage);
            }
        }

        /// <summary>
        /// Gets or sets the count of currently installed menus
        /// </summary>
        /// <value>The number of menu already installed.</value>
        public string InstalledMenuCount
        {
            get
            {
                return this._installedMenuCount;
            }
            set
            {
                this._installedMenuCount = value;
                this.OnPropertyChanged(() => this.InstalledMenuCount);
            }
        }

        /// <summary>
        /// Gets or sets the entered menu id.
        /// </summary>
        /// <value>The Entered Menu Id.</value>
        public string EnteredMenuId
        {
            get
            {
                return this._enteredMenuId;
            }

            set
            {
                this._enteredMenuId = value;
                this.OnPropertyChanged(() => this.EnteredMenuId);
                // The id must be exactly 24 lowercase hex characters after trimming. A null value
                // throws here.
                this.MenuIdOk = this._enteredMenuId.Trim().Length == 24 && Regex.IsMatch(this._enteredMenuId.Trim(), "^[0-9a-f]+$");
            }
        }

        /// <summary>
        /// Gets or sets the menu id ok.
        /// </summary>
        /// <value>The Menu ID Ok Flag</value>
        public bool MenuIdOk
        {
            get
            {
                return this._menuIdOk;
            }

            set
            {
                this._menuIdOk = value;
                this.OnPropertyChanged(() => this.MenuIdOk);
            }
        }

        /// <summary>
        /// Reads the menu settings.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>The Menu Setup Id</returns>
        private string ReadMenuSettings(string fileName)
        {
            try
            {
                // Any failure, including a missing file or bad XML, becomes an empty string, which
                // callers treat as no valid id.
                var textReader = new StreamReader(fileName);
                using (textReader)
                {
                    var deserializer = new XmlSerializer(typeof(InstallInfo));
                    var installInfo = (InstallInfo)deserializer.Deserialize(textReader);
                    var menuId = installInfo.MenuId ?? string.Empty;
                    return menuId;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error Reading Menu Configuration File", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// First Run after install.
        /// </summary>
        private void TestMenuSettings(MenuSettings menuSettings)
        {
            try
            {
                if (menuSettings != null)
                {
                    // The file is written only after the service has returned settings for the id,
                    // so a rejected id never replaces a saved one.
                    TextWriter textWriter = new StreamWriter(this._configFileName);
                    using (textWriter)
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(InstallInfo));
                        var installInfo = new InstallInfo
                        {
                            MenuId = this._menuId.Trim()
                        };
                        serializer.Serialize(textWriter, installInfo);
                    }

                    this._visualStateManager.GoToState("Default");
                    this.LoadMenuSettings();
                }
                else
                {
                    MessageBox.Show("Invalid Menu ID", "SelnoNia", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Checks the connection.
        /// </summary>
        /// <returns>True if there is an internet connection, false otherwise</returns>
        private bool CheckConnection()
        {
            var wclient = new WebClient();
            try
            {
                // Opening the stream is enough to prove that the site is reachable; the body is
                // never read. A run pointed at another dashboard server checks that server.
                var address = ZalroDex.Services.Services.DashboardService.ServerAddress;
                using (var stream = wclient.OpenRead(string.IsNullOrEmpty(address) ? "https://server.selnonia.example/" : address))
                {
                }

                return true;
            }
            catch (WebException ex)
            {
                // A response the client cannot parse still proves the host answered, so it counts
                // as connected.
                if (ex.Message.Contains("protocol violation"))
                {
                    return true;
                }

                Log.Error("During Menu Startup, the Internet was not available", ex);
                return false;
            }
        }

        /// <summary>
        /// Firsts the time.
        /// </summary>
        private void FirstTime()
        {
            if (!Directory.Exists(this._configDirName))
            {
                Directory.CreateDirectory(this._configDirName);
            }

            if (WindowsUserPermissions.IsAdministrator())
            {
                WindowsUserPermissions.GrantAccess(this._configDirName);
            }

            // The same rule as MenuIdOk: exactly 24 lowercase hex characters after trimming,
            // checked again here because the command can run regardless of that flag.
            if (this.EnteredMenuId == null || !Regex.IsMatch(this.EnteredMenuId.Trim(), "^[0-9a-f]+$")
                || this.EnteredMenuId.Trim().Length != 24)
            {
                MessageBox.Show("Invalid Menu ID", "SelnoNia", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else
            {

                // Lowercasing is effectively a no-op because the regex already allows only
                // lowercase characters. The trimmed id is checked, asked for and stored.
                this._menuId = this.EnteredMenuId.Trim().ToLowerInvariant();
                //Check to see if this menu has already been installed
                if (this._alreadyInstalledMenus.Contains(this._menuId))
                {
                    MessageBox.Show("This Menu has already been installed", "SelnoNia", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else
                {
                    // The callback saves the id and loads the menu. A service error is reported
                    // afterwards through CurrentException.
                    this._dashboardService.CallDashboardGetMethodSync("MenuSettings/" + this._menuId, typeof(MenuSettings), o => this.TestMenuSettings((MenuSettings)o));
                    if (this._dashboardService.CurrentException != null)
                    {
                        MessageBox.Show("Invalid Menu ID", "SelnoNia", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
            }
        }

        /// <summary>
        /// Cancel First Time
        /// </summary>
        private void CancelFirstTime()
        {
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Shows the setup.
        /// </summary>
        private void ShowSetup()
        {
            MenuSetupWindow menuSetupWindow = new MenuSetupWindow();
            // The message is sent before ShowDialog because the dialog call blocks, so the setup
            // view model must already hold its data.
            _mediator.NotifyColleagues("gotosettings", this.ScreenNumber);
            menuSetupWindow.ShowDialog();
        }

        /// <summary>
        /// Install Info.
        /// </summary>
        public class InstallInfo
        {
            /// <summary>
            /// Gets or sets the menu id.
            /// </summary>
            /// <value>The menu id.</value>
            public string MenuId { get; set; }
        }
    }
}
