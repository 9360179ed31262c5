/*
 * Shows the report schedules of the current store and creates, edits and deletes them through the
 * dashboard service. GetReportSchedules, triggered by the "getreportschedulelist" message, copies
 * company and location values from local state into fields that NewReportSchedule later uses, so a
 * load must happen before a new schedule can carry those ids. Editing opens a
 * ScheduledReportWindow and hands it the schedule by sending "selectreportschedule" before
 * ShowDialog; a dialog result of true reloads the list. A new schedule is posted as a placeholder
 * first and deleted again when its dialog is cancelled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ZalroDex.Common.Models.Reporting;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Views;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels
{
    [ExportViewModel("ScheduledReportListViewModel")]
    public class ScheduledReportListViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ScheduledReportListViewModel));

        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;

        /// <summary>
        /// Copied from local state on each load; they stay null until GetReportSchedules has run at
        /// least once.
        /// </summary>
        private string _companyId;
        private string _companyName;
        private string _locationId;
        private string _storeName;
        private string _storeTimeZone;
        private ReportSchedule _currentReportSchedule;
        /// <summary>
        /// Replaced with a new collection on every load, and the same instance is also stored in
        /// local state.
        /// </summary>
        private ObservableCollection<ReportSchedule> _reportSchedules;
        private bool _isLoadingReportSchedules;

        [ImportingConstructor]
        public ScheduledReportListViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            log4net.Config.XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));

            _dashboardService = dashboardService;

           
            _mediator = mediator;
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            NewReportScheduleCommand = new DelegateCommand(NewReportSchedule);
            ReportScheduleDetailCommand = new DelegateCommand(EditReportSchedule);
            DeleteReportScheduleCommand = new DelegateCommand(DeleteReportSchedule);
        }


        public DelegateCommand NewReportScheduleCommand { get; set; }
        public DelegateCommand DeleteReportScheduleCommand { get; set; }
        public DelegateCommand ReportScheduleDetailCommand { get; set; }
        

        public ReportSchedule CurrentReportSchedule
        {
            get => _currentReportSchedule;
            set
            {
                _currentReportSchedule = value;
                OnPropertyChanged(() => CurrentReportSchedule);
            }
        }

        public ObservableCollection<ReportSchedule> ReportSchedules
        {
            get => _reportSchedules;
            set
            {
                _reportSchedules = value;
                OnPropertyChanged(() => ReportSchedules);
            }
        }
       

        /// <summary>
        /// True only while a load is in progress; the list view model clears it after a load and
        /// after creating a schedule.
        /// </summary>
        public bool IsLoadingReportSchedules
        {
            get => _isLoadingReportSchedules;
            set
            {
                _isLoadingReportSchedules = value;
                OnPropertyChanged(() => IsLoadingReportSchedules);
            }
        }

        


        [MediatorMessageSink("getreportschedulelist")]
        public void GetReportSchedules()
        {
            // The async lambda runs on the thread pool and the method returns before the load
            // finishes, so callers cannot wait for it and property changes are raised off the UI
            // thread.
            Task.Factory.StartNew(async () =>
            {
                IsLoadingReportSchedules = true;
                try
                {
                    _companyId = _currentLocalState.StoreLocation.CompanyId;
                    _companyName = _currentLocalState.StoreLocation.CompanyName;
                    _locationId = _currentLocalState.StoreLocation.LocationId;
                    _storeName = _currentLocalState.StoreLocation.StoreName;
                    _storeTimeZone = _currentLocalState.StoreLocation.TimeZone;

                    // Example: company "c1" and location "l7" request "ReportSchedule/c1/l7".
                    var reportSchedules = (IEnumerable<ReportSchedule>)await _dashboardService.DashboardGetMethodAsync(string.Format("ReportSchedule/{0}/{1}", _companyId, _locationId), typeof(IEnumerable<ReportSchedule>));
                    ReportSchedules = new ObservableCollection<ReportSchedule>(reportSchedules);
                    // Local state and this view model now hold the same collection, so later
                    // Remove calls change both.
                    _currentLocalState.ReportSchedules = ReportSchedules;
                }
                catch (Exception ex)
                {
                    Log.Error("Error Getting Report Schedule", ex);
                }
                // Placed after the try/catch so the loading flag clears even when the request
                // fails.
                IsLoadingReportSchedules = false;

            });
        }


        /// <summary>
        /// An async void command handler; every exception inside is caught below, since none could
        /// reach a caller.
        /// </summary>
        private async void NewReportSchedule()
        {

            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                // Company and location values come from the last load, so they are null if no list
                // has been loaded yet.
                var newReportSchedule = new ReportSchedule
                {
                    CompanyId = _companyId,
                    CompanyName = _companyName,
                    LocationId = _locationId,
                    LocationName = _storeName,
                    Active = true,
                    ScheduleName = "(New Report Schedule)",
                    Recurring = true,
                    RecurrenceRange = "NoEndDate",
                    NoEndDate = true
                };

                // The placeholder is posted before the dialog opens; closing the dialog without
                // saving deletes it again.
                _dashboardService.CallDashboardPostMethodSync("ReportSchedule", newReportSchedule);

                // The placeholder is then swapped for the matching entry of the reloaded list,
                // which is the object the dialog edits and whose Id the cancel branch deletes.
                CurrentReportSchedule = newReportSchedule;
                var reportSchedules = (IEnumerable<ReportSchedule>)await _dashboardService.DashboardGetMethodAsync(
                    $"ReportSchedule/{_companyId}/{_locationId}",
                    typeof(IEnumerable<ReportSchedule>));
                ReportSchedules = new ObservableCollection<ReportSchedule>(reportSchedules);
                IsLoadingReportSchedules = false;
                // Matching is by name, so the first schedule named "(New Report Schedule)" is
                // picked; if none is found the result is null and the cancel branch deletes
                // nothing.
                CurrentReportSchedule = ReportSchedules.FirstOrDefault(e => e.ScheduleName == CurrentReportSchedule.ScheduleName);

                // The window exists before the message is sent, and the message goes out before
                // ShowDialog, so any registered receiver holds the schedule before the dialog
                // appears.
                var editWindow = new ScheduledReportWindow();
                _mediator.NotifyColleagues("selectreportschedule", CurrentReportSchedule);
                Mouse.OverrideCursor = null;
                // ShowDialog blocks until the window closes; only a true result keeps the new
                // schedule and reloads the list.
                if (editWindow.ShowDialog() == true)
                {
                    GetReportSchedules();
                }
                else if (CurrentReportSchedule != null)
                {
                    // Cancelling removes the placeholder both on the server and from the bound
                    // list.
                    _dashboardService.CallDashboardDeleteMethod(string.Format("ReportSchedule/{0}", CurrentReportSchedule.Id));
                    ReportSchedules.Remove(CurrentReportSchedule);
                }

            }
            catch (Exception ex)
            {
                Log.Error("Error Creating Report Schedule", ex);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }


        /// <summary>
        /// Does nothing when no schedule is selected; the list is reloaded only when the dialog
        /// returns true.
        /// </summary>
        private void EditReportSchedule()
        {
            if (CurrentReportSchedule != null)
            {
                Mouse.OverrideCursor = Cursors.Wait;

                var editWindow = new ScheduledReportWindow();

                _mediator.NotifyColleagues("selectreportschedule", CurrentReportSchedule);
                Mouse.OverrideCursor = null;
                if (editWindow.ShowDialog() == true)
                {
                    GetReportSchedules();
                }
            }
        }

        private void DeleteReportSchedule()
        {
            // The confirmation is asked before the selection is checked, so answering Yes with
            // nothing selected ends at the return below.
            if (MessageBox.Show("Are you sure you want to delete this Scheduled Report?",
                    "Delete Schedule Report", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) ==
                MessageBoxResult.Yes)
            {
                // Nothing is deleted when no schedule is selected.
                if (CurrentReportSchedule == null)
                {
                    return;
                }
                // Schedules without an Id are only removed from the local list.
                if (!string.IsNullOrEmpty(CurrentReportSchedule.Id))
                {
                    _dashboardService.CallDashboardDeleteMethod(string.Format("ReportSchedule/{0}", CurrentReportSchedule.Id));
                }

                // Removing from the observable collection updates the bound list at once, whether
                // or not a server delete was sent.
                ReportSchedules.Remove(CurrentReportSchedule);
            }
        }

    }
}
