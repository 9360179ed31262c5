/*
 * Reads this computer's company and location ids from an XML file under the common application
 * data folder. When the file is missing or unreadable, the view switches to the "FirstRun" state.
 * Login sends the typed name and password with the program's version, file time and OS version. A
 * returned User leads to fetching the company's store locations, picking the saved location, and
 * calling the shared local state's SignIn. On success it opens either the multi-venue status
 * window or the main window, sets CloseWindow, and checks for an update. FirstTime saves the ids;
 * CancelFirstTime restores them or quits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Xml.Serialization;

using log4net;
using log4net.Config;

using ZalroDex.Common.Models;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Views;
using ZalroDex.Services.ServiceInterfaces;

using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels
{
    /// <summary>
    /// Signs a user in at the venue that this computer is set up for (company and location ids,
    /// entered once on the first run or after F2), then opens the venue list for staff who manage
    /// several venues and the main window for everyone else.
    /// </summary>
    [ExportViewModel("LoginViewModel")]
    public class LoginViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(LoginViewModel));
        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly IVisualStateManager _visualStateManager;
        private readonly CurrentLocalState _currentLocalState;
        /// <summary>
        /// Fixed in the constructor, e.g. under C:\ProgramData on a usual Windows install, giving
        /// SelnoNia\Operations\InstallInfo.xml.
        /// </summary>
        private readonly string _configDirName;
        private readonly string _configFileName;
        /// <summary>
        /// Null means no usable saved ids; Login then refuses and returns to "FirstRun". It is
        /// replaced only after FirstTime writes the file.
        /// </summary>
        private InstallInfo _installInfo;
        private string _userName;
        private string _password;
        private string _companyId;
        private string _locationId;
        /// <summary>
        /// Set to true once another window has opened; the change is raised like any property so
        /// the view can react to it.
        /// </summary>
        private bool _closeWindow;

        [ImportingConstructor]
        public LoginViewModel(IDashboardService dashboardService, IMediator mediator, IVisualStateManager visualStateManager)
        {
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
            _dashboardService = dashboardService;
            _mediator = mediator;
            _mediator.Register(this);
            _visualStateManager = visualStateManager;
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            LoginCommand = new DelegateCommand(Login);
            CancelCommand = new DelegateCommand(Cancel);
            FirstTimeCommand = new DelegateCommand(FirstTime);
            CancelFirstTimeCommand = new DelegateCommand(CancelFirstTime);

            _configDirName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"SelnoNia\Operations");
            _configFileName = Path.Combine(_configDirName, "InstallInfo.xml");
            // ReadInstallInfo turns any read or parse error into null, so a damaged file behaves
            // like a first run.
            _installInfo = ReadInstallInfo();
            if (_installInfo == null)
            {
                _visualStateManager.GoToState("FirstRun");
            }
            else
            {
                // The fields are filled so the first-run form shows the saved ids; sign-in itself
                // reads _installInfo, not these properties.
                CompanyId = _installInfo.CompanyId;
                LocationId = _installInfo.LocationId;
            }
        }

        public DelegateCommand LoginCommand { get; set; }
        public DelegateCommand CancelCommand { get; set; }
        public DelegateCommand FirstTimeCommand { get; set; }
        public DelegateCommand CancelFirstTimeCommand { get; set; }

        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                OnPropertyChanged(() => UserName);
            }
        }

        /// <summary>
        /// Filled from the window's password box through the hidden txtPassword.
        /// </summary>
        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                OnPropertyChanged(() => Password);
            }
        }

        public string CompanyId
        {
            get { return _companyId; }
            set
            {
                _companyId = value;
                OnPropertyChanged(() => CompanyId);
            }
        }

        public string LocationId
        {
            get { return _locationId; }
            set
            {
                _locationId = value;
                OnPropertyChanged(() => LocationId);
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

        private void Login()
        {
            // Without saved ids there is no company to authenticate against, so the user is sent
            // back to enter them.
            if (_installInfo == null)
            {
                _visualStateManager.GoToState("FirstRun");
                return;
            }

            try
            {
                // GetEntryAssembly can return null, e.g. when the code is hosted from unmanaged
                // code, hence the fallback. The "release date" sent is the assembly file's last
                // write time on this computer.
                var entryAssembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
                var version = entryAssembly.GetName().Version.ToString();
                var releaseDate = new FileInfo(entryAssembly.Location).LastWriteTime;
                // The answer is a User, or null when the name or password is wrong.
                _dashboardService.AuthenticateUser(_installInfo.CompanyId, UserName, Password, version, releaseDate,
                    Environment.OSVersion.ToString(), o => UserAuthenticated(o as User));
            }
            catch (Exception ex)
            {
                Log.Error("Error Signing In", ex);
                MessageBox.Show("Error Signing In", "ZalroDex Operations", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void UserAuthenticated(User user)
        {
            // A null user leaves the login window open, so the user can try again.
            if (user == null)
            {
                MessageBox.Show("Invalid User Name or Password", "ZalroDex Operations", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // The company id comes from the saved file, so editing the CompanyId field without
            // FirstTime has no effect. FirstOrDefault gives null when the list is null or no
            // location has the saved LocationId, and SignIn then receives a null location.
            _dashboardService.CallDashboardGetMethod(string.Format("StoreLocations/{0}", _installInfo.CompanyId), typeof(IEnumerable<StoreLocation>),
                o => OpenStore(user, ((IEnumerable<StoreLocation>)o)?.FirstOrDefault(sl => sl.LocationId == _installInfo.LocationId)));
        }

        private void OpenStore(User user, StoreLocation storeLocation)
        {
            try
            {
                // SignIn records the user and location in the shared local state that other view
                // models read, e.g. the events list reads StoreLocation from it. A false result
                // stops here with the login window still open.
                if (!_currentLocalState.SignIn(user, _installInfo.CompanyId, storeLocation))
                {
                    MessageBox.Show("This user may not sign in at this location", "ZalroDex Operations", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }

                // As in MasterStatusViewModel.GoLocation, the window is built (and its view model
                // registered) before the message is sent.
                if (_currentLocalState.ManagesSeveralVenues)
                {
                    var masterStatus = new MasterStatus();
                    _mediator.NotifyColleagues("setcompany", _installInfo.CompanyId);
                    masterStatus.Show();
                }
                else
                {
                    // Both flags are cleared before the main window is built, so they start false
                    // for this sign-in.
                    _currentLocalState.TapQueueInitalized = false;
                    _currentLocalState.BottleQueueInitalized = false;
                    var mainWindow = new MainWindow();
                    // The location sent is the one now held in the shared local state.
                    _mediator.NotifyColleagues("selectlocation", _currentLocalState.StoreLocation);
                    mainWindow.Show();
                }

                // The login window is asked to close before the update check, and the check runs
                // last.
                CloseWindow = true;
                // Last, so that the program's shutdown for a download closes the opened windows.
                OfferUpdate();
            }
            catch (Exception ex)
            {
                Log.Error("Error Opening Location", ex);
                MessageBox.Show("Error Opening Location", "ZalroDex Operations", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// As the menu display's update check: the server answers the download link of a newer
        /// release of this program, or nothing.
        /// </summary>
        private void OfferUpdate()
        {
            var version = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version.ToString();
            _dashboardService.CallDashboardGetMethodSync($"ApplicationUpdate/Operations/{version.Replace(".", "-")}", typeof(string), u =>
            {
                if (!string.IsNullOrEmpty((string)u))
                {
                    new UpdateWindow { DownloadUri = (string)u }.ShowDialog();
                }
            });
        }

        private void Cancel()
        {
            // Cancel ends the whole application, not only the login window.
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Saves the company and location ids for this computer and returns to the sign-in fields.
        /// </summary>
        private void FirstTime()
        {
            // Both ids are required; whitespace-only input counts as missing.
            if (string.IsNullOrWhiteSpace(CompanyId) || string.IsNullOrWhiteSpace(LocationId))
            {
                MessageBox.Show("Enter the Company Id and the Location Id", "ZalroDex Operations", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            try
            {
                // The directory is created on first save; CreateDirectory also creates any missing
                // parent folders.
                if (!Directory.Exists(_configDirName))
                {
                    Directory.CreateDirectory(_configDirName);
                }

                // The ids are trimmed before saving, and StreamWriter overwrites any earlier file.
                // The bound properties keep the untrimmed text.
                var installInfo = new InstallInfo { CompanyId = CompanyId.Trim(), LocationId = LocationId.Trim() };
                using (TextWriter textWriter = new StreamWriter(_configFileName))
                {
                    new XmlSerializer(typeof(InstallInfo)).Serialize(textWriter, installInfo);
                }

                // The in-memory ids change only after the write succeeds, so a failed save keeps
                // the old ids and the first-run form stays shown.
                _installInfo = installInfo;
                _visualStateManager.GoToState("Default");
            }
            catch (Exception ex)
            {
                Log.Error("Error Writing Configuration File", ex);
                MessageBox.Show("Error Saving the Company and Location", "ZalroDex Operations", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void CancelFirstTime()
        {
            // With no saved ids there is nothing to return to, so cancelling the first run quits.
            if (_installInfo == null)
            {
                Application.Current.Shutdown();
                return;
            }

            // Any edits to the fields are discarded in favour of the saved ids.
            CompanyId = _installInfo.CompanyId;
            LocationId = _installInfo.LocationId;
            _visualStateManager.GoToState("Default");
        }

        /// <summary>
        /// Returns null when the file is missing or when reading or deserializing throws (the
        /// exception is logged).
        /// </summary>
        private InstallInfo ReadInstallInfo()
        {
            try
            {
                if (!File.Exists(_configFileName))
                {
                    return null;
                }

                using (var textReader = new StreamReader(_configFileName))
                {
                    return (InstallInfo)new XmlSerializer(typeof(InstallInfo)).Deserialize(textReader);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error Reading Configuration File", ex);
                return null;
            }
        }

        /// <summary>
        /// The company and location that this computer signs in to.
        /// </summary>
        public class InstallInfo
        {
            /// <summary>
            /// XmlSerializer writes and reads these public properties as elements of the file; the
            /// public nested class with its implicit parameterless constructor is what it needs.
            /// </summary>
            public string CompanyId { get; set; }
            public string LocationId { get; set; }
        }
    }
}
