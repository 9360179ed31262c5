/*
 * Loads the signed-in store location's events from the dashboard and splits them by IsCurrent into
 * two lists, each in start-date order. It also opens a modal event window for a new event or for
 * the picked one. The constructor registers with the mediator and starts the first load. OpenEvent
 * builds the window, sends "selectevent", and reloads both lists only when the dialog returns
 * true. The two selection setters keep at most one list's row selected. A separate command sends
 * "geteventpricingtemplatelist" and opens the pricing templates window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;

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
    /// The venue's events, current and past; each opens in the event editor ("selectevent").
    /// </summary>
    [ExportViewModel("EventsListViewModel")]
    public class EventsListViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(EventsListViewModel));
        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        /// <summary>
        /// The shared local-state instance; StoreLocation is read from it on each load and each new
        /// event rather than cached here.
        /// </summary>
        private readonly CurrentLocalState _currentLocalState;
        private ObservableCollection<Event> _events;
        private ObservableCollection<Event> _previousEvents;
        private Event _currentEvent;
        private Event _currentPreviousEvent;

        [ImportingConstructor]
        public EventsListViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            // Loads log4net settings from a file name resolved against the current working
            // directory.
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
            _dashboardService = dashboardService;
            _mediator = mediator;
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            NewEventCommand = new DelegateCommand(NewEvent);
            EventDetailCommand = new DelegateCommand(EditEvent);
            EventPricingTemplatesCommand = new DelegateCommand(EventPricingTemplates);
            // The commands exist before this first load runs, so the view can bind them even while
            // the lists are still null.
            GetEvents();
        }

        public DelegateCommand NewEventCommand { get; set; }
        public DelegateCommand EventDetailCommand { get; set; }
        public DelegateCommand EventPricingTemplatesCommand { get; set; }

        /// <summary>
        /// Events that are still on (the dashboard marks them IsCurrent).
        /// </summary>
        public ObservableCollection<Event> Events
        {
            get { return _events; }
            set
            {
                _events = value;
                OnPropertyChanged(() => Events);
            }
        }

        public ObservableCollection<Event> PreviousEvents
        {
            get { return _previousEvents; }
            set
            {
                _previousEvents = value;
                OnPropertyChanged(() => PreviousEvents);
            }
        }

        /// <summary>
        /// The row picked in the current list; picking one in either list clears the other's, so
        /// Edit opens the one last picked.
        /// </summary>
        public Event CurrentEvent
        {
            get { return _currentEvent; }
            set
            {
                _currentEvent = value;
                OnPropertyChanged(() => CurrentEvent);
                // The null check ends the exchange between the two setters: clearing the other
                // selection passes null, and a null value clears nothing further, so neither
                // setter recurses.
                if (value != null) CurrentPreviousEvent = null;
            }
        }

        /// <summary>
        /// The row picked in the previous list, under the same exclusive rule as CurrentEvent.
        /// </summary>
        public Event CurrentPreviousEvent
        {
            get { return _currentPreviousEvent; }
            set
            {
                _currentPreviousEvent = value;
                OnPropertyChanged(() => CurrentPreviousEvent);
                if (value != null) CurrentEvent = null;
            }
        }

        private void GetEvents()
        {
            var storeLocation = _currentLocalState.StoreLocation;
            // The path joins the two ids, e.g. "Events/c1/l7". A null result becomes an empty
            // list, so both collections are still replaced rather than left showing the old
            // events.
            _dashboardService.CallDashboardGetMethod($"Events/{storeLocation.CompanyId}/{storeLocation.LocationId}", typeof(IEnumerable<Event>),
                o => SetEvents((IEnumerable<Event>)o ?? new List<Event>()));
        }

        private void SetEvents(IEnumerable<Event> events)
        {
            // Ordering once before splitting keeps both lists in start-date order, and ToList
            // stops the two Where filters from re-running the sort. New collections are assigned,
            // so the view sees a property change rather than item changes.
            var allEvents = events.OrderBy(e => e.EventStartDate).ToList();
            Events = new ObservableCollection<Event>(allEvents.Where(e => e.IsCurrent));
            PreviousEvents = new ObservableCollection<Event>(allEvents.Where(e => !e.IsCurrent));
        }

        private void NewEvent()
        {
            var storeLocation = _currentLocalState.StoreLocation;
            // The new event is not saved here; it is only handed to the editor. It defaults to
            // today for both start and stop, to this location alone (LocationId mapped to the
            // store name), to the store's time zone, to showing on the menu, and to recurrence
            // "NoEndDate".
            var newEvent = new Event
            {
                CompanyId = storeLocation.CompanyId,
                Locations = new Dictionary<string, string> { { storeLocation.LocationId, storeLocation.StoreName } },
                EventName = "(New Event)",
                EventStartDate = DateTime.Today,
                EventStopDate = DateTime.Today,
                EventTimeZone = storeLocation.TimeZone,
                ShowOnMenu = true,
                RecurrenceRange = "NoEndDate"
            };
            OpenEvent(newEvent);
        }

        private void EditEvent()
        {
            // The setters leave at most one selection non-null, so this picks whichever list was
            // clicked last; with neither picked, Edit does nothing.
            var thisEvent = CurrentEvent ?? CurrentPreviousEvent;
            if (thisEvent != null)
            {
                OpenEvent(thisEvent);
            }
        }

        private void OpenEvent(Event thisEvent)
        {
            // The window is built before "selectevent" is sent, the same order the sign-in code
            // keeps so the window's view model can receive the message.
            var eventWindow = new EventWindow();
            _mediator.NotifyColleagues("selectevent", thisEvent);
            // ShowDialog returns a nullable bool; only true reloads, so a cancelled or closed
            // editor leaves the lists as they were.
            if (eventWindow.ShowDialog() == true)
            {
                GetEvents();
            }
        }

        private void EventPricingTemplates()
        {
            var eventPricingTemplatesListWindow = new EventPricingTemplatesListWindow();
            _mediator.NotifyColleagues("geteventpricingtemplatelist");
            // The dialog's result is ignored and the event lists are not reloaded afterwards.
            eventPricingTemplatesListWindow.ShowDialog();
        }
    }
}
