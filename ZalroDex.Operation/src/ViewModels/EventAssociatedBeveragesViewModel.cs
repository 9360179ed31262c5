/*
 * Lets a user choose which kegs, queued kegs and bottles belong to one event, and shows each
 * item's vote count. A "selectevent" mediator message passes in the event. The view model then
 * takes the event's beverage and bottle id lists, asks the dashboard service for vote counts, and
 * in the callback flags and sorts the items held in CurrentLocalState. The two check commands add
 * or remove ids in those working lists as the user toggles items, allowing only one item when the
 * event has a POS id. SaveEventInstance drops ids whose items are no longer listed and writes both
 * lists back onto the event, so it depends on GotoEvent having run first.
 */
using ZalroDex.Common.Models;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using log4net.Config;
using log4net.Repository.Hierarchy;
using System.ComponentModel.Composition;
using System.Windows;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System;
using System.Windows.Documents;
using System.Xml.Linq;
using WPF.MVVMFramework.Common;
using ZalroDex.Operation.LocalState;
using WPF.MVVMFramework.Services.Contracts;
using NotifyPropertyChangedBase = WPF.MVVMFramework.Common.NotifyPropertyChangedBase;
using WPF.MVVMFramework.ViewModelLocator;
using WPF.MVVMFramework.Services.CommonServices;

namespace ZalroDex.Operation.ViewModels
{
    [ExportViewModel("EventAssociatedBeveragesViewModel")]
    public class EventAssociatedBeveragesViewModel : NotifyPropertyChangedBase
    {

        #region Readonly Properties

        /// <summary>
        /// Used for the asynchronous vote-count request that fills the item lists.
        /// </summary>
        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        /// <summary>
        /// Shared CurrentLocalState instance; the keg, bottle, queue and storage lists shown here
        /// come from it, and this class changes flags on its items directly.
        /// </summary>
        private readonly CurrentLocalState _currentLocalState;
        private static readonly ILog Log = LogManager.GetLogger(typeof(EventAssociatedBeveragesViewModel));

        #endregion

        #region Constructor

        [ImportingConstructor]
        public EventAssociatedBeveragesViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            // Loads the log4net settings from the named file each time an instance is built,
            // before anything can log.
            XmlConfigurator.Configure(new System.IO.FileInfo("ZalroDex.Operation.exe.log4net"));
            _dashboardService = dashboardService;
            _mediator = mediator;
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();
            // Registering with the mediator is what lets GotoEvent receive "selectevent" messages;
            // without it the view never loads an event.
            _mediator.Register(this);
            IsEventCheckedCommand = new DelegateCommand<RoutedEventArgs>(IsEventChecked);
            IsEventBottleCheckedCommand = new DelegateCommand<RoutedEventArgs>(IsEventBottleChecked);
            SaveCommand = new DelegateCommand(SaveEventInstance);
            // The store location is read once, at construction, so later changes in local state
            // are not seen here.
            StoreLocation = _currentLocalState.StoreLocation;
            
        }

        #endregion

        #region Commands

        public DelegateCommand<RoutedEventArgs> IsEventCheckedCommand { get; set; }
        public DelegateCommand<RoutedEventArgs> IsEventBottleCheckedCommand { get; set; }
        public DelegateCommand SaveCommand { get; set; }

        #endregion


        #region Properties

        /// <summary>
        /// Working copies of the event's associated keg-beverage ids and bottle-beverage ids.
        /// GotoEvent sets them, the check handlers change them, and SaveEventInstance trims them
        /// and writes them back.
        /// </summary>
        private List<string> _associatedBeverages;
        private List<string> _associatedBottles;

        private Event _currentEvent;
        public Event CurrentEvent
        {
            get
            {
                return _currentEvent;
            }
            set
            {
                _currentEvent = value;
                OnPropertyChanged(() => CurrentEvent);
            }
        }

        private StoreLocation _storeLocation;
        public StoreLocation StoreLocation
        {
            get
            {
                return _storeLocation;
            }
            set
            {
                _storeLocation = value;
                OnPropertyChanged(() => StoreLocation);
            }
        }

        private bool _isLoadingBeverages;
        public bool IsLoadingBeverages
        {
            get
            {
                return _isLoadingBeverages;
            }
            set
            {
                _isLoadingBeverages = value;
                OnPropertyChanged(() => IsLoadingBeverages);
            }
        }

        private bool _showQueue;
        public bool ShowQueue
        {
            get
            {
                return _showQueue;
            }
            set
            {
                _showQueue = value;
                OnPropertyChanged(() => ShowQueue);
            }
        }

        private int _voteTotal;
        public int VoteTotal
        {
            get
            {
                return _voteTotal;
            }
            set
            {
                _voteTotal = value;
                OnPropertyChanged(() => VoteTotal);
            }
        }

        private MenuItem _queuedKeg;
        public MenuItem QueuedKeg
        {
            get
            {
                return _queuedKeg;
            }
            set
            {
                _queuedKeg = value;
                OnPropertyChanged(() => QueuedKeg);
            }
        }

        private MenuItem _queuedBottle;
        public MenuItem QueuedBottle
        {
            get
            {
                return _queuedBottle;
            }
            set
            {
                _queuedBottle = value;
                OnPropertyChanged(() => QueuedBottle);
            }
        }

        private MenuItem _currentKeg;
        public MenuItem CurrentKeg
        {
            get
            {
                return _currentKeg;
            }
            set
            {
                _currentKeg = value;
                OnPropertyChanged(() => CurrentKeg);
            }
        }

        private MenuItem _currentBottle;
        public MenuItem CurrentBottle
        {
            get
            {
                return _currentBottle;
            }
            set
            {
                _currentBottle = value;
                OnPropertyChanged(() => CurrentBottle);
            }
        }

        private ObservableCollection<MenuItem> _beveragesInKegQueue;
        public ObservableCollection<MenuItem> BeveragesInKegQueue
        {
            get
            {
                return _beveragesInKegQueue;
            }
            private set
            {
                _beveragesInKegQueue = value;
                OnPropertyChanged(() => BeveragesInKegQueue);
            }
        }

        private ObservableCollection<MenuItem> _currentKegs;
        public ObservableCollection<MenuItem> CurrentKegs
        {
            get
            {
                return _currentKegs;
            }
            private set
            {
                _currentKegs = value;
                OnPropertyChanged(() => CurrentKegs);
            }
        }

        private ObservableCollection<MenuItem> _currentBottles;
        public ObservableCollection<MenuItem> CurrentBottles
        {
            get
            {
                return _currentBottles;
            }
            private set
            {
                _currentBottles = value;
                OnPropertyChanged(() => CurrentBottles);
            }
        }

        private ObservableCollection<StorageLocation> _storageLocations;
        public ObservableCollection<StorageLocation> StorageLocations
        {
            get
            {
                return _storageLocations;
            }
            set
            {
                _storageLocations = value;
                OnPropertyChanged(() => StorageLocations);
            }
        }

        private StorageLocation _currentStorageLocation;
        public StorageLocation CurrentStorageLocation
        {
            get
            {
                return _currentStorageLocation;
            }
            set
            {
                // Unlike the other setters, this one raises PropertyChanged only when the new
                // value differs by Equals, so setting the same location again sends no
                // notification.
                if (!Equals(_currentStorageLocation, value))
                {
                    _currentStorageLocation = value;
                    OnPropertyChanged(() => CurrentStorageLocation);
                }
            }
        }

        #endregion

        #region Mediator Actions

        /// <summary>
        /// Runs when the mediator sends "selectevent" with an Event; it resets the working lists
        /// and starts the vote-count load.
        /// </summary>
        [MediatorMessageSink("selectevent", ParameterType = typeof(Event))]
        public void GotoEvent(Event currentEvent)
        {
            CurrentEvent = currentEvent;
            // Stays true until SetAssociatedItems finishes in the service callback.
            IsLoadingBeverages = true;
            
            _associatedBeverages = CurrentEvent.AssociatedMenuItemBeverageIds;
            // A missing id list on the event is replaced with an empty list, so the check handlers
            // and SaveEventInstance can always call Count, Add and Remove.
            if (_associatedBeverages == null)
            {
                _associatedBeverages = new List<string>();
            }
            _associatedBottles = CurrentEvent.AssociatedBottleBeverageIds;
            if (_associatedBottles == null)
            {
                _associatedBottles = new List<string>();
            }

            StorageLocations = _currentLocalState.StorageLocations;
            // The queue is shown while the event's stop date has not passed, or at any time for a
            // recurring event.
            ShowQueue = CurrentEvent.EventStopDate >= DateTime.Now || CurrentEvent.Recurring;

            // The callback passes the result as dynamic, so the runtime binds it to
            // SetAssociatedItems' Dictionary<string,int> parameter; a result of another type fails
            // at that bind.
            _dashboardService.CallDashboardGetMethod($"MenuItem/Event/{CurrentEvent.Id}", typeof(Dictionary<string,int>), (o) => SetAssociatedItems(o as dynamic), "");
        }
        
        /// <summary>
        /// voteTalley maps a beverage id to its vote count. Every keg, bottle and queued item gets
        /// its EventItem flag from the event's id lists and its TapNextVoteTally from this map.
        /// </summary>
        private void SetAssociatedItems(Dictionary<string,int> voteTalley)
        {
            // Example: {"A":3, "B":5} gives VoteTotal 8; an item whose beverage id is not a key
            // gets a tally of 0.
            VoteTotal = voteTalley.Sum(v => v.Value);
            foreach (MenuItem mi in _currentLocalState.CurrentKegs)
            {
                mi.MenuItemProductDetail.EventItem = CurrentEvent.AssociatedMenuItemBeverageIds != null &&  CurrentEvent.AssociatedMenuItemBeverageIds.Contains(mi.MenuItemProductDetail.Beverage.Id);
                mi.TapNextVoteTally = voteTalley.ContainsKey(mi.MenuItemProductDetail.Beverage.Id) ? voteTalley[mi.MenuItemProductDetail.Beverage.Id] : 0;
            }
            // Kegs are sorted by votes, highest first, only when the event allows voting and has
            // already started; otherwise they are sorted by menu display order.
            if(CurrentEvent.AllowsVoting && CurrentEvent.EventStartDate < DateTime.Now)
                CurrentKegs = new ObservableCollection<MenuItem>(_currentLocalState.CurrentKegs.OrderByDescending(mi => mi.TapNextVoteTally));
            else
            {
                CurrentKegs = new ObservableCollection<MenuItem>(_currentLocalState.CurrentKegs.OrderBy(mi => mi.MenuItemDisplayDetail.DisplayOrder));
            }

            // When local state has no bottle list, CurrentBottles is left as it was. If it stays
            // null, SaveEventInstance clears every bottle id.
            if (_currentLocalState.CurrentBottles != null)
            {
                foreach (MenuItem mi in _currentLocalState.CurrentBottles)
                {
                    mi.MenuItemProductDetail.EventItem = CurrentEvent.AssociatedBottleBeverageIds != null && CurrentEvent.AssociatedBottleBeverageIds.Contains(mi.MenuItemProductDetail.Beverage.Id);
                    mi.TapNextVoteTally = voteTalley.ContainsKey(mi.MenuItemProductDetail.Beverage.Id) ? voteTalley[mi.MenuItemProductDetail.Beverage.Id] : 0;
                }
                // Bottles and the keg queue reuse the local-state collections as they are, while
                // CurrentKegs is rebuilt as a new sorted collection.
                CurrentBottles = _currentLocalState.CurrentBottles;
            }

            foreach (MenuItem mi in _currentLocalState.BeveragesInKegQueue)
            {
                mi.MenuItemProductDetail.EventItem = CurrentEvent.AssociatedMenuItemBeverageIds != null && CurrentEvent.AssociatedMenuItemBeverageIds.Contains(mi.MenuItemProductDetail.Beverage.Id);
                mi.TapNextVoteTally = voteTalley.ContainsKey(mi.MenuItemProductDetail.Beverage.Id) ? voteTalley[mi.MenuItemProductDetail.Beverage.Id] : 0;
            }
            BeveragesInKegQueue = _currentLocalState.BeveragesInKegQueue;

            IsLoadingBeverages = false;
        }

        /// <summary>
        /// Handles a keg checkbox toggle. The clicked row's MenuItem comes from the DataContext of
        /// the event source, and the handler branches on that item's current EventItem flag.
        /// </summary>
        private void IsEventChecked(RoutedEventArgs e)
        {
            MenuItem mi = (MenuItem)((FrameworkElement)e.Source).DataContext;
            if (mi.MenuItemProductDetail.EventItem)
            {
                // Checking is allowed when the event has no POS id, or when no beverage is
                // associated yet. Example: with a POS id and ["A"] already in the list, checking B
                // resets B's flag and shows the message.
                if ((string.IsNullOrEmpty(CurrentEvent.PosId) || _associatedBeverages.Count < 1))
                {
                    mi.MenuItemProductDetail.EventItem = true;
                    var id = mi.MenuItemProductDetail.Beverage.Id;
                    _associatedBeverages.Add(id);
                }
                else
                {
                    mi.MenuItemProductDetail.EventItem = false;
                    MessageBox.Show("An Event assigned to a POS ID can only be associated with one beer at a time");
                }
            }
            else
            {
                // Unchecking clears the flag and removes the first matching id; if the id is not
                // in the list, Remove does nothing.
                mi.MenuItemProductDetail.EventItem = false;
                var id = mi.MenuItemProductDetail.Beverage.Id;
                _associatedBeverages.Remove(id);
            }
        }

        /// <summary>
        /// Mirrors IsEventChecked for bottles, using the separate bottle id list, so the one-item
        /// POS limit is counted for bottles on their own.
        /// </summary>
        private void IsEventBottleChecked(RoutedEventArgs e)
        {
            MenuItem mi = (MenuItem)((FrameworkElement)e.Source).DataContext;
            if (mi.MenuItemProductDetail.EventItem)
            {
                if ((string.IsNullOrEmpty(CurrentEvent.PosId) || _associatedBottles.Count < 1))
                {
                    mi.MenuItemProductDetail.EventItem = true;
                    var id = mi.MenuItemProductDetail.Beverage.Id;
                    _associatedBottles.Add(id);
                }
                else
                {
                    mi.MenuItemProductDetail.EventItem = false;
                    MessageBox.Show("An Event assigned to a POS ID can only be associated with one beer at a time");
                }
            }
            else
            {
                mi.MenuItemProductDetail.EventItem = false;
                var id = mi.MenuItemProductDetail.Beverage.Id;
                _associatedBottles.Remove(id);
            }
        }

        /// <summary>
        /// Updates only the in-memory CurrentEvent; no service call is made here.
        /// </summary>
        private void SaveEventInstance()
        {
            // An id is kept if its beverage is on tap or in the keg queue. Example: ["A","X"]
            // where only A appears gives ["A"]. ToList copies the matches first, because removing
            // from _associatedBeverages while still enumerating it would throw.
            var beveragesToRemove = _associatedBeverages.Where(ab => CurrentKegs.All(ck => ck.MenuItemProductDetail.Beverage.Id != ab)
                && BeveragesInKegQueue.All(ck => ck.MenuItemProductDetail.Beverage.Id != ab)).ToList();
            foreach (var bv in beveragesToRemove)
            {
                _associatedBeverages.Remove(bv);
            }
            CurrentEvent.AssociatedMenuItemBeverageIds = _associatedBeverages;

            // Bottle ids are kept only if they appear in CurrentBottles; when CurrentBottles is
            // null, every bottle id is removed.
            beveragesToRemove = _associatedBottles.Where(ab => CurrentBottles == null || CurrentBottles.All(ck => ck.MenuItemProductDetail.Beverage.Id != ab)).ToList();
            foreach (var bv in beveragesToRemove)
            {
                _associatedBottles.Remove(bv);
            }
            CurrentEvent.AssociatedBottleBeverageIds = _associatedBottles;
        }
        #endregion
    }
}
