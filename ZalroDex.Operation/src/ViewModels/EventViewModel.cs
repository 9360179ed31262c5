/*
 * Edits a single event in a dialog. The event arrives through the "selectevent" message, its
 * day-of-week list is mirrored into seven checkboxes, and its upcoming dates are gathered from the
 * venue's menus. Commands set recurrence pattern and range, toggle days in the event's OnDays
 * list, open the linked-beverages and event-date windows, and copy an event pricing template into
 * the event. Saving stamps the editor and time, writes the date and time strings, posts the event
 * and pulses the close flag. Most commands read CurrentEvent, so it must be set first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using log4net;
using log4net.Config;

using ZalroDex.Common.Models;
using ZalroDex.Operation.Controls;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Models;
using ZalroDex.Operation.Views;
using ZalroDex.Services.ServiceInterfaces;

using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels
{
    /// <summary>
    /// Edits one event: its name, times, recurrence and happy hour pricing (taken from an event
    /// pricing template), and the beverages linked to it.
    /// </summary>
    [ExportViewModel("EventViewModel")]
    public class EventViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(EventViewModel));
        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
        private Event _currentEvent;
        private ObservableCollection<CheckboxSelection> _weekdayList;
        private ObservableCollection<EventLog> _eventInstances;
        private EventLog _currentEventInstance;
        private bool _closeWindow;

        [ImportingConstructor]
        public EventViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            // log4net settings are read from the named file, resolved against the working
            // directory.
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
            _dashboardService = dashboardService;
            _mediator = mediator;
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            SaveCommand = new DelegateCommand(SaveEvent);
            // The recurrence strings are set on the event and the change is raised for
            // CurrentEvent as a whole, so bindings that read through it refresh.
            RecurrencePatternCommand = new DelegateCommand<string>(pattern => { CurrentEvent.RecurrencePattern = pattern; OnPropertyChanged(() => CurrentEvent); });
            RecurrenceRangeCommand = new DelegateCommand<string>(range => { CurrentEvent.RecurrenceRange = range; OnPropertyChanged(() => CurrentEvent); });
            WeekdayCheckedCommand = new DelegateCommand<CheckboxSelection>(WeekdayChecked);
            WeekdayUncheckedCommand = new DelegateCommand<CheckboxSelection>(WeekdayUnchecked);
            AssociatedBeveragesCommand = new DelegateCommand(AssociatedBeverages);
            UsePricingTemplateCommand = new DelegateCommand(UsePricingTemplate);
            EventInstanceCommand = new DelegateCommand(EditEventInstance);
        }

        public DelegateCommand SaveCommand { get; set; }
        public DelegateCommand<string> RecurrencePatternCommand { get; set; }
        public DelegateCommand<string> RecurrenceRangeCommand { get; set; }
        public DelegateCommand<CheckboxSelection> WeekdayCheckedCommand { get; set; }
        public DelegateCommand<CheckboxSelection> WeekdayUncheckedCommand { get; set; }
        public DelegateCommand AssociatedBeveragesCommand { get; set; }
        public DelegateCommand UsePricingTemplateCommand { get; set; }
        public DelegateCommand EventInstanceCommand { get; set; }

        public Event CurrentEvent
        {
            get { return _currentEvent; }
            set
            {
                _currentEvent = value;
                OnPropertyChanged(() => CurrentEvent);
            }
        }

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
        /// The event's upcoming dates, as the venue's menus will show them.
        /// </summary>
        public ObservableCollection<EventLog> EventInstances
        {
            get { return _eventInstances; }
            set
            {
                _eventInstances = value;
                OnPropertyChanged(() => EventInstances);
            }
        }

        /// <summary>
        /// The date picked in the list; EditEventInstance does nothing while it is null.
        /// </summary>
        public EventLog CurrentEventInstance
        {
            get { return _currentEventInstance; }
            set
            {
                _currentEventInstance = value;
                OnPropertyChanged(() => CurrentEventInstance);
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

        /// <summary>
        /// The linked-beverages window is sent the same event, which is then already this one.
        /// </summary>
        [MediatorMessageSink("selectevent", ParameterType = typeof(Event))]
        public void GotoEvent(Event thisEvent)
        {
            // OnDays is made non-null first, because the checkbox list below and the weekday
            // commands call Contains, Add and Remove on it.
            if (thisEvent.OnDays == null) thisEvent.OnDays = new List<string>();
            CurrentEvent = thisEvent;
            // There is one checkbox per weekday, ticked when OnDays holds that exact name; e.g.
            // OnDays ["Friday","Saturday"] ticks two of the seven.
            WeekdayList = new ObservableCollection<CheckboxSelection>(
                new[] { "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday", "Sunday" }
                    .Select(day => new CheckboxSelection { Value = day, Selected = thisEvent.OnDays.Contains(day) }));
            GetEventInstances();
        }

        /// <summary>
        /// A saved event's dates are the upcoming entries of the venue's menus that belong to it.
        /// </summary>
        private void GetEventInstances()
        {
            // The list is reset first, so an unsaved event, whose Id is null or empty, shows no
            // dates and no request is made.
            EventInstances = new ObservableCollection<EventLog>();
            if (string.IsNullOrEmpty(CurrentEvent.Id)) return;
            var storeLocation = _currentLocalState.StoreLocation;
            try
            {
                // Requests run at two levels: the location's menu settings first, then one
                // upcoming-event-log request per menu. Each result is merged as its callback runs,
                // and a null result counts as empty.
                _dashboardService.CallDashboardGetMethod($"StoreMenuSettings/{storeLocation.CompanyId}/{storeLocation.LocationId}", typeof(IEnumerable<MenuSettings>),
                    o =>
                    {
                        foreach (var menu in (IEnumerable<MenuSettings>)o ?? new List<MenuSettings>())
                        {
                            _dashboardService.CallDashboardGetMethod($"EventLogForMenu/{menu.Id}/upcoming", typeof(IEnumerable<EventLog>),
                                logs => AddEventInstances((IEnumerable<EventLog>)logs ?? new List<EventLog>()));
                        }
                    });
            }
            catch (Exception ex)
            {
                // Failures here are logged and not shown to the user.
                Log.Error("Error Getting Event Dates", ex);
            }
        }

        private void AddEventInstances(IEnumerable<EventLog> eventLogs)
        {
            // Merging keeps the dates already listed and adds logs of this event whose Id is not
            // yet listed, then re-sorts by GoActiveDate; logs with no Event are skipped. E.g.
            // listed {A on the 5th} with incoming {A, B on the 3rd} gives [B, A].
            var eventId = CurrentEvent.Id;
            var instances = EventInstances.Concat(eventLogs.Where(el => el.Event?.Id == eventId && EventInstances.All(ei => ei.Id != el.Id)));
            // A new collection is assigned rather than the old one changed, so the property setter
            // raises its change for the bound list.
            EventInstances = new ObservableCollection<EventLog>(instances.OrderBy(ei => ei.GoActiveDate));
        }

        private void EditEventInstance()
        {
            if (CurrentEventInstance == null) return;
            var eventInstanceWindow = new EventInstanceWindow();
            // The instance is sent before ShowDialog, which blocks until the window closes.
            _mediator.NotifyColleagues("selecteventinstance", CurrentEventInstance);
            eventInstanceWindow.ShowDialog();
        }

        private void WeekdayChecked(CheckboxSelection weekdayCheckbox)
        {
            // The check keeps a day from being added twice when it is ticked again; unticking
            // removes one occurrence and ignores an absent day.
            if (!CurrentEvent.OnDays.Contains(weekdayCheckbox.Value))
            {
                CurrentEvent.OnDays.Add(weekdayCheckbox.Value);
            }
        }

        private void WeekdayUnchecked(CheckboxSelection weekdayCheckbox)
        {
            CurrentEvent.OnDays.Remove(weekdayCheckbox.Value);
        }

        private void AssociatedBeverages()
        {
            // ShowDialog blocks, so the message goes out between creating the window and showing
            // it.
            var eventAssociatedBeveragesWindow = new EventAssociatedBeveragesWindow();
            _mediator.NotifyColleagues("selectevent", CurrentEvent);
            eventAssociatedBeveragesWindow.ShowDialog();
        }

        /// <summary>
        /// A template's name, formula and prices become the event's; the event then changes
        /// prices while it is on.
        /// </summary>
        private void UsePricingTemplate()
        {
            try
            {
                var storeLocation = _currentLocalState.StoreLocation;
                // Templates for this location are listed by name in a picker. The event changes
                // only when the dialog returns true with a template selected, so cancelling leaves
                // it untouched.
                _dashboardService.CallDashboardGetMethodSync($"EventPricingTemplates/{storeLocation.CompanyId}/{storeLocation.LocationId}",
                    typeof(IEnumerable<EventPricingTemplate>), o =>
                    {
                        var selectEventPricingTemplateWindow = new SelectEventPricingTemplateWindow
                        {
                            EventPricingTemplates = new ObservableCollection<EventPricingTemplate>(((IEnumerable<EventPricingTemplate>)o ?? new List<EventPricingTemplate>())
                                .OrderBy(t => t.EventPricingTemplateName))
                        };
                        if (selectEventPricingTemplateWindow.ShowDialog() == true && selectEventPricingTemplateWindow.SelectedTemplate != null)
                        {
                            var template = selectEventPricingTemplateWindow.SelectedTemplate;
                            CurrentEvent.EventPricingTemplateName = template.EventPricingTemplateName;
                            CurrentEvent.EventPricingFormula = template.EventPricingFormula;
                            CurrentEvent.Prices = template.Prices;
                            OnPropertyChanged(() => CurrentEvent);
                        }
                    });
            }
            catch (Exception ex)
            {
                Log.Error("Error Getting Event Pricing Templates", ex);
                MessageBox.Show("Error Getting Event Pricing Templates: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void SaveEvent()
        {
            try
            {
                // The wait cursor is cleared in finally, so it is reset whether the save succeeds
                // or fails.
                Mouse.OverrideCursor = Cursors.Wait;
                // NoEndDate is derived from the range string; e.g. RecurrenceRange "NoEndDate"
                // gives true and any other value gives false.
                CurrentEvent.NoEndDate = CurrentEvent.RecurrenceRange == "NoEndDate";
                CurrentEvent.LastUpdated = DateTime.Now;
                CurrentEvent.UpdatedByName = _currentLocalState.CurrentUser.DisplayName;
                // The strings are what Event.GetRecurringEventDates parses, as the menu design
                // schedule's are.
                CurrentEvent.EventStartDateString = CurrentEvent.EventStartDate.ToString("yyyy-MM-dd");
                // Times use the current culture's short time pattern, while dates use the fixed
                // yyyy-MM-dd form; e.g. a start time of 17:30 gives "5:30 PM" under an en-US
                // culture.
                CurrentEvent.EventStartTimeString = CurrentEvent.EventStartTime.ToShortTimeString();
                CurrentEvent.EventStopDateString = CurrentEvent.EventStopDate.ToString("yyyy-MM-dd");
                CurrentEvent.EventStopTimeString = CurrentEvent.EventStopTime.ToShortTimeString();
                // A false post result is turned into the service's CurrentException, so it takes
                // the same log-and-show path as a thrown error and the window stays open.
                if (!_dashboardService.CallDashboardPostMethodSync("Event", CurrentEvent))
                {
                    throw _dashboardService.CurrentException;
                }
                // Pulsing the flag leaves it false, so the view sees true once per successful
                // save.
                CloseWindow = true;
                CloseWindow = false;
            }
            catch (Exception ex)
            {
                Log.Error("Error Saving Event", ex);
                MessageBox.Show("Error Saving Event: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }
    }
}
