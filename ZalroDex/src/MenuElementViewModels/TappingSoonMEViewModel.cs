/*
 * Every five seconds, rebuilds the list of upcoming menu items from the shared local state. The
 * constructor registers with the mediator and takes the local state and its menu settings once. It
 * then starts a timer whose ticks are observed on the constructing thread's synchronization
 * context, and each tick calls UpdateOnDeckMenuItems. That method picks the keg or bottle queue by
 * the current menu type and filters it. It then replaces UpcomingMenuItems with a new collection
 * and flags the shared state as initialized.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using ZalroDex.LocalState;
using ZalroDex.Utility;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;
using ZalroDex.Common.Models;

namespace ZalroDex.MenuElementViewModels
{
    [ExportViewModel("TappingSoonMEViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class TappingSoonMEViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(TappingSoonMEViewModel));
        private readonly IDashboardService _dashboardService;

        /// <summary>
        /// Fetched once in the constructor; its MenuItems and CurrentMenuType are read again on
        /// every tick, so changes to them show up on the next tick.
        /// </summary>
        private readonly CurrentLocalState _currentLocalState;

        private readonly MenuSettings _menuSettings;
        private readonly string _menuId;
        /// <summary>
        /// Items outside the selected queue, rebuilt on each tick; a queued keg is dropped when its
        /// beverage already appears here.
        /// </summary>
        private List<MenuItem> _menuItems;
        private string _literal;
        private ObservableCollection<MenuItem> _upcomingMenuItems;

        [ImportingConstructor]
        public TappingSoonMEViewModel(IMediator mediator, IDashboardService dashboardService)
        {
            _dashboardService = dashboardService;

            mediator.Register(this);

            _currentLocalState = CurrentLocalState.GetCurrentLocalState();
            _menuSettings = _currentLocalState.MenuSettings;
            _menuId = _menuSettings.Id;

            // The zero due time makes the first rebuild happen at once, then every five seconds
            // after.
            var timerObservable = Observable.Timer(TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(5));
            
            // The handler gets the view model as an argument instead of capturing this.
            timerObservable.ObserveOn(SynchronizationContext.Current).SubscribeWeakly(this, (viewModel, i) => viewModel.UpdateOnDeckMenuItems());
        }

        public string Literal
        {
            get { return _literal; }
            set
            {
                _literal = value;
                OnPropertyChanged(() => Literal);
            }
        }

        public ObservableCollection<MenuItem> UpcomingMenuItems
        {
            get { return _upcomingMenuItems; }
            set
            {
                _upcomingMenuItems = value;
                OnPropertyChanged(() => UpcomingMenuItems);
            }
        }

        public void UpdateOnDeckMenuItems()
        {
            try
            {
                Log.Debug("Getting Upcoming Menu Items");
                // Returning here leaves UpcomingMenuItems and the initialized flag as they were.
                if (_currentLocalState?.MenuItems == null) return;
                // Only "Draft" selects the keg queue; any other menu type, including null, selects
                // the bottle queue.
                var selectMenuType = _currentLocalState.CurrentMenuType == "Draft" ? "KegQueue" : "BottleQueue";

                // Lazy query over the shared list; it is enumerated again in each branch below, so
                // it reflects the list as it stands then. Only active items of the menu type's
                // queue count.
                var upcomingQueue =_currentLocalState.MenuItems.Where(mi => mi.MenuItemDisplayDetail.ItemType == selectMenuType && mi.Active);
                _menuItems = _currentLocalState.MenuItems.Where(mi => mi.MenuItemDisplayDetail.ItemType != selectMenuType).ToList();
                if (_currentLocalState.CurrentMenuType == "Draft")
                {
                    // A keg with no storage location is not held back by one.
                    var upcomingKegQueue = upcomingQueue.Where(mi => mi.MenuItemProductDetail.DoNotUse == false && mi.MenuItemDisplayDetail.StorageLocation?.IsUsable != false).ToList();
                    var distinctUpcomingKegQueue = new List<MenuItem>();
                    foreach (var menuItem in upcomingKegQueue)
                    {
                        // This writes the keg type into the shared item's display name, so the
                        // change stays on that item after the tick.
                        if (menuItem.MenuItemProductDetail is Keg)
                        {
                            menuItem.MenuItemDisplayDetail.DisplayName = ((Keg) menuItem.MenuItemProductDetail).KegType;
                        }

                        // Three conditions must all hold. First, an empty or null type limit
                        // admits any beverage type; otherwise the setting is split on commas
                        // without trimming, so "IPA,Stout" admits "Stout" but not " Stout".
                        // Second, only the first item per Beverage.Id is kept, and items with a
                        // null Beverage never count as duplicates. Third, a beverage already
                        // present among the non-queue items is skipped.
                        if ((string.IsNullOrEmpty(_menuSettings.LimitUpcomingToSpecificBeverageTypes) ||
                             (!string.IsNullOrEmpty(_menuSettings.LimitUpcomingToSpecificBeverageTypes) &&
                              _menuSettings.LimitUpcomingToSpecificBeverageTypes.Split(',').Contains(menuItem
                                  .MenuItemProductDetail.BeverageType))) &&
                            !distinctUpcomingKegQueue.Any(di => di.MenuItemProductDetail.Beverage != null &&
                                                                menuItem.MenuItemProductDetail.Beverage != null &&
                                                                di.MenuItemProductDetail.Beverage.Id ==
                                                                menuItem.MenuItemProductDetail.Beverage.Id) &&
                            !_menuItems.Any(mi => mi.MenuItemProductDetail != null && (mi.MenuItemProductDetail.Beverage != null &&
                                                                                       menuItem.MenuItemProductDetail
                                                                                           .Beverage != null &&
                                                                                       mi.MenuItemProductDetail
                                                                                           .Beverage.Id ==
                                                                                       menuItem.MenuItemProductDetail
                                                                                           .Beverage.Id)))
                        {
                            distinctUpcomingKegQueue.Add(menuItem);
                        }
                    }

                    // A new collection is assigned on each tick, so the property change fires even
                    // when the contents are unchanged.
                    UpcomingMenuItems = new ObservableCollection<MenuItem>(distinctUpcomingKegQueue);
                }
                else
                {
                    // Bottle items only pass the active check; they get no DoNotUse, storage,
                    // type-limit or duplicate filtering.
                    UpcomingMenuItems = new ObservableCollection<MenuItem>(upcomingQueue);
                }

                // Set only after a full rebuild, since an exception above skips it.
                _currentLocalState.UpcomingMenuItemsInitialized = true;
            }
            catch (Exception ex)
            {
                // Swallowing the exception keeps it from reaching the timer subscription, so the
                // next tick tries again.
                Log.Error("Error Setting Upcoming Menu Items:", ex);
            }
        }
    }
}
