/*
 * Shows one upcoming or current event at a time in a menu element. Two timers start from the
 * constructor. One rebuilds CurrentEvents from the shared CurrentLocalState every 5 seconds, and
 * the other steps through that list at the menu's EventRotationFrequency. Each step turns the
 * event at _eventIndex into an EventMessage, adds a "right now" prefix and a happy hour end time
 * or countdown for active events, and wraps it in a 4K or standard event control. The index lives
 * apart from the list, so it survives each rebuild and is wrapped back into range after every
 * step.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using System.Resources;
using System.Threading;
using System.Windows.Controls;
using ZalroDex.Common.Models;
using ZalroDex.Controls;
using ZalroDex.LocalState;
using ZalroDex.Utility;
using ZalroDex.Models;
using log4net;
using log4net.Config;
using System.IO;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.MenuElementViewModels
{
    [ExportViewModel("EventsMEViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class EventsMEViewModel : NotifyPropertyChangedBase
    {

        private static readonly ILog Log = LogManager.GetLogger(typeof(EventsMEViewModel));
        private readonly CurrentLocalState _currentLocalState;
        private IDisposable _itemRotatorSubscription;
        /// <summary>
        /// Position of the next event to show. It is not reset when CurrentEvents is replaced, only
        /// wrapped by the list's count.
        /// </summary>
        private int _eventIndex;
        /// <summary>
        /// Rotation period in seconds that was last scheduled; it is 0 until Initialize first runs.
        /// </summary>
        private int _itemRotateFrequency;

        [ImportingConstructor]
        public EventsMEViewModel(IMediator mediator)
        {
            log4net.Config.XmlConfigurator.Configure(new FileInfo("ZalroDex.exe.log4net"));
            mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();
            Initialize();
        }

        public void Initialize()
        {
            try
            {
                // The subscription is not kept, so nothing here stops it, and each further
                // Initialize call adds another 5-second refresh.
                IObservable<long> eventQueryTicker = Observable.Timer(TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(5));
                eventQueryTicker.ObserveOn(SynchronizationContext.Current).SubscribeWeakly(this, (viewModel, i) => viewModel.UpdateEvents());

                var frequency = _currentLocalState.MenuSettings.EventRotationFrequency;
                // The rotation timer is restarted only when the setting changed. A frequency of 0
                // equals the field's starting value, so in that case no rotation is started at
                // all.
                if (_itemRotateFrequency != frequency)
                {
                    _itemRotateFrequency = frequency;

                    IObservable<long> itemRotateTicker = Observable.Timer(TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(_itemRotateFrequency));
                    if (_itemRotatorSubscription != null) _itemRotatorSubscription.Dispose();
                    _itemRotatorSubscription = itemRotateTicker.ObserveOn(SynchronizationContext.Current).SubscribeWeakly(this, (viewModel, i) => viewModel.RotateItem());
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error initializing Event stream view model", ex);
            }
        }

        private UserControl _eventContent;

        public UserControl EventContent
        {
            get => _eventContent;
            set
            {
                _eventContent = value;
                OnPropertyChanged(() => EventContent);
            }
        }

        private ObservableCollection<EventLog> _currentEvents;

        public ObservableCollection<EventLog> CurrentEvents
        {
            get => _currentEvents;
            set
            {
                _currentEvents = value;
                OnPropertyChanged(() => CurrentEvents);
            }
        }

        private void UpdateEvents()
        {
            try
            {
                // Upcoming happy hours are left out here, while today's instances come in whenever
                // they are flagged ShowOnMenu, happy hours included. Union also drops entries that
                // compare equal under EventLog's own equality.
                var eventList = _currentLocalState.UpcomingEvents != null ?
                    _currentLocalState.UpcomingEvents.Where(el => !el.Event.IsHappyHour) : new System.Collections.Generic.List<EventLog>();
                if (_currentLocalState.TodaysEventsInstances != null)
                {
                    eventList = eventList.Union(_currentLocalState.TodaysEventsInstances.Where(el => el.Event.ShowOnMenu));
                }

                // The lazy query runs here, and a fresh collection replaces the old one on each
                // refresh.
                CurrentEvents = new ObservableCollection<EventLog>(eventList);
            }
            catch (Exception ex)
            {
                Log.Error("Error Updating Events", ex);
            }
        }

        public void RotateItem()
        {
            // If this runs before the first refresh, or there are no events, an event control with
            // no EventMessage is shown.
            if (CurrentEvents == null || CurrentEvents.Count == 0) EventContent = _currentLocalState.MenuSettings.Is4K ? new EventControl4K() as UserControl : new EventControl();
            else
            {
                try
                {
                    UserControl eventContent;
                    // After the list shrinks, the index can lie past its end. The throw is
                    // swallowed and the modulo below brings the index back: index 4 with 3 events
                    // becomes 2, and that event shows on the next tick.
                    var eventLog = CurrentEvents[_eventIndex];
                    var message = new EventMessage
                    {
                        EventName = eventLog.Event.EventName,
                        StartDateTime = eventLog.GoActiveDate.ToLocalTime(),
                        EventImageUrl = eventLog.Event.EventImageUrl,
                        HideStartTime = eventLog.Event.StartIsAllDay,
                    };

                    // Active means activated and not yet deactivated. The start time is hidden
                    // because the event is already running.
                    if (eventLog.Activated && !eventLog.DeActivated)
                    {
                        var rm = new ResourceManager("ZalroDex.Resources.MenuLiterals", GetType().Assembly);
                        // A missing resource gives an empty prefix, and Contains on an empty
                        // string is true, so nothing is added. The same check keeps the prefix
                        // from doubling on a name that already holds it.
                        var rightNowMessage = rm.GetString("RightNowMessage") ?? string.Empty;
                        if (!message.EventName.Contains(rightNowMessage)) message.EventName = rightNowMessage + " " + message.EventName;
                        message.HideStartTime = true;
                        if (eventLog.Event.IsHappyHour)
                        {
                            // Any name containing "Happy Hour" is cut back to exactly that text,
                            // which also drops the prefix added above.
                            if (message.EventName.Contains("Happy Hour"))
                                message.EventName = "Happy Hour";
                            var countdown = eventLog.GoInactiveDate - DateTime.UtcNow;
                            // Beyond the countdown window, or with the countdown turned off, the end
                            // clock time is shown. Inside the window, the whole minutes left are
                            // shown instead, so 1 hour 5 minutes reads as "65 minutes".
                            var minutesLeft = (int)countdown.TotalMinutes;
                            if (!_currentLocalState.MenuSettings.ShowHappyHourCountdown || countdown >
                                TimeSpan.FromMinutes(_currentLocalState.MenuSettings.HappyHourCountdownLength))
                            {
                                message.EventName = message.EventName + " - Ends at " + eventLog.GoInactiveDate.ToLocalTime().ToString("t");
                            }
                            else
                            {
                                message.EventName = message.EventName + " - Ends in " + minutesLeft.ToString() +
                                                    " minute" + (minutesLeft == 1 ? "" : "s");
                            }
                        }
                    }

                    if (_currentLocalState.MenuSettings.Is4K)
                        eventContent = new EventControl4K {EventMessage = message} as UserControl;
                    else
                        eventContent = new EventControl {EventMessage = message};
                    EventContent = eventContent;
                }
                catch (Exception)
                {
                }

                // The index advances even when building the control failed, so a failing entry
                // does not stall the rotation.
                if (CurrentEvents.Count > 0) _eventIndex = (_eventIndex + 1) % CurrentEvents.Count;
            }
        }
    }
}
