/*
 * Edits one report schedule that arrives through the "selectreportschedule" message, which also
 * rebuilds the seven weekday checkboxes from the schedule's OnDays. The check and uncheck commands
 * add and remove day names in OnDays directly, so the list is changed in place on the object the
 * sender passed. Saving checks the recurrence fields, fills in the time zone, end-date flag and
 * audit fields, posts the schedule synchronously and then sets CloseWindow to true and back to
 * false to signal the view. GotoReportSchedule must run before any command, since every command
 * reads CurrentReportSchedule.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.Reporting;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Models;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels
{
    [ExportViewModel("ScheduledReportViewModel")]
    public class ScheduledReportViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ScheduledReportViewModel));

        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        /// <summary>
        /// Store and user values are read from local state again on every "selectreportschedule"
        /// message.
        /// </summary>
        private string _companyId;
        private string _locationId;
        private string _userName;
        private List<StoreHours> _storeHours;
        private ReportSchedule _currentReportSchedule;
        private ObservableCollection<CheckboxSelection> _weekdayList;
        /// <summary>
        /// Backs CloseWindow, which only ever holds true for the moment between the two assignments
        /// in SaveReportSchedule.
        /// </summary>
        private bool _closeWindow;

        [ImportingConstructor]
        public ScheduledReportViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            log4net.Config.XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));

            _dashboardService = dashboardService;

            _mediator = mediator;
            _mediator.Register(this);

            // The command always asks the save to close the window; only a failure inside the save
            // clears that request.
            SaveCommand = new DelegateCommand(() => SaveReportSchedule(true));
            WeekdayCheckedCommand = new DelegateCommand<CheckboxSelection>(WeekdayChecked);
            WeekdayUncheckedCommand = new DelegateCommand<CheckboxSelection>(WeekdayUnchecked);
        }


        public DelegateCommand SaveCommand { get; set; }

        public DelegateCommand<CheckboxSelection> WeekdayCheckedCommand { get; set; }

        public DelegateCommand<CheckboxSelection> WeekdayUncheckedCommand { get; set; }

        
        public ReportSchedule CurrentReportSchedule
        {
            get => _currentReportSchedule;
            set
            {
                _currentReportSchedule = value;
                OnPropertyChanged(() => CurrentReportSchedule);
            }
        }

        public ObservableCollection<CheckboxSelection> WeekdayList
        {
            get => _weekdayList;
            set
            {
                _weekdayList = value;
                OnPropertyChanged(() => WeekdayList);
            }
        }


        /// <summary>
        /// Bound by the view; a save raises a change to true and immediately another to false, so
        /// each successful save produces a fresh true change.
        /// </summary>
        public bool CloseWindow
        {
            get => _closeWindow;
            set
            {
                _closeWindow = value;
                OnPropertyChanged(() => CloseWindow);
            }
        }

        

        [MediatorMessageSink("selectreportschedule", ParameterType = typeof(ReportSchedule))]
        public void GotoReportSchedule(ReportSchedule thisReportSchedule)
        {
            // Fetched on each message rather than held, so the values follow the current store and
            // user.
            var currentLocalState = CurrentLocalState.GetCurrentLocalState();
            _companyId = currentLocalState.StoreLocation.CompanyId;
            _locationId = currentLocalState.StoreLocation.LocationId;
            _userName = currentLocalState.CurrentUser.DisplayName;
            _storeHours = currentLocalState.StoreLocation.StoreHours;
            CurrentReportSchedule = thisReportSchedule;

            
            
            // The Selected flags need OnDays to be non-null here; each day name must match
            // exactly, e.g. OnDays ["Monday", "Friday"] ticks only those two boxes.
            WeekdayList = new ObservableCollection<CheckboxSelection>
            {
                new CheckboxSelection{ Value = "Monday", Selected = CurrentReportSchedule.OnDays.Contains("Monday")},
                new CheckboxSelection{ Value = "Tuesday", Selected = CurrentReportSchedule.OnDays.Contains("Tuesday")},
                new CheckboxSelection{ Value = "Wednesday", Selected = CurrentReportSchedule.OnDays.Contains("Wednesday")},
                new CheckboxSelection{ Value = "Thursday", Selected = CurrentReportSchedule.OnDays.Contains("Thursday")},
                new CheckboxSelection{ Value = "Friday", Selected = CurrentReportSchedule.OnDays.Contains("Friday")},
                new CheckboxSelection{ Value = "Saturday", Selected = CurrentReportSchedule.OnDays.Contains("Saturday")},
                new CheckboxSelection{ Value = "Sunday", Selected = CurrentReportSchedule.OnDays.Contains("Sunday")},

            };

            
        }


        private void WeekdayChecked(CheckboxSelection weekdayCheckbox)
        {
            // Creates the list on first use so a schedule without days can still gain one.
            if (CurrentReportSchedule.OnDays == null) CurrentReportSchedule.OnDays = new List<string>();
            var checkboxWeekday = weekdayCheckbox.Value;

            // Checking a day that is already listed adds nothing, so each name appears at most
            // once.
            if (!CurrentReportSchedule.OnDays.Contains(checkboxWeekday))
            {
                CurrentReportSchedule.OnDays.Add(checkboxWeekday);
            }
        }

        private void WeekdayUnchecked(CheckboxSelection weekdayCheckbox)
        {
            var checkboxWeekday = weekdayCheckbox.Value;

            // Expects OnDays to exist; removing a day that is not listed leaves the list
            // unchanged.
            if (CurrentReportSchedule.OnDays.Contains(checkboxWeekday))
            {
                CurrentReportSchedule.OnDays.Remove(checkboxWeekday);
            }
        }

        private void SaveReportSchedule(bool closeWindow)
        {
            // Both checks apply only to recurring schedules, and either failure returns before
            // anything is posted, leaving the window open.
            if (CurrentReportSchedule.Recurring && string.IsNullOrEmpty(CurrentReportSchedule.RecurrencePattern))
            {
                MessageBox.Show("Please choose a recurrence pattern", "Report Schedule", MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
                return;
            }

            if (CurrentReportSchedule.Recurring && string.IsNullOrEmpty(CurrentReportSchedule.RecurrenceRange))
            {
                MessageBox.Show("Please choose a range of recurrence", "Report Schedule", MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
                return;
            }

            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                //Setting a default time to be based on the current store time zone (if not already set) so that local time becomes UTC time
                if (string.IsNullOrEmpty(CurrentReportSchedule.ReportScheduleTimeZone))
                {
                    // An existing time zone on the schedule is kept; only an empty one takes the
                    // store's zone.
                    CurrentReportSchedule.ReportScheduleTimeZone = CurrentLocalState.GetCurrentLocalState().StoreLocation.TimeZone;
                }
                // Derived from the chosen range, e.g. "NoEndDate" sets true and any other value
                // sets false.
                CurrentReportSchedule.NoEndDate = CurrentReportSchedule.RecurrenceRange == "NoEndDate";

                // A schedule without an Id gets DateAdded once, while DateUpdated and UpdatedBy
                // change on every save; both dates use local time.
                if (string.IsNullOrEmpty(CurrentReportSchedule.Id))
                    CurrentReportSchedule.DateAdded = DateTime.Now;
                CurrentReportSchedule.DateUpdated = DateTime.Now;
                CurrentReportSchedule.UpdatedBy = _userName;

                _dashboardService.CallDashboardPostMethodSync("ReportSchedule", CurrentReportSchedule);

                // Fields were changed on the same instance, so this notification is needed for
                // bindings to re-read them.
                OnPropertyChanged(() => CurrentReportSchedule);

                //If we are saving a new report schedule, refresh the list of report schedules
                if (CurrentReportSchedule.Id == null)
                {
                    // The result is cast to dynamic so the call to SetReportSchedules is resolved
                    // at run time against its IEnumerable<ReportSchedule> parameter.
                    _dashboardService.CallDashboardGetMethodSync(
                        $"ReportSchedule/{_companyId}/{_locationId}",
                        typeof(IEnumerable<ReportSchedule>), o => SetReportSchedules((dynamic) o));

                }
                
                        
            }
            catch (Exception ex)
            {
                Log.Error("Error Saving ReportSchedule", ex);
                // A failed save keeps the window open so the user can correct and retry.
                closeWindow = false;
                MessageBox.Show("Error Saving ReportSchedule: " + ex.Message, "Error", MessageBoxButton.OK,
                    MessageBoxImage.Hand);
            }
            finally
            {
                Mouse.OverrideCursor = null;
                if (closeWindow)
                {
                    // The true-then-false pair lets the next save raise a change to true again.
                    CloseWindow = true;
                    CloseWindow = false;
                }

            }


        }


        /// <summary>
        /// Takes the first schedule in the returned list whose ScheduleName equals the one being
        /// edited, or null when none matches.
        /// </summary>
        private void SetReportSchedules(IEnumerable<ReportSchedule> adImages)
        {
            var allReports = adImages.FirstOrDefault(e => e.ScheduleName == CurrentReportSchedule.ScheduleName);
        }

       

    }
}
