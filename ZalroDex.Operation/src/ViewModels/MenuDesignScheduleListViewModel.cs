/*
 * Lists the menu design schedules of the current store location and lets the user create, edit or
 * delete them. A mediator message starts the load, which copies the store's identifiers from local
 * state into fields and fetches the list through the dashboard service. Creating a schedule reuses
 * those cached identifiers, so a load must have run first. Otherwise the new schedule carries null
 * company and location values. Create and edit both broadcast the chosen schedule to mediator
 * colleagues, open the schedule dialog and reload the list when it returns true.
 */
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Views;
using ZalroDex.Common.Models;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using log4net.Config;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels
{
    [ExportViewModel("MenuDesignScheduleListViewModel")]
    public class MenuDesignScheduleListViewModel : NotifyPropertyChangedBase
    {
        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;

        private readonly CurrentLocalState _currentLocalState;

        /// <summary>
        /// These hold the store identity as of the last load and stay null until the first load has
        /// read them.
        /// </summary>
        private string _companyId;
        private string _companyName;
        private string _locationId;
        private string _storeName;
        private string _storeTimeZone;
        private MenuDesignSchedule _currentMenuDesignSchedule;

        private ObservableCollection<MenuDesignSchedule> _menuDesignSchedules;

        private bool _showPreviousMenuDesignSchedules;
        private bool _isLoadingMenuDesignSchedules;

        private static readonly ILog Log = LogManager.GetLogger(typeof(MenuDesignScheduleListViewModel));

        [System.ComponentModel.Composition.ImportingConstructor]
        public MenuDesignScheduleListViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            // The relative path resolves against the process's current directory, and
            // configuration runs again each time this view model is constructed.
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));

            _dashboardService = dashboardService;
            _mediator = mediator;
            // Registration lets the mediator invoke methods marked with MediatorMessageSink, such
            // as GetMenuDesignSchedules.
            _mediator.Register(this);

            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            ShowPreviousMenuDesignSchedules = true;

            NewMenuDesignScheduleCommand = new DelegateCommand(NewMenuDesignSchedule);
            MenuDesignScheduleDetailCommand = new DelegateCommand(EditMenuDesignSchedule);
            DeleteMenuDesignScheduleCommand = new DelegateCommand(DeleteMenuDesignSchedule);
        }

        public DelegateCommand NewMenuDesignScheduleCommand { get; set; }
        public DelegateCommand DeleteMenuDesignScheduleCommand { get; set; }
        public DelegateCommand MenuDesignScheduleDetailCommand { get; set; }

        /// <summary>
        /// This is the selected row; edit and delete act on it and do nothing while it is null.
        /// </summary>
        public MenuDesignSchedule CurrentMenuDesignSchedule
        {
            get { return _currentMenuDesignSchedule; }
            set
            {
                _currentMenuDesignSchedule = value;
                OnPropertyChanged(() => CurrentMenuDesignSchedule);
            }
        }

        /// <summary>
        /// Each load replaces the whole collection instead of changing it, so bindings are told
        /// through this setter's notification.
        /// </summary>
        public ObservableCollection<MenuDesignSchedule> MenuDesignSchedules
        {
            get { return _menuDesignSchedules; }
            set
            {
                _menuDesignSchedules = value;
                OnPropertyChanged(() => MenuDesignSchedules);
            }
        }

        public bool ShowPreviousMenuDesignSchedules
        {
            get { return _showPreviousMenuDesignSchedules; }
            set
            {
                _showPreviousMenuDesignSchedules = value;
                OnPropertyChanged(() => ShowPreviousMenuDesignSchedules);
            }
        }

        public bool IsLoadingMenuDesignSchedules
        {
            get { return _isLoadingMenuDesignSchedules; }
            set
            {
                _isLoadingMenuDesignSchedules = value;
                OnPropertyChanged(() => IsLoadingMenuDesignSchedules);
            }
        }

        /// <summary>
        /// Runs when the "getmenudesignschedulelist" message arrives and starts the work on a
        /// thread-pool task, so it returns before the data is loaded.
        /// </summary>
        [MediatorMessageSink("getmenudesignschedulelist")]
        public void GetMenuDesignSchedules()
        {
            Task.Factory.StartNew(async () =>
            {
                IsLoadingMenuDesignSchedules = true;

                try
                {
                    // Read again on every load, so a change to the local store location takes
                    // effect at the next refresh.
                    _companyId = _currentLocalState.StoreLocation.CompanyId;
                    _companyName = _currentLocalState.StoreLocation.CompanyName;
                    _locationId = _currentLocalState.StoreLocation.LocationId;
                    _storeName = _currentLocalState.StoreLocation.StoreName;
                    _storeTimeZone = _currentLocalState.StoreLocation.TimeZone;

                    // The path is built from the ids; for example company "C1" and location "L7"
                    // give "MenuDesignSchedules/C1/L7". The untyped result is cast to the schedule
                    // sequence.
                    var menuDesignSchedules = (IEnumerable<MenuDesignSchedule>) await _dashboardService.DashboardGetMethodAsync(string.Format("MenuDesignSchedules/{0}/{1}",
                        _companyId, _locationId), typeof(IEnumerable<MenuDesignSchedule>));

                    MenuDesignSchedules = new ObservableCollection<MenuDesignSchedule>(menuDesignSchedules);
                }
                catch (Exception ex)
                {
                    // On failure the error is logged and the previous collection stays in place.
                    Log.Error("Error Getting Ad Images", ex);
                }

                // Sits after the try/catch so the flag clears on success and on failure alike.
                IsLoadingMenuDesignSchedules = false;
            });
        }

        /// <summary>
        /// Declared async void to fit the command delegate, so every exception has to be caught
        /// here.
        /// </summary>
        private async void NewMenuDesignSchedule()
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                // Start and stop dates default to today. The stop time is DateTime.MinValue plus
                // one day minus one minute, which is 23:59 in the current culture's short time
                // format.
                var newMenuDesignSchedule = new MenuDesignSchedule()
                {
                    CompanyId = _companyId,
                    CompanyName = _companyName,
                    LocationId = _locationId,
                    LocationName = _storeName,

                    Active = true,
                    MenuDesignStartDateString = DateTime.Now.Date.ToShortDateString(),
                    MenuDesignStopDateString = DateTime.Now.Date.ToShortDateString(),
                    MenuDesignStopTimeString = DateTime.MinValue.AddDays(1).AddMinutes(-1).ToShortTimeString(),
                    MenuDesignScheduleTimeZone = _storeTimeZone,
                    ScheduleName = "(New Menu Design Schedule)"
                };

                // The post is synchronous and finishes before the reload, so the fetched list
                // already contains the new record.
                _dashboardService.CallDashboardPostMethodSync("MenuDesignSchedule", newMenuDesignSchedule);

                CurrentMenuDesignSchedule = newMenuDesignSchedule;

                // Refresh Menu Design Schedule List
                var menuDesignSchedules = (IEnumerable<MenuDesignSchedule>) await _dashboardService.DashboardGetMethodAsync(string.Format("MenuDesignSchedules/{0}/{1}",
                    _companyId, _locationId), typeof(IEnumerable<MenuDesignSchedule>));

                MenuDesignSchedules = new ObservableCollection<MenuDesignSchedule>(menuDesignSchedules);
                IsLoadingMenuDesignSchedules = false;

                // Selects the first reloaded entry whose name and local start date match the
                // posted object. If none matches, the selection becomes null and null is
                // broadcast.
                CurrentMenuDesignSchedule = MenuDesignSchedules.FirstOrDefault(e => e.ScheduleName == CurrentMenuDesignSchedule.ScheduleName && e.MenuDesignStartDate.ToLocalTime() == CurrentMenuDesignSchedule.MenuDesignStartDate.ToLocalTime());

                // Open Add Schedule Window
                var menuDesignScheduleWindow = new MenuDesignScheduleWindow();
                // Colleagues registered for "selectmenudesignschedule" receive the schedule that
                // the dialog will edit.
                _mediator.NotifyColleagues("selectmenudesignschedule", CurrentMenuDesignSchedule);

                // Cleared before the modal dialog so the wait cursor doesn't stay during editing;
                // the finally block clears it again on the error path.
                Mouse.OverrideCursor = null;
                var result = menuDesignScheduleWindow.ShowDialog();
                // ShowDialog returns a nullable bool, and only an explicit true triggers a reload.
                if (result == true)
                {
                    // Refresh Menu Design Schedule List
                    GetMenuDesignSchedules();
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error Creating Menu Design Schedule", ex);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Opens the same dialog for the existing selection. Unlike creation, it posts nothing
        /// first and catches no exceptions.
        /// </summary>
        private void EditMenuDesignSchedule()
        {
            if (CurrentMenuDesignSchedule != null)
            {
                Mouse.OverrideCursor = Cursors.Wait;

                var menuDesignScheduleWindow = new MenuDesignScheduleWindow();
                _mediator.NotifyColleagues("selectmenudesignschedule", CurrentMenuDesignSchedule);

                Mouse.OverrideCursor = null;
                var result = menuDesignScheduleWindow.ShowDialog();
                if (result == true)
                {
                    // Refresh Menu Design Schedule List
                    GetMenuDesignSchedules();
                }
            }
        }

        private void DeleteMenuDesignSchedule()
        {
            if (CurrentMenuDesignSchedule == null) return;
            if (MessageBox.Show("Are you sure you want to delete this Ad Image?", "Delete Ad Image", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                // A schedule without an Id has no server record, so only one with an Id gets a
                // server delete. The entry is removed from the local list in both cases and no
                // reload follows.
                if (!string.IsNullOrEmpty(CurrentMenuDesignSchedule.Id)) _dashboardService.CallDashboardDeleteMethod(string.Format("MenuDesignSchedule/{0}", CurrentMenuDesignSchedule.Id));
                MenuDesignSchedules.Remove(CurrentMenuDesignSchedule);
            }
        }
    }
}
