/*
 * Backs the settings window for the current venue. The constructor takes the venue from the shared
 * local state, wires each command and loads the menus and the company's users. Editor and
 * evaluator windows are built, sent their object by mediator message and then shown. Formula edits
 * come back through updatepricingformula, and a flag set by EditFormula routes each one to the keg
 * or the bottle formula. SaveSettings posts the venue with both formulas, and menus and users
 * reload after their editors close.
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
using ZalroDex.Operation.Controls;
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
    /// The venue's settings: its menus (each opens in the menu editor), its pricing formulas (tried
    /// in the formula evaluator, their variables edited in the formula editor, saved with the venue),
    /// its multi items, the company's users (each opens in the user editor) and the Spotify sign-in.
    /// Storage locations and taps are shown as the main window loaded them.
    /// </summary>
    [ExportViewModel("SettingsViewModel")]
    public class SettingsViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SettingsViewModel));
        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly ISpotifyService _spotifyService;
        private readonly CurrentLocalState _currentLocalState;
        private StoreLocation _storeLocation;
        private ObservableCollection<MenuSettings> _menus;
        private MenuSettings _currentMenu;
        private ObservableCollection<User> _users;
        private User _selectedUser;
        /// <summary>
        /// Chooses which formula the pending editor result replaces: true for the keg
        /// PricingFormula, false for BottlePricingFormula.
        /// </summary>
        private bool _editingKegFormula;

        [ImportingConstructor]
        public SettingsViewModel(IDashboardService dashboardService, IMediator mediator, ISpotifyService spotifyService)
        {
            // Configures log4net from that file each time a settings view model is built.
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
            _dashboardService = dashboardService;
            _mediator = mediator;
            // Registration lets the mediator deliver updatepricingformula to UpdatePricingFormula.
            _mediator.Register(this);
            _spotifyService = spotifyService;
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            // This is the same StoreLocation object that the local state holds, so formula edits
            // show up there at once, before any save.
            StoreLocation = _currentLocalState.StoreLocation;
            EditMenuCommand = new DelegateCommand(EditMenu);
            MultiItemsCommand = new DelegateCommand(MultiItems);
            // The lambdas read the formula when the command runs, so they see edits made after
            // construction.
            EvaluateKegFormulaCommand = new DelegateCommand(() => EvaluateFormula("Kegs", StoreLocation.PricingFormula));
            EvaluateBottleFormulaCommand = new DelegateCommand(() => EvaluateFormula("Bottles", StoreLocation.BottlePricingFormula));
            EditKegFormulaCommand = new DelegateCommand(() => EditFormula(true, StoreLocation.PricingFormula));
            EditBottleFormulaCommand = new DelegateCommand(() => EditFormula(false, StoreLocation.BottlePricingFormula));
            SpotifyAuthorizationCommand = new DelegateCommand(SpotifyAuthorization);
            EditUserCommand = new DelegateCommand(EditUser);
            SaveCommand = new DelegateCommand(SaveSettings);
            GetMenus();
            GetUsers();
        }

        public DelegateCommand EditMenuCommand { get; set; }
        public DelegateCommand MultiItemsCommand { get; set; }
        public DelegateCommand EvaluateKegFormulaCommand { get; set; }
        public DelegateCommand EvaluateBottleFormulaCommand { get; set; }
        public DelegateCommand EditKegFormulaCommand { get; set; }
        public DelegateCommand EditBottleFormulaCommand { get; set; }
        public DelegateCommand SpotifyAuthorizationCommand { get; set; }
        public DelegateCommand EditUserCommand { get; set; }
        public DelegateCommand SaveCommand { get; set; }

        /// <summary>
        /// The venue; the formula boxes edit its PricingFormula and BottlePricingFormula.
        /// </summary>
        public StoreLocation StoreLocation
        {
            get { return _storeLocation; }
            set
            {
                _storeLocation = value;
                OnPropertyChanged(() => StoreLocation);
            }
        }

        public ObservableCollection<MenuSettings> Menus
        {
            get { return _menus; }
            set
            {
                _menus = value;
                OnPropertyChanged(() => Menus);
            }
        }

        public MenuSettings CurrentMenu
        {
            get { return _currentMenu; }
            set
            {
                _currentMenu = value;
                OnPropertyChanged(() => CurrentMenu);
            }
        }

        public ObservableCollection<User> Users
        {
            get { return _users; }
            set
            {
                _users = value;
                OnPropertyChanged(() => Users);
            }
        }

        public User SelectedUser
        {
            get { return _selectedUser; }
            set
            {
                _selectedUser = value;
                OnPropertyChanged(() => SelectedUser);
            }
        }

        public IEnumerable<StorageLocation> StorageLocations
        {
            // Read from the local state on each get; no change is raised here when that list
            // changes.
            get { return _currentLocalState.StorageLocations; }
        }

        public IEnumerable<Tap> Taps
        {
            get { return _currentLocalState.Taps; }
        }

        /// <summary>
        /// The formula editor's result replaces the formula it was opened on.
        /// </summary>
        [MediatorMessageSink("updatepricingformula", ParameterType = typeof(string))]
        public void UpdatePricingFormula(string pricingFormula)
        {
            // Example: after EditBottleFormulaCommand runs, _editingKegFormula is false, so the
            // result goes to BottlePricingFormula.
            if (_editingKegFormula)
            {
                StoreLocation.PricingFormula = pricingFormula;
            }
            else
            {
                StoreLocation.BottlePricingFormula = pricingFormula;
            }
            // The venue is the same object as before, so change is raised on StoreLocation for the
            // formula boxes to refresh.
            OnPropertyChanged(() => StoreLocation);
        }

        private void GetMenus()
        {
            try
            {
                // A null result becomes an empty list, and menus are sorted by name. A thrown
                // error is logged, and Menus keeps its earlier value.
                _dashboardService.CallDashboardGetMethod(string.Format("StoreMenuSettings/{0}/{1}", StoreLocation.CompanyId, StoreLocation.LocationId),
                    typeof(IEnumerable<MenuSettings>), o => Menus = new ObservableCollection<MenuSettings>(((IEnumerable<MenuSettings>)o ?? new List<MenuSettings>()).OrderBy(m => m.MenuName)));
            }
            catch (Exception ex)
            {
                Log.Error("Error Getting Menus", ex);
            }
        }

        private void GetUsers()
        {
            // Unlike GetMenus, this has no try, so a thrown error goes to the caller; a null
            // result also becomes an empty list, sorted by display name.
            _dashboardService.CallDashboardGetMethodSync(string.Format("Users/{0}", StoreLocation.CompanyId), typeof(IEnumerable<User>),
                o => Users = new ObservableCollection<User>(((IEnumerable<User>)o ?? new List<User>()).OrderBy(u => u.DisplayName)));
        }

        private void EditUser()
        {
            if (SelectedUser == null) return;
            var userWindow = new UserWindow();
            _mediator.NotifyColleagues("selectuser", SelectedUser);
            // Users reload only when the dialog returns true.
            if (userWindow.ShowDialog() == true)
            {
                // The reload comes first because the reselection below searches the new Users
                // list.
                GetUsers();
                // Reselects the saved user by matching Id to the dialog's NewUser.EntityId;
                // SingleOrDefault gives null when nothing matches and throws if two users share
                // that Id.
                SelectedUser = Users.SingleOrDefault(u => u.Id == userWindow.NewUser.EntityId);
            }
        }

        /// <summary>
        /// The venue with its pricing formulas as edited here.
        /// </summary>
        private void SaveSettings()
        {
            // Posts the whole venue. A false result logs the service's CurrentException and shows
            // a box; success shows nothing.
            if (!_dashboardService.CallDashboardPostMethodSync("StoreLocation", StoreLocation))
            {
                Log.Error("Error Saving Settings", _dashboardService.CurrentException);
                MessageBox.Show("Error Saving Settings", "Settings", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void EditMenu()
        {
            if (CurrentMenu == null) return;
            var menuWindow = new MenuWindow();
            _mediator.NotifyColleagues("selectmenu", CurrentMenu);
            menuWindow.ShowDialog();
            // Menus reload after the menu dialog closes, whatever its result.
            GetMenus();
        }

        private void MultiItems()
        {
            var multiItemListWindow = new MultiItemListWindow();
            // The list window is built first and then gets only the bare getmultiitemlist message.
            _mediator.NotifyColleagues("getmultiitemlist");
            multiItemListWindow.ShowDialog();
        }

        private void EvaluateFormula(string pricingFormulaType, string pricingFormula)
        {
            var evaluatePricingFormulaWindow = new EvaluatePricingFormulaWindow();
            // The type, Kegs or Bottles, is sent before the formula itself.
            _mediator.NotifyColleagues("usepricingformulatype", pricingFormulaType);
            _mediator.NotifyColleagues("usepricingformula", pricingFormula);
            evaluatePricingFormulaWindow.ShowDialog();
        }

        private void EditFormula(bool kegFormula, string pricingFormula)
        {
            // Set before the window opens, so the result that comes back through
            // updatepricingformula lands on the right formula.
            _editingKegFormula = kegFormula;
            var userEditPricingFormulaWindow = new UserEditPricingFormulaWindow();
            // A venue with no formula yet sends an empty string.
            _mediator.NotifyColleagues("usepricingformula", pricingFormula ?? "");
            userEditPricingFormulaWindow.ShowDialog();
        }

        /// <summary>
        /// Spotify's sign-in page; the account is linked when it returns to the redirect address.
        /// </summary>
        private void SpotifyAuthorization()
        {
            try
            {
                // Both the Uri lookup and the window are inside the try, so a failure in either is
                // logged and shown with its message.
                var spotifyAuthorizationWindow = new SpotifyAuthorizationWindow(_spotifyService.GetAuthorizationUri());
                // A dialog result of false or null tells the user the account was not linked.
                if (spotifyAuthorizationWindow.ShowDialog() != true)
                {
                    MessageBox.Show("The Spotify account was not linked", "Spotify", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error Opening Spotify Authorization", ex);
                MessageBox.Show("Error Opening Spotify Authorization: " + ex.Message, "Spotify", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
    }
}
