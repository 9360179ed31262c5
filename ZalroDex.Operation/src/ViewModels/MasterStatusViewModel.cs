/*
 * Drives the operations main menu. It lists companies, flags those with problem locations, lists
 * the locations the signed-in user may open, and launches the per-venue, search and report
 * windows. Loading is a chain of dashboard callbacks: the constructor requests "Company",
 * SetCompanies keeps that list and requests "CheckForIssues", SetLocationsWithIssues marks
 * companies and publishes Companies, and choosing a company requests its "StoreLocations", which
 * SetLocations filters by the user's roles and franchises. The shared CurrentLocalState supplies
 * the signed-in user and receives the chosen company and location for other windows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Web;
using System.Windows;

using log4net;
using log4net.Config;

using ZalroDex.Common;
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
    [ExportViewModel("MasterStatusViewModel")]
    public class MasterStatusViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(MasterStatusViewModel));
        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly IVisualStateManager _visualStateManager;
        /// <summary>
        /// Shared state object. It is read for the current user and written with the chosen company
        /// and location before other windows open.
        /// </summary>
        private readonly CurrentLocalState _currentLocalState;
        /// <summary>
        /// Unsorted company list, kept so that issue levels can be merged into it before Companies
        /// is built.
        /// </summary>
        private List<Company> _initialCompanyList;
        /// <summary>
        /// Company id received through "setcompany". It is applied only when SetLocationsWithIssues
        /// next builds the company list.
        /// </summary>
        private string _companyId;
        private bool _closeWindow;
        private ObservableCollection<Company> _companies;
        private Company _selectedCompany;
        private ObservableCollection<StoreLocation> _storeLocations;
        private StoreLocation _selectedStoreLocation;
        private ObservableCollection<StoreLocation> _locationsWithIssues;
        private Uri _barLogoUri;
        private bool _isSuperUser;
        private string _searchText;

        [ImportingConstructor]
        public MasterStatusViewModel(IDashboardService dashboardService, IMediator mediator, IVisualStateManager visualStateManager)
        {
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
            _dashboardService = dashboardService;
            // Set before the first dashboard call below.
            _dashboardService.IsAdminMode = true;
            _mediator = mediator;
            _mediator.Register(this);
            _visualStateManager = visualStateManager;

            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            // The super-user flag decides both the visual state here and, in SetLocations, whether
            // location filtering is skipped.
            IsSuperUser = _currentLocalState.CurrentUser.IsSuperUser;
            if (IsSuperUser)
                _visualStateManager.GoToState("SuperUserState");
            
            GoLocationCommand = new DelegateCommand(GoLocation);
            SearchCommand = new DelegateCommand(Search);
            // Back to the sign-in window; "logout" closes this window and the venue windows opened from it.
            LogOutCommand = new DelegateCommand(() => { new LoginWindow().Show(); _mediator.NotifyColleagues("logout"); });
            RegionReportsCommand = new DelegateCommand(RegionReports);
            ManageReportRegionsCommand = new DelegateCommand(ManageReportRegions);
            ExitMenuCommand = new DelegateCommand(ExitMenu);

            try
            {
                // Starts the load chain. The catch here covers only exceptions thrown by this
                // call, while errors inside the callback are caught within SetCompanies.
                _dashboardService.CallDashboardGetMethod("Company", typeof(IEnumerable<Company>), o => SetCompanies((IEnumerable<Company>)o));
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error Loading Companies", "ZalroDex Operations", MessageBoxButton.OK, MessageBoxImage.Hand);
                Log.Error("Error Loading Companies", ex);
            }
        }

        [MediatorMessageSink("setcompany", ParameterType = typeof(string))]
        public void GotoCompany(string companyId)
        {
            // Only stores the id; the company is selected when SetLocationsWithIssues runs
            // afterwards.
            _companyId = companyId;
        }

        public DelegateCommand NewCompanyCommand { get; set; }
        public DelegateCommand RemoveCompanyCommand { get; set; }
        public DelegateCommand NewLocationCommand { get; set; }
        public DelegateCommand RemoveLocationCommand { get; set; }
        public DelegateCommand GoLocationCommand { get; set; }
        public DelegateCommand LogOutCommand { get; set; }
        public DelegateCommand SearchCommand { get; set; }
        public DelegateCommand RegionReportsCommand { get; set; }
        public DelegateCommand ManageReportRegionsCommand { get; set; }
        public DelegateCommand ToolboxCommand { get; set; }
        public DelegateCommand ExitMenuCommand { get; set; }

        public bool CloseWindow
        {
            get { return _closeWindow; }
            set
            {
                _closeWindow = value;
                OnPropertyChanged(() => CloseWindow);
            }
        }
        public ObservableCollection<Company> Companies
        {
            get { return _companies; }
            set
            {
                _companies = value;
                OnPropertyChanged(() => Companies);
            }
        }
        public Company SelectedCompany
        {
            get { return _selectedCompany; }
            set
            {
                _selectedCompany = value;
                OnPropertyChanged(() => SelectedCompany);

                // The old collection is emptied in place so bound lists clear at once while the
                // new locations are requested.
                if (StoreLocations != null)
                    StoreLocations.Clear();

                // Setting null only clears the list, and no request is made.
                if (_selectedCompany != null)
                    SelectLocations();
            }
        }
        public ObservableCollection<StoreLocation> StoreLocations
        {
            get { return _storeLocations; }
            set
            {
                _storeLocations = value;
                OnPropertyChanged(() => StoreLocations);
            }
        }
        public StoreLocation SelectedStoreLocation
        {
            get { return _selectedStoreLocation; }
            set
            {
                _selectedStoreLocation = value;
                OnPropertyChanged(() => SelectedStoreLocation);

                // An empty or missing logo URL leaves the previous BarLogoUri in place.
                if (!string.IsNullOrEmpty(SelectedStoreLocation?.BarLogoUrl))
                    BarLogoUri = new Uri(SelectedStoreLocation.BarLogoUrl);
            }
        }
        public ObservableCollection<StoreLocation> LocationsWithIssues
        {
            get { return _locationsWithIssues; }
            set
            {
                _locationsWithIssues = value;
                OnPropertyChanged(() => LocationsWithIssues);
            }
        }
        public Uri BarLogoUri
        {
            get { return _barLogoUri; }
            set
            {
                _barLogoUri = value;
                OnPropertyChanged(() => BarLogoUri);
            }
        }
        public bool IsSuperUser
        {
            get { return _isSuperUser; }
            set
            {
                _isSuperUser = value;
                OnPropertyChanged(() => IsSuperUser);
            }
        }
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _searchText = value;
                OnPropertyChanged(() => SearchText);
            }
        }

        private void SetCompanies(IEnumerable<Company> companies)
        {
            try
            {
                _initialCompanyList = companies.ToList();
                // The issue lookup starts only after the company list is stored, because
                // SetLocationsWithIssues merges issue levels into _initialCompanyList.
                _dashboardService.CallDashboardGetMethod("CheckForIssues", typeof(IEnumerable<StoreLocation>), o => SetLocationsWithIssues((IEnumerable<StoreLocation>)o));
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error Setting Companies", "ZalroDex Operations", MessageBoxButton.OK, MessageBoxImage.Hand);
                Log.Error("Error Setting Companies", ex);
            }
        }

        private void SelectLocations()
        {
            try
            {
                _dashboardService.CallDashboardGetMethod(string.Format("StoreLocations/{0}", _selectedCompany.Id), typeof(IEnumerable<StoreLocation>), o => SetLocations((IEnumerable<StoreLocation>)o));
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error Selecting Locations", "ZalroDex Operations", MessageBoxButton.OK, MessageBoxImage.Hand);
                Log.Error("Error Selecting Locations", ex);
            }
        }

        private void SetLocations(IEnumerable<StoreLocation> storeLocations)
        {
            try
            {
                _currentLocalState.CurrentCompanyId = SelectedCompany.Id;
                _currentLocalState.CurrentCompanyName = SelectedCompany.CompanyName;
                // Because && binds tighter than ||, a super user sees every location. Anyone else
                // needs a role for the location, and the first such role must have at least one
                // true bool property (HasPermissions). The location's franchise must also match: a
                // user with no franchise memberships sees only locations with no franchise id, and
                // otherwise the location's franchise id must be among the memberships. For
                // example, a user with a role at location 5 and memberships {A} sees location 5
                // only if its franchise is A.
                List<StoreLocation> filteredStoreLocations = storeLocations.Where(sl => _currentLocalState.CurrentUser.IsSuperUser || _currentLocalState.CurrentUser.UserRoles.Any(ur => ur.LocationId == sl.LocationId) && HasPermissions(_currentLocalState.CurrentUser.UserRoles.First(ur => ur.LocationId == sl.LocationId))  && (_currentLocalState.CurrentUser.FranchiseMemberships.Count == 0 && string.IsNullOrEmpty(sl.FranchiseId) || _currentLocalState.CurrentUser.FranchiseMemberships.Contains(sl.FranchiseId))).ToList();

                // Copies issue levels onto filtered locations that match by company id and
                // location id. LocationsWithIssues is set by SetLocationsWithIssues; if it is
                // still null, this loop throws and the catch below reports the error.
                foreach (StoreLocation locationWithIssue in LocationsWithIssues)
                {
                    StoreLocation locationMatch = filteredStoreLocations.FirstOrDefault(l => l.CompanyId == locationWithIssue.CompanyId && l.LocationId == locationWithIssue.LocationId);
                    if (locationMatch != null)
                    {
                        locationMatch.HasIssue = locationWithIssue.HasIssue;
                    }
                }
                if (_currentLocalState.CurrentUser.CanManageLocations || _currentLocalState.CurrentUser.IsSuperUser)
                {
                    StoreLocations = new ObservableCollection<StoreLocation>(filteredStoreLocations);
                }
                else
                {
                    // Users who are neither location managers nor super users keep only the
                    // locations where they hold a role.
                    StoreLocations = new ObservableCollection<StoreLocation>(filteredStoreLocations.Where(sl => _currentLocalState.CurrentUser.UserRoles.Any(ur => ur.LocationId == sl.LocationId)));
                }

                if (StoreLocations.Count > 0)
                {
                    // Selecting the first location also sets BarLogoUri through the property
                    // setter.
                    SelectedStoreLocation = StoreLocations[0];

                    if (!string.IsNullOrEmpty(SelectedStoreLocation.BarLogoUrl))
                    {
                        BarLogoUri = new Uri(SelectedStoreLocation.BarLogoUrl);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error Setting Locations", "ZalroDex Operations", MessageBoxButton.OK, MessageBoxImage.Hand);
                Log.Error("Error Setting Locations", ex);
            }
        }

        private void SetLocationsWithIssues(IEnumerable<StoreLocation> locationsWithIssues)
        {
            try
            {
                LocationsWithIssues = new ObservableCollection<StoreLocation>(locationsWithIssues);

                foreach (StoreLocation locationWithIssue in LocationsWithIssues)
                {
                    // A company's issue level becomes the higher of its own level and each of its
                    // locations' levels, compared as ints, so levels 1 and 2 give 2.
                    Company companyMatch = _initialCompanyList.FirstOrDefault(c => c.Id == locationWithIssue.CompanyId);
                    if (companyMatch != null)
                        companyMatch.HasIssue = (IssueLevel)Math.Max((int)companyMatch.HasIssue, (int)locationWithIssue.HasIssue);
                }

                // Sorting ignores every "The " in the name, not just a leading one: "The Tap Room"
                // sorts as "Tap Room", and "Over The Top" sorts as "Over Top".
                Companies = new ObservableCollection<Company>(_initialCompanyList.OrderBy(c => c.CompanyName.Replace("The ", "")));

                if (_companyId != null)
                {
                    // Goes through the SelectedCompany setter, so the locations for that company
                    // load. An unknown id yields null, which only clears the location list.
                    SelectedCompany = Companies.FirstOrDefault(c => c.Id == _companyId);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error Setting Locations With Issues", "ZalroDex Operations", MessageBoxButton.OK, MessageBoxImage.Hand);
                Log.Error("Error Setting Locations With Issues", ex);
            }
        }

        [MediatorMessageSink("logout")]
        private void LogOut()
        {
            // Setting true and then false raises two change notifications. The view can react to
            // the true value, and the reset lets a later logout raise the change again.
            CloseWindow = true;
            CloseWindow = false;
        }

        private void GoLocation()
        {
            // Both queue flags are cleared so they do not carry over from a location opened
            // earlier.
            _currentLocalState.TapQueueInitalized = false;
            _currentLocalState.BottleQueueInitalized = false;
            _currentLocalState.StoreLocation = SelectedStoreLocation;

            var mainWindow = new MainWindow();
            // The window is constructed before "selectlocation" is sent and shown after it.
            _mediator.NotifyColleagues("selectlocation", SelectedStoreLocation);
            mainWindow.Show();
        }

        private void Search()
        {
            // The user id goes in the path, and the URL-encoded search text goes in the query
            // string as searchCriteria. A null or empty search sends an empty value.
            _dashboardService.CallDashboardGetMethod(string.Format("FindStoreLocation/{0}", _currentLocalState.CurrentUser.Id), typeof(IEnumerable<StoreLocation>), o => SetSearchResults((IEnumerable<StoreLocation>)o), string.Format("searchCriteria={0}", HttpUtility.UrlEncode(SearchText)));
        }

        private void SetSearchResults(IEnumerable<StoreLocation> searchResults)
        {
            StoreLocationListWindow storeLocationListWindow = new StoreLocationListWindow {StoreLocations = new ObservableCollection<StoreLocation>(searchResults)};
            // Only a dialog result of true with a selection changes the company, and the setter
            // then reloads that company's locations. A result whose company is not in Companies
            // clears the location list instead.
            if (storeLocationListWindow.ShowDialog() == true && storeLocationListWindow.SelectedStoreLocation != null)
            {
                SelectedCompany = Companies.FirstOrDefault(c => c.Id == storeLocationListWindow.SelectedStoreLocation.CompanyId);
            }
        }

        private void RegionReports()
        {
            var reportSelctorWindow = new RegionReportSelectorWindow();
            // The message is sent after the dialog window is constructed but before the modal
            // ShowDialog call blocks.
            _mediator.NotifyColleagues("getreportregion");
            reportSelctorWindow.ShowDialog();
        }

        private void ManageReportRegions()
        {
            var reportRegionsWindow = new ReportRegionsWindow();
            _mediator.NotifyColleagues("getreportregion");
            reportRegionsWindow.ShowDialog();
        }

        private void ExitMenu()
        {
            // Shuts down the whole application, not just this window.
            Application.Current.Shutdown();
        }

        private bool HasPermissions(UserRole userRole)
        {
            // Uses reflection: the role counts as permitted if any public bool property with a
            // public getter returns true. A role whose bool properties are all false has no
            // permissions, and SetLocations filters out its location.
            return userRole.GetType().GetProperties().Where(pi => pi.PropertyType == typeof(bool) && pi.GetGetMethod() != null).Any(pi => (bool)pi.GetGetMethod().Invoke(userRole, null));
        }
    }
}
