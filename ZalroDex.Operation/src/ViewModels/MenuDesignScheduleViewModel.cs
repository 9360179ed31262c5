/*
 * Backs an editor for one menu design schedule. A mediator message hands in the schedule, and its
 * stored date, time, weekday and menu fields are copied into bindable properties. The store's
 * flex-layout menus and menu designs are then loaded from the dashboard service. Weekday and menu
 * check actions write straight into the shared schedule object, and a save rebuilds its
 * menu-to-design lists, date and time strings and audit fields before posting it. After the post,
 * the start instants are computed, either one or a recurring set, and posted as logs under the
 * schedule's Id, which is looked up by name and start date when the schedule is new. The message
 * must arrive before any command runs, since every command reads the schedule and collections it
 * sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using log4net;
using ZalroDex.Services.ServiceInterfaces;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;
using System.Collections.ObjectModel;
using WPF.MVVMFramework.Services.CommonServices;
using Newtonsoft.Json;
using System.ComponentModel.Composition;
using System.IO;
using ZalroDex.Common.Models;
using ZalroDex.Operation.Models;

namespace ZalroDex.Operation.ViewModels
{
    /// <summary>
    /// Exported under this name for the framework's view model locator; MEF fills the importing
    /// constructor.
    /// </summary>
    [ExportViewModel("MenuDesignScheduleViewModel")]
    public class MenuDesignScheduleViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Receives the failures caught in loading, saving and log generation; none of those catch
        /// blocks rethrow.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(MenuDesignScheduleViewModel));
        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        /// <summary>
        /// Company and location ids form the path of every dashboard request; they are set only
        /// when a schedule message arrives.
        /// </summary>
        private string _companyId;
        private string _locationId;
        /// <summary>
        /// Written into UpdatedBy on each save.
        /// </summary>
        private string _userName;
        /// <summary>
        /// Store hours handed to the schedule's recurrence expansion when logs are generated.
        /// </summary>
        private List<StoreHours> _storeHours;
        /// <summary>
        /// Holds the received schedule by reference, so edits made here also show in anything else
        /// that holds the same object.
        /// </summary>
        private MenuDesignSchedule _currentMenuDesignSchedule;

        #region BindingProperties

        private MenuDesignScheduleLog _selectedMenuDesignScheduleInstance;
        public MenuDesignScheduleLog SelectedMenuDesignScheduleInstance
        {
            get { return _selectedMenuDesignScheduleInstance; }
            set
            {
                _selectedMenuDesignScheduleInstance = value;
                OnPropertyChanged(() => SelectedMenuDesignScheduleInstance);
            }
        }

        /// <summary>
        /// Reset to an empty collection each time a schedule message arrives.
        /// </summary>
        private ObservableCollection <MenuDesignScheduleLog> _currentMenuDesignScheduleInstances;
        public ObservableCollection<MenuDesignScheduleLog> CurrentMenuDesignScheduleInstances
        {
            get { return _currentMenuDesignScheduleInstances; }
            set
            {
                _currentMenuDesignScheduleInstances = value;
                OnPropertyChanged(() => CurrentMenuDesignScheduleInstances);
            }
        }

        /// <summary>
        /// Bounds for the date pickers, fixed in the constructor to today and ten years after it.
        /// </summary>
        private DateTime _minimumDate;
        public DateTime MinimumDate
        {
            get { return _minimumDate; }
            set
            {
                _minimumDate = value;
                OnPropertyChanged(() => MinimumDate);
            }
        }

        private DateTime _maximumDate;
        public DateTime MaximumDate
        {
            get { return _maximumDate; }
            set
            {
                _maximumDate = value;
                OnPropertyChanged(() => MaximumDate);
            }
        }

        private DateTime _menuDesignScheduleStartDate;
        public DateTime MenuDesignScheduleStartDate
        {
            get { return _menuDesignScheduleStartDate; }
            set
            {
                _menuDesignScheduleStartDate = value;
                OnPropertyChanged(() => MenuDesignScheduleStartDate);
            }
        }

        private DateTime _menuDesignScheduleStartTime;
        public DateTime MenuDesignScheduleStartTime
        {
            get { return _menuDesignScheduleStartTime; }
            set
            {
                _menuDesignScheduleStartTime = value;
                OnPropertyChanged(() => MenuDesignScheduleStartTime);
            }
        }

        /// <summary>
        /// Filled from the stored stop string and used to set NextDay; save does not read it,
        /// because the stop date is recomputed from the start date and NextDay.
        /// </summary>
        private DateTime _menuDesignScheduleStopDate;
        public DateTime MenuDesignScheduleStopDate
        {
            get { return _menuDesignScheduleStopDate; }
            set
            {
                _menuDesignScheduleStopDate = value;
                OnPropertyChanged(() => MenuDesignScheduleStopDate);
            }
        }

        private DateTime _menuDesignScheduleStopTime;
        public DateTime MenuDesignScheduleStopTime
        {
            get { return _menuDesignScheduleStopTime; }
            set
            {
                _menuDesignScheduleStopTime = value;
                OnPropertyChanged(() => MenuDesignScheduleStopTime);
            }
        }

        /// <summary>
        /// True when the stop falls on the day after the start. For a 22:00 start and a 02:00 stop
        /// it must be set, since save adds one day to the start date to get the stop date.
        /// </summary>
        private bool _nextDay;
        public bool NextDay
        {
            get { return _nextDay; }
            set
            {
                _nextDay = value;
                OnPropertyChanged(() => NextDay);
            }
        }

        /// <summary>
        /// Both sunset flags are copied in from the schedule on load and written back unchanged on
        /// save.
        /// </summary>
        private bool _useSunsetForStartTime;
        public bool UseSunsetForStartTime
        {
            get { return _useSunsetForStartTime; }
            set
            {
                _useSunsetForStartTime = value;
                OnPropertyChanged(() => UseSunsetForStartTime);
            }
        }

        private bool _useSunsetForStopTime;
        public bool UseSunsetForStopTime
        {
            get { return _useSunsetForStopTime; }
            set
            {
                _useSunsetForStopTime = value;
                OnPropertyChanged(() => UseSunsetForStopTime);
            }
        }

        private int? _displayDuration;
        public int? DisplayDuration
        {
            get { return _displayDuration; }
            set
            {
                _displayDuration = value;
                OnPropertyChanged(() => DisplayDuration);
            }
        }

        /// <summary>
        /// Holds only menus that use flex layout, sorted by name. Save rebuilds MenusToDisplayOn
        /// from the rows built from this list, so a stored menu id outside it is dropped on the
        /// next save.
        /// </summary>
        private ObservableCollection<MenuSettings> _storeMenus;
        public ObservableCollection<MenuSettings> StoreMenus
        {
            get { return _storeMenus; }
            set
            {
                _storeMenus = value;
                OnPropertyChanged(() => StoreMenus);
            }
        }

        /// <summary>
        /// One row per store menu, holding its selection and its start (active) and stop (default)
        /// design ids; save reads the selected rows in this order.
        /// </summary>
        private ObservableCollection<AssignedMenu> _assignedMenus;
        public ObservableCollection<AssignedMenu> AssignedMenus
        {
            get { return _assignedMenus; }
            set
            {
                _assignedMenus = value;
                OnPropertyChanged(() => AssignedMenus);
            }
        }

        private ObservableCollection <MenuDesign> _menuDesigns;
        public ObservableCollection<MenuDesign> MenuDesigns
        {
            get { return _menuDesigns; }
            set
            {
                _menuDesigns = value;
                OnPropertyChanged(() => MenuDesigns);
            }
        }

        private MenuDesign _activeMmenuDesign;
        public MenuDesign ActiveMenuDesign
        {
            get { return _activeMmenuDesign; }
            set
            {
                _activeMmenuDesign = value;
                OnPropertyChanged(() => ActiveMenuDesign);
            }
        }

        private MenuDesign _defaultMmenuDesign;
        public MenuDesign DefaultMenuDesign
        {
            get { return _defaultMmenuDesign; }
            set
            {
                _defaultMmenuDesign = value;
                OnPropertyChanged(() => DefaultMenuDesign);
            }
        }

        /// <summary>
        /// Seven rows, Monday to Sunday, checked from OnDays. The check commands update OnDays
        /// directly, so save never reads the rows' Selected flags.
        /// </summary>
        private ObservableCollection <CheckboxSelection> _weekdayList;
        public ObservableCollection<CheckboxSelection> WeekdayList
        {
            get { return _weekdayList; }
            set
            {
                _weekdayList = value;
                OnPropertyChanged(() => WeekdayList);
            }
        }

        /// <summary>
        /// Set to true and then back to false after a save that closes, so each close produces a
        /// fresh change from false to true.
        /// </summary>
        private bool _closeWindow;
        public bool CloseWindow
        {
            get { return _closeWindow; }
            set
            {
                _closeWindow = value;
                OnPropertyChanged(() => CloseWindow);
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Configures log4net from a file named after the executable, then registers with the
        /// mediator so the message sink below receives schedules.
        /// </summary>
        [ImportingConstructor]
        public MenuDesignScheduleViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            log4net.Config.XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
            _dashboardService = dashboardService;
            _mediator = mediator;
            _mediator.Register(this);
            SaveCommand = new DelegateCommand(()=> SaveMenuDesignSchedule(true));
            GenerateMenuDesignScheduleInstancesCommand = new DelegateCommand(()=> SaveMenuDesignSchedule(false));
            IsAssignedMenuCheckedCommand = new DelegateCommand<RoutedEventArgs>(IsAssignedMenuChecked);
            WeekdayCheckedCommand = new DelegateCommand<CheckboxSelection>(WeekdayChecked);
            WeekdayUncheckedCommand = new DelegateCommand<CheckboxSelection>(WeekdayUnchecked);
            MinimumDate = DateTime.Today;
            MaximumDate = MinimumDate.AddYears(10);
        }

        public DelegateCommand SaveCommand { get; set; }
        /// <summary>
        /// Runs the same save as SaveCommand, including log generation, but leaves the window open.
        /// </summary>
        public DelegateCommand GenerateMenuDesignScheduleInstancesCommand { get; set; }
        public DelegateCommand<RoutedEventArgs> IsAssignedMenuCheckedCommand { get; set; }
        public DelegateCommand<CheckboxSelection> WeekdayCheckedCommand { get; set; }
        public DelegateCommand<CheckboxSelection> WeekdayUncheckedCommand { get; set; }
               
        #endregion

        #region Public Property

        public MenuDesignSchedule CurrentMenuDesignSchedule
        {
            get { return _currentMenuDesignSchedule; }
            set
            {
                _currentMenuDesignSchedule = value;
                OnPropertyChanged(() => CurrentMenuDesignSchedule);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The mediator calls this for each "selectmenudesignschedule" message. Company, location,
        /// user and store hours are read from the current local state at that moment.
        /// </summary>
        [MediatorMessageSink("selectmenudesignschedule", ParameterType = typeof(MenuDesignSchedule))]
        public void GotoMenuDesignSchedule(MenuDesignSchedule thisMenuDesignSchedule)
        {
            LocalState.CurrentLocalState currentState = LocalState.CurrentLocalState.GetCurrentLocalState();
            _companyId = currentState.StoreLocation.CompanyId;
            _locationId = currentState.StoreLocation.LocationId;
            _userName = currentState.CurrentUser.DisplayName;
            _storeHours = currentState.StoreLocation.StoreHours;
            CurrentMenuDesignScheduleInstances = new ObservableCollection<MenuDesignScheduleLog>();

            CurrentMenuDesignSchedule = thisMenuDesignSchedule;

            // Each stored string is parsed only when present. An empty string leaves the property
            // at its earlier value, which on a reused view model can be a previous schedule's.
            if (!string.IsNullOrEmpty(CurrentMenuDesignSchedule.MenuDesignStartDateString))
                MenuDesignScheduleStartDate = DateTime.SpecifyKind(DateTime.Parse(CurrentMenuDesignSchedule.MenuDesignStartDateString), DateTimeKind.Local);
            if (!string.IsNullOrEmpty(CurrentMenuDesignSchedule.MenuDesignStartTimeString))
                MenuDesignScheduleStartTime = DateTime.SpecifyKind(DateTime.Parse(CurrentMenuDesignSchedule.MenuDesignStartTimeString), DateTimeKind.Local);
            if (!string.IsNullOrEmpty(CurrentMenuDesignSchedule.MenuDesignStopDateString))
                MenuDesignScheduleStopDate = DateTime.SpecifyKind(DateTime.Parse(CurrentMenuDesignSchedule.MenuDesignStopDateString), DateTimeKind.Local);
            if (!string.IsNullOrEmpty(CurrentMenuDesignSchedule.MenuDesignStopTimeString))
                MenuDesignScheduleStopTime = DateTime.SpecifyKind(DateTime.Parse(CurrentMenuDesignSchedule.MenuDesignStopTimeString), DateTimeKind.Local);
            // Compares the parsed dates: a stop date after the start date sets NextDay, and equal
            // dates clear it.
            NextDay = MenuDesignScheduleStopDate > MenuDesignScheduleStartDate;
            UseSunsetForStartTime = CurrentMenuDesignSchedule.UseSunsetForStartTime;
            UseSunsetForStopTime = CurrentMenuDesignSchedule.UseSunsetForStopTime;

            // OnDays must be non-null here. Each weekday is matched by its exact name.
            WeekdayList = new ObservableCollection<CheckboxSelection>
                {
                    new CheckboxSelection{Value = "Monday", Selected = CurrentMenuDesignSchedule.OnDays.Contains("Monday")},
                    new CheckboxSelection{Value = "Tuesday", Selected = CurrentMenuDesignSchedule.OnDays.Contains("Tuesday")} ,
                    new CheckboxSelection{Value = "Wednesday", Selected = CurrentMenuDesignSchedule.OnDays.Contains("Wednesday")} ,
                    new CheckboxSelection{Value = "Thursday", Selected = CurrentMenuDesignSchedule.OnDays.Contains("Thursday")} ,
                    new CheckboxSelection{Value = "Friday", Selected = CurrentMenuDesignSchedule.OnDays.Contains("Friday")} ,
                    new CheckboxSelection{Value = "Saturday", Selected = CurrentMenuDesignSchedule.OnDays.Contains("Saturday")} ,
                    new CheckboxSelection{Value = "Sunday", Selected = CurrentMenuDesignSchedule.OnDays.Contains("Sunday")}    
                };

            // Not awaited, so this method returns before the menus load and the menu collections
            // change later, when the requests finish.
            GetMenus();
        }

        /// <summary>
        /// Loads menus and designs for the current company and location, then builds one
        /// AssignedMenu per flex-layout menu. Any failure is only logged, leaving whichever
        /// collections were already assigned.
        /// </summary>
        private async void GetMenus()
        {
            try
            {
                IEnumerable<MenuSettings> storeMenuList = (IEnumerable<MenuSettings>)await _dashboardService.DashboardGetMethodAsync(string.Format("StoreMenuSettings/{0}/{1}",_companyId,_locationId), typeof (IEnumerable<MenuSettings>));
                StoreMenus = new ObservableCollection<MenuSettings>(storeMenuList.Where(sml=>sml.UseFlexLayout).OrderBy(sm => sm.MenuName));

                IEnumerable<MenuDesign> menuDesignList = (IEnumerable<MenuDesign>)await _dashboardService.DashboardGetMethodAsync(string.Format("MenuDesigns/{0}/{1}", _companyId, _locationId), typeof(IEnumerable<MenuDesign>));
                MenuDesigns = new ObservableCollection<MenuDesign>(menuDesignList.OrderBy(md => md.MenuDesignName));

                AssignedMenus = new ObservableCollection<AssignedMenu>();

                foreach(MenuSettings menu in StoreMenus)
                {
                    // The design lists run parallel to MenusToDisplayOn, so a menu's designs are
                    // read at its index there. With MenusToDisplayOn [m2, m5] and StartMenuDesign
                    // [dA, dB], menu m5 gets dB as its active design. Menus not in the list start
                    // unselected with no designs.
                    AssignedMenu assignedMenu = new AssignedMenu
                        {
                            MenuId = menu.Id,
                            MenuName = menu.MenuName,
                            Selected = CurrentMenuDesignSchedule.MenusToDisplayOn.Contains(menu.Id)
                            , ActiveMenuDesign = CurrentMenuDesignSchedule.MenusToDisplayOn.IndexOf(menu.Id)>=0
                                ? CurrentMenuDesignSchedule.StartMenuDesign[CurrentMenuDesignSchedule.MenusToDisplayOn.IndexOf(menu.Id)]
                                : null
                             ,DefaultMenuDesign = CurrentMenuDesignSchedule.MenusToDisplayOn.IndexOf(menu.Id) >= 0
                                 ? CurrentMenuDesignSchedule.StopMenuDesign[CurrentMenuDesignSchedule.MenusToDisplayOn.IndexOf(menu.Id)]
                                 : null
                        };
                    AssignedMenus.Add(assignedMenu);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error Getting Menus for Menu Design Schedules", ex);
            }
        }

        /// <summary>
        /// Creates OnDays if it is missing and adds the day only once, so repeated check events
        /// leave a single entry.
        /// </summary>
        private void WeekdayChecked(CheckboxSelection weekdayCheckbox)
        {
            if (CurrentMenuDesignSchedule.OnDays == null) CurrentMenuDesignSchedule.OnDays = new List<string>();
            string weekday = weekdayCheckbox.Value;
            if (!CurrentMenuDesignSchedule.OnDays.Contains(weekday))
            {
                CurrentMenuDesignSchedule.OnDays.Add(weekday);
            }
        }

        /// <summary>
        /// Removes the day only if present. Unlike the check handler it does not create OnDays, so
        /// the list read by GotoMenuDesignSchedule is required.
        /// </summary>
        private void WeekdayUnchecked(CheckboxSelection weekdayCheckbox)
        {
            string weekday = weekdayCheckbox.Value;
            if (CurrentMenuDesignSchedule.OnDays.Contains(weekday))
            {
                CurrentMenuDesignSchedule.OnDays.Remove(weekday);
            }
        }

        /// <summary>
        /// Copies the edited state into the schedule, posts it synchronously, then writes its logs.
        /// An exception during the copy or the post shows a message box and cancels the close.
        /// Failures inside log generation are handled there and do not cancel it.
        /// </summary>
        private void SaveMenuDesignSchedule(bool closeWindow)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                // Both design lists are replaced on every save, never appended to.
                CurrentMenuDesignSchedule.StartMenuDesign = new List<string>();
                CurrentMenuDesignSchedule.StopMenuDesign = new List<string>();
                // The menus are stored in the same order as their designs, which GetMenus pairs
                // by index.
                CurrentMenuDesignSchedule.MenusToDisplayOn = AssignedMenus.Where(am => am.Selected).Select(am => am.MenuId).ToList();
                // A selected row with no design chosen adds a null entry, which keeps all three
                // lists aligned by index.
                foreach (AssignedMenu menu in AssignedMenus.Where(am => am.Selected))
                {
                    CurrentMenuDesignSchedule.StartMenuDesign.Add(menu.ActiveMenuDesign);
                    CurrentMenuDesignSchedule.StopMenuDesign.Add(menu.DefaultMenuDesign);
                }

                // Filled from the store only when empty, so a schedule keeps a zone it already
                // has.
                if (string.IsNullOrEmpty(CurrentMenuDesignSchedule.MenuDesignScheduleTimeZone))
                {
                    CurrentMenuDesignSchedule.MenuDesignScheduleTimeZone = LocalState.CurrentLocalState.GetCurrentLocalState()
                        .StoreLocation.TimeZone;
                }

                // The stop date comes from the start date, not from MenuDesignScheduleStopDate.
                // With NextDay set, a 02:00 stop falls on the day after the start.
                CurrentMenuDesignSchedule.MenuDesignStartDate = MenuDesignScheduleStartDate;
                CurrentMenuDesignSchedule.MenuDesignStartTime = DateTime.SpecifyKind(MenuDesignScheduleStartTime, DateTimeKind.Local);
                CurrentMenuDesignSchedule.MenuDesignStopDate = MenuDesignScheduleStartDate.AddDays(NextDay ? 1 : 0);
                CurrentMenuDesignSchedule.MenuDesignStopTime = DateTime.SpecifyKind(MenuDesignScheduleStopTime, DateTimeKind.Local);
                // GotoMenuDesignSchedule and log generation parse these strings back. Dates use
                // yyyy-MM-dd, and times use the current culture's short time format, which drops
                // seconds.
                CurrentMenuDesignSchedule.MenuDesignStartDateString = CurrentMenuDesignSchedule.MenuDesignStartDate.ToString("yyyy-MM-dd");
                CurrentMenuDesignSchedule.MenuDesignStartTimeString = CurrentMenuDesignSchedule.MenuDesignStartTime.ToShortTimeString();
                CurrentMenuDesignSchedule.MenuDesignStopDateString = CurrentMenuDesignSchedule.MenuDesignStopDate.ToString("yyyy-MM-dd");
                CurrentMenuDesignSchedule.MenuDesignStopTimeString = CurrentMenuDesignSchedule.MenuDesignStopTime.ToShortTimeString();
                CurrentMenuDesignSchedule.UseSunsetForStartTime = UseSunsetForStartTime;
                CurrentMenuDesignSchedule.UseSunsetForStopTime = UseSunsetForStopTime;

                // True only when the recurrence range is exactly the text NoEndDate.
                CurrentMenuDesignSchedule.NoEndDate = CurrentMenuDesignSchedule.RecurrenceRange == "NoEndDate";

                // DateAdded is set only for a schedule with no Id; DateUpdated and UpdatedBy are
                // set on every save.
                if (string.IsNullOrEmpty(CurrentMenuDesignSchedule.Id)) CurrentMenuDesignSchedule.DateAdded = DateTime.Now;
                CurrentMenuDesignSchedule.DateUpdated = DateTime.Now;
                CurrentMenuDesignSchedule.UpdatedBy = _userName;

                _dashboardService.CallDashboardPostMethodSync("MenuDesignSchedule", CurrentMenuDesignSchedule);
                // Raised so bindings refresh from the object just posted.
                OnPropertyChanged(() => CurrentMenuDesignSchedule);

                // A schedule that was new still has no Id after the post. The saved record is
                // looked up to learn its Id before logs can be posted under it.
                if (CurrentMenuDesignSchedule.Id == null)
                {
                    _dashboardService.CallDashboardGetMethodSync(string.Format("MenuDesignSchedules/{0}/{1}", _companyId, _locationId), typeof(IEnumerable<MenuDesignSchedule>), o => SetMenuDesignSchedules((IEnumerable<MenuDesignSchedule>)o));
                }
                else
                {
                    GenerateAndSaveMenuDesignScheduleLogs();
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error Saving MenuDesignSchedule", ex);
                MessageBox.Show("Error Saving MenuDesignSchedule: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                closeWindow = false;
            }
            finally
            {
                // The cursor is cleared even on failure.
                Mouse.OverrideCursor = null;
                if (closeWindow)
                {
                    CloseWindow = true;
                    CloseWindow = false;
                }
            }
        }

        /// <summary>
        /// Takes the first returned schedule whose name and start date, compared in local time,
        /// match the current one. If none matches, the Id stays null and no logs are generated. If
        /// two schedules share both values, the first one wins.
        /// </summary>
        private void SetMenuDesignSchedules(IEnumerable<MenuDesignSchedule> menuDesignSchedules)
        {
            MenuDesignSchedule matchingMenuDesignSchedule = menuDesignSchedules.FirstOrDefault(e => e.ScheduleName == CurrentMenuDesignSchedule.ScheduleName && e.MenuDesignStartDate.ToLocalTime() == CurrentMenuDesignSchedule.MenuDesignStartDate.ToLocalTime());
            if (matchingMenuDesignSchedule != null)
            {
                CurrentMenuDesignSchedule.Id = matchingMenuDesignSchedule.Id;
                GenerateAndSaveMenuDesignScheduleLogs();
            }
        }

        /// <summary>
        /// Computes the start instants to log and posts them under the schedule's Id. Works from
        /// the strings written by save, not from the bindable properties.
        /// </summary>
        private void GenerateAndSaveMenuDesignScheduleLogs()
        {
            try
            {

                // The start is rebuilt from the date string plus the hour and minute of the time
                // string.
                DateTime startDateTime = DateTime.SpecifyKind(DateTime.Parse(CurrentMenuDesignSchedule.MenuDesignStartDateString), DateTimeKind.Local);
                DateTime startime = DateTime.Parse(CurrentMenuDesignSchedule.MenuDesignStartTimeString);
                startDateTime = startDateTime.AddHours(startime.Hour).AddMinutes(startime.Minute);

                // The store's zone is found by exact display-name match. When none matches, the
                // start stays as this machine's local clock time.
                var menuTimeZone =
                    TimeZoneInfo.GetSystemTimeZones()
                        .FirstOrDefault(
                            tz =>
                                tz.DisplayName ==
                                LocalState.CurrentLocalState.GetCurrentLocalState().StoreLocation.TimeZone);
                if (menuTimeZone != null)
                {
                    // Shifts the start from store clock time to this machine's clock time using
                    // standard offsets, which leave out daylight saving. With local UTC-5 and
                    // store UTC-8, 09:00 store time becomes 09:00 - 5 + 8 = 12:00 local, which
                    // ToUniversalTime turns into 17:00 UTC.
                    TimeSpan utcOffset = menuTimeZone.BaseUtcOffset;
                    startDateTime = startDateTime.Add(TimeZoneInfo.Local.BaseUtcOffset).Subtract(utcOffset);
                }


                Mouse.OverrideCursor = Cursors.Wait;
                List<DateTime> scheduleStartDates;
                // A one-time schedule logs only its own start, in UTC. A recurring one takes its
                // dates from the schedule's expansion over the store hours, so startDateTime is
                // not used in that branch.
                if (!CurrentMenuDesignSchedule.Recurring)
                {
                    scheduleStartDates = new List<DateTime>();
                    scheduleStartDates.Add(startDateTime.ToUniversalTime());
                }
                else
                {
                    scheduleStartDates = CurrentMenuDesignSchedule.GetRecurringMenuDesignDates(_storeHours);
                }
                // Posts the whole list in one call. The path carries the Id, so this must run only
                // once the Id is known.
                _dashboardService.CallDashboardPostMethodSync(string.Format("MenuDesignSchedule/MenuDesignScheduleLog/{0}", CurrentMenuDesignSchedule.Id), scheduleStartDates);
            }
            catch (Exception ex)
            {
                // Errors are reported here and not rethrown, so a save that asked to close still
                // closes.
                Log.Error("Error Saving MenuDesignSchedule Logs", ex);
                MessageBox.Show("Error Saving MenuDesignSchedule Logs: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // This also clears the wait cursor set by the calling save, before that save's own
                // finally runs.
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Toggles the row behind the clicked element, found through the event source's
        /// DataContext, and mirrors the change in MenusToDisplayOn; save rebuilds that list from
        /// the rows regardless. The source must be a FrameworkElement whose DataContext is an
        /// AssignedMenu, or the casts throw.
        /// </summary>
        private void IsAssignedMenuChecked(RoutedEventArgs e)
        {

            AssignedMenu assignedMenu = (AssignedMenu)((FrameworkElement)e.Source).DataContext;
            if(!assignedMenu.Selected)
            {
                assignedMenu.Selected = true;
                CurrentMenuDesignSchedule.MenusToDisplayOn.Add(assignedMenu.MenuId);
            }
            else
            {
                assignedMenu.Selected = false;
                CurrentMenuDesignSchedule.MenusToDisplayOn.Remove(assignedMenu.MenuId);
            }
        }

        #endregion
    }
}
