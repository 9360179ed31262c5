/*
 * Loads the distributors for the current store location, marks the ones the location already uses,
 * and lets the user add or edit distributors, link or unlink one, and set its delivery days. A
 * "selectdistributorlist" mediator message runs GetDistributors, which reads the company and
 * location ids from the shared local state and asks the dashboard service for the location's
 * distributor links. That request's callback then requests all distributors, and the second
 * callback computes distances, sets InUse flags and publishes a name-sorted list. Picking
 * CurrentDistributor looks up its link in _localDistributors, which rebuilds the weekday
 * checkboxes, so GetDistributors must have completed before a distributor is selected or a link is
 * made.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.ViewModelLocator;
using WPF.MVVMFramework.Services.Contracts;
using log4net;
using WPF.MVVMFramework.Services.CommonServices;
using System.IO;
using log4net.Config;
using ZalroDex.Services.ServiceInterfaces;
using ZalroDex.Common.Models;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Models;
using System.Windows;
using ZalroDex.Operation.Views;
using ZalroDex.Operation.Utilities;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace ZalroDex.Operation.ViewModels
{
    /// <summary>
    /// Exported by name through the framework's ExportViewModel attribute, with its services
    /// supplied by the importing constructor.
    /// </summary>
    [ExportViewModel("AvailableDistributorsViewModel")]
    public class AvailableDistributorsViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(AvailableDistributorsViewModel));
        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;

        /// <summary>
        /// Shared local state holding the selected store location, read for ids, names and
        /// coordinates.
        /// </summary>
        private readonly CurrentLocalState _currentLocalState;

        //data properties
        private string _companyId;
        /// <summary>
        /// The company and location ids are filled only by GetDistributors, and the reloads in
        /// NewDistributor and EditDistributor reuse them to build their request paths.
        /// </summary>
        private string _locationId;
        private string _storeName;
        private string _storeTimeZone;

        /// <summary>
        /// Links between this location and its distributors, as loaded from the service plus
        /// unsaved ones added by MakeNewLocalDistributor, which lets a new link be found before it
        /// is saved.
        /// </summary>
        private List<StoreLocationDistributor> _localDistributors;
        private Distributor _currentDistributor;
        private StoreLocationDistributor _currentLocalDistributor;
        private ObservableCollection<Distributor> _availableDistributors;
        private ObservableCollection<CheckboxSelection> _weekdayList;

        // status properties
        private bool _loadingDistributors;

        // command construction
        [ImportingConstructor]
        public AvailableDistributorsViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            // Loads log4net settings from a file path relative to the working directory, each time
            // an instance is built.
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));

            _dashboardService = dashboardService;
            _mediator = mediator;
            // Registering lets the mediator call the methods marked with MediatorMessageSink, such
            // as GetDistributors.
            _mediator.Register(this);

            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            NewDistributorCommand = new DelegateCommand(NewDistributor);
            EditDistributorCommand = new DelegateCommand(EditDistributor);
            MakeNewLocalDistributorCommand = new DelegateCommand(MakeNewLocalDistributor);
            SaveLocalDistributorCommand = new DelegateCommand(SaveLocalDistributor);
            CancelLocalDistributorChangeCommand = new DelegateCommand(CancelLocalDistributorChange);
            WeekdayCheckedCommand = new DelegateCommand<CheckboxSelection>(WeekdayChecked);
            WeekdayUncheckedCommand = new DelegateCommand<CheckboxSelection>(WeekdayUnchecked);
            OrderHistoryCommand = new DelegateCommand(OrderHistory);

        }

        // command properties
        public DelegateCommand NewDistributorCommand { get; set; }
        public DelegateCommand EditDistributorCommand { get; set; }
        public DelegateCommand MakeNewLocalDistributorCommand { get; set; }
        public DelegateCommand SaveLocalDistributorCommand { get; set; }
        public DelegateCommand CancelLocalDistributorChangeCommand { get; set; }
        public DelegateCommand<CheckboxSelection> WeekdayCheckedCommand { get; set; }
        public DelegateCommand<CheckboxSelection> WeekdayUncheckedCommand { get; set; }
        public DelegateCommand OrderHistoryCommand { get; set; }

        // view properties
        public Distributor CurrentDistributor
        {
            get { return _currentDistributor; }
            set
            {
                _currentDistributor = value;
                OnPropertyChanged(() => CurrentDistributor);
                
                if (_currentDistributor != null)
                {
                    // Matches the link by distributor Id, so null means the location does not use
                    // this distributor.
                    CurrentLocalDistributor = _localDistributors.FirstOrDefault(ld => ld.Distributor.Id == _currentDistributor.Id);
                }
                else
                {
                    CurrentLocalDistributor = null;
                }
            }
        }

        public StoreLocationDistributor CurrentLocalDistributor
        {
            get { return _currentLocalDistributor; }
            set
            {
                _currentLocalDistributor = value;
                OnPropertyChanged(() => CurrentLocalDistributor);

                // Rebuilds all seven checkboxes from DeliveryDays for each non-null link, e.g.
                // DeliveryDays {Monday, Friday} checks only those two boxes; a null link leaves
                // WeekdayList as it was. The Value strings are DayOfWeek member names so the check
                // handlers can parse them back.
                if (_currentLocalDistributor != null) 
                    WeekdayList = new ObservableCollection<CheckboxSelection>
                    {
                        new CheckboxSelection{Value = "Monday", Selected=CurrentLocalDistributor.DeliveryDays.Contains(DayOfWeek.Monday)},
                        new CheckboxSelection{Value = "Tuesday", Selected=CurrentLocalDistributor.DeliveryDays.Contains(DayOfWeek.Tuesday)},
                        new CheckboxSelection{Value = "Wednesday", Selected=CurrentLocalDistributor.DeliveryDays.Contains(DayOfWeek.Wednesday)},
                        new CheckboxSelection{Value = "Thursday", Selected=CurrentLocalDistributor.DeliveryDays.Contains(DayOfWeek.Thursday)},
                        new CheckboxSelection{Value = "Friday", Selected=CurrentLocalDistributor.DeliveryDays.Contains(DayOfWeek.Friday)},
                        new CheckboxSelection{Value = "Saturday", Selected=CurrentLocalDistributor.DeliveryDays.Contains(DayOfWeek.Saturday)},
                        new CheckboxSelection{Value = "Sunday", Selected=CurrentLocalDistributor.DeliveryDays.Contains(DayOfWeek.Sunday)}
                    };
            }
        }

        public ObservableCollection<Distributor> AvailableDistributors
        {
            get { return _availableDistributors; }
            set { _availableDistributors = value; OnPropertyChanged(() => AvailableDistributors); }
        }

        public ObservableCollection<CheckboxSelection> WeekdayList
        {
            get { return _weekdayList; }
            set { _weekdayList = value; OnPropertyChanged(() => WeekdayList); }
        }

        public bool LoadingDistributors
        {
            get { return _loadingDistributors; }
            set { _loadingDistributors = value; OnPropertyChanged(() => LoadingDistributors); }
        }

        private void WeekdayChecked(CheckboxSelection weekdayCheckbox)
        {
            // A link can arrive with no DeliveryDays list, so one is created before the first day
            // is added.
            if (CurrentLocalDistributor.DeliveryDays == null)
                CurrentLocalDistributor.DeliveryDays = new List<DayOfWeek>();

            // Turns the checkbox text back into a DayOfWeek; if the text did not parse, showDay
            // would hold the default value, Sunday.
            Enum.TryParse(weekdayCheckbox.Value, out DayOfWeek showDay);
            // The Contains test keeps each day in the list at most once.
            if (!CurrentLocalDistributor.DeliveryDays.Contains(showDay))
            {
                CurrentLocalDistributor.DeliveryDays.Add(showDay);
            }
        }

        private void WeekdayUnchecked(CheckboxSelection weekdayCheckbox)
        {
            // Removes the day only when present, so unchecking a day that is not listed changes
            // nothing.
            Enum.TryParse(weekdayCheckbox.Value, out DayOfWeek showDay);
            if(CurrentLocalDistributor.DeliveryDays.Contains(showDay))
            {
                CurrentLocalDistributor.DeliveryDays.Remove(showDay);
            }
        }

        // notifier summoned from messenger
        [MediatorMessageSink("selectdistributorlist")]
        public void GetDistributors()
        {
            // The ids are read again on every message, so a different store location in the local
            // state is picked up on the next load.
            _companyId = _currentLocalState.StoreLocation.CompanyId;
            _locationId = _currentLocalState.StoreLocation.LocationId;

            // Stays true until SetAvailableDistributors finishes the two-request chain.
            LoadingDistributors = true;
            // The result comes back through the callback, cast to the link sequence and passed on
            // to SetDistributorsInUse.
            _dashboardService.CallDashboardGetMethod($"StoreLocationDistributor/{_companyId}/{_locationId}", typeof(IEnumerable<StoreLocationDistributor>), sld => SetDistributorsInUse(sld as IEnumerable<StoreLocationDistributor>), "");
        }

        private void SetDistributorsInUse(IEnumerable<StoreLocationDistributor> localDistributors)
        {
            // Copied to a List so links can later be added or removed locally.
            _localDistributors = localDistributors.ToList();
            // The distributor list is requested only after the links have been stored, so the
            // InUse flags below are computed against current links.
            _dashboardService.CallDashboardGetMethod($"Distributor/{_companyId}/{_locationId}", typeof(IEnumerable<Distributor>), d => SetAvailableDistributors(d as IEnumerable<Distributor>), "");
        }

        private void SetAvailableDistributors(IEnumerable<Distributor> availableDistributors)
        {
            var availableDistributorsList = availableDistributors.ToList();
            foreach (var ad in availableDistributorsList)
            {
                // Each distributor gets its distance from the store, computed from both latitude
                // and longitude pairs.
                ad.DistanceFromLocation = MapFunctions.Distance(ad.Latitude, ad.Longitude, _currentLocalState.StoreLocation.Latitude, _currentLocalState.StoreLocation.Longitude);
            }
            // Flags every distributor that has a link; those without one keep the InUse value the
            // service sent.
            foreach (var localDistributor in _localDistributors)
            {
                var availableMatch = availableDistributorsList.FirstOrDefault(ad => ad.Id == localDistributor.Distributor.Id);
                if (availableMatch != null)
                {
                    availableMatch.InUse = true;
                }
            }
            // Replacing the whole collection, sorted by name, raises one change notice for the
            // list.
            AvailableDistributors = new ObservableCollection<Distributor>(availableDistributorsList.OrderBy(d => d.DistributorName));
            LoadingDistributors = false;
        }

        private void NewDistributor()
        {
            // A blank distributor stamped with the UTC creation time is sent through the
            // "selectdistributor" message before the dialog opens.
            var newDistributor = new Distributor {DateCreated = DateTime.UtcNow };
            var distributorWindow = new DistributorWindow();
            _mediator.NotifyColleagues("selectdistributor", newDistributor);
            // Clearing the selection also clears CurrentLocalDistributor through its setter.
            CurrentDistributor = null;
            var result = distributorWindow.ShowDialog();
           
            // ShowDialog returns a nullable bool; only true triggers a reload, which refetches
            // distributors and recomputes InUse from the existing links.
            if (result == true)
            {
                LoadingDistributors = true;
                _dashboardService.CallDashboardGetMethod($"Distributor/{_companyId}/{_locationId}", typeof(IEnumerable<Distributor>), d => SetAvailableDistributors(d as IEnumerable<Distributor>), "");
            }
        }

        private void EditDistributor()
        {
            var distributorWindow = new DistributorWindow();
            // Sends the current selection, which may be null if nothing is selected.
            _mediator.NotifyColleagues("selectdistributor", CurrentDistributor);
            var result = distributorWindow.ShowDialog();
            if (result == true)
            {
                LoadingDistributors = true;
                _dashboardService.CallDashboardGetMethod($"Distributor/{_companyId}/{_locationId}", typeof(IEnumerable<Distributor>), d => SetAvailableDistributors(d as IEnumerable<Distributor>), "");
            }
        }

        private void MakeNewLocalDistributor()
        {
            // A new link for the selected distributor, filled with company and location details
            // from the local state; it has no Id until it is saved.
            CurrentLocalDistributor = new StoreLocationDistributor {Distributor = CurrentDistributor, CompanyId = _currentLocalState.StoreLocation.CompanyId, CompanyName = _currentLocalState.StoreLocation.CompanyName, LocationId = _currentLocalState.StoreLocation.LocationId, LocationName = _currentLocalState.StoreLocation.StoreName };
            
            // The InUse flag changes on an item, not the collection, so the collection change
            // notice is raised by hand.
            var availableBrand = AvailableDistributors.FirstOrDefault(ad => ad.Id == CurrentLocalDistributor.Distributor.Id);
            if (availableBrand != null)
            {
                availableBrand.InUse = true;
                OnPropertyChanged(() => AvailableDistributors);
            }
            
            // Adding to the local list lets reselecting the distributor find this link before it
            // is saved.
            _localDistributors.Add(CurrentLocalDistributor);
        }

        private void SaveLocalDistributor()
        {
            // Posts synchronously, then reloads both lists so the stored link, with its Id,
            // replaces the local copy.
            _dashboardService.CallDashboardPostMethodSync("StoreLocationDistributor", CurrentLocalDistributor);
            GetDistributors();
        }

        private void OrderHistory()
        {
            var orderHistoryWindow = new OrderHistoryWindow();
            // The window's view model receives the distributor Id through
            // "selectlocationdistributor" before the dialog opens.
            _mediator.NotifyColleagues("selectlocationdistributor", CurrentDistributor.Id);
            orderHistoryWindow.ShowDialog();
        }

        private void CancelLocalDistributorChange()
        {
            // Unlinks only after the user answers Yes.
            if (System.Windows.MessageBox.Show($"Are you sure you no longer wish to use {CurrentDistributor.DistributorName} as a distributor?", "Local Distributor", MessageBoxButton.YesNo, MessageBoxImage.Question) ==
                MessageBoxResult.Yes)
            {
                CurrentDistributor.InUse = false;
                OnPropertyChanged(()  => AvailableDistributors);
                OnPropertyChanged(() => CurrentDistributor);
           
                // The link leaves the local list whether or not it was ever saved.
                _localDistributors.Remove(CurrentLocalDistributor);
                // Links without an Id exist only in the local list, so no delete request is sent
                // for them.
                if (!string.IsNullOrEmpty(CurrentLocalDistributor.Id))
                {
                    _dashboardService.CallDashboardDeleteMethod($"StoreLocationDistributor/{CurrentLocalDistributor.Id}");
                }
                
                // Clearing the link before the reload stops the weekday handlers from editing the
                // removed link.
                CurrentLocalDistributor = null;
                GetDistributors();

                OnPropertyChanged(() => AvailableDistributors);
            }
        }
    }
}
