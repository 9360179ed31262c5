using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.Reporting;

namespace ZalroDex.Operation.LocalState
{
    /// <summary>
    /// The state of one session of the management program, shared by every window: the signed-in
    /// user, the venue being managed and the venue's lists that the main window loads.
    /// </summary>
    public class CurrentLocalState
    {
        private static readonly object Lock = new object();
        private static CurrentLocalState _currentLocalState;
        private StoreLocation _storeLocation;

        private CurrentLocalState()
        {
        }

        /// <summary>
        /// The one instance of the process, created on first use.
        /// </summary>
        public static CurrentLocalState GetCurrentLocalState()
        {
            lock (Lock)
            {
                return _currentLocalState ?? (_currentLocalState = new CurrentLocalState());
            }
        }

        public User CurrentUser { get; set; }

        /// <summary>
        /// The user's role at <see cref="StoreLocation"/>; a user with no role there gets one that
        /// grants nothing.
        /// </summary>
        public UserRole CurrentUserRole { get; set; }

        public string CurrentCompanyId { get; set; }
        public string CurrentCompanyName { get; set; }

        /// <summary>
        /// The venue being managed. Setting it also sets <see cref="CurrentUserRole"/> to the
        /// user's role at that venue.
        /// </summary>
        public StoreLocation StoreLocation
        {
            get { return _storeLocation; }
            set
            {
                _storeLocation = value;
                CurrentUserRole = CurrentUser?.UserRoles?.FirstOrDefault(ur => value != null && ur.LocationId == value.LocationId) ?? new UserRole();
            }
        }

        /// <summary>
        /// Staff who manage several venues (super users and location managers) start on the venue
        /// list instead of the main window.
        /// </summary>
        public bool ManagesSeveralVenues
        {
            get { return CurrentUser != null && (CurrentUser.IsSuperUser || CurrentUser.CanManageLocations); }
        }

        /// <summary>
        /// Cleared when the keg queue must be loaded again.
        /// </summary>
        public bool TapQueueInitalized { get; set; }

        /// <summary>
        /// Cleared when the bottle queue must be loaded again.
        /// </summary>
        public bool BottleQueueInitalized { get; set; }

        /// <summary>
        /// The kegs on tap.
        /// </summary>
        public ObservableCollection<MenuItem> CurrentKegs { get; set; }

        /// <summary>
        /// The bottles on display.
        /// </summary>
        public ObservableCollection<MenuItem> CurrentBottles { get; set; }

        /// <summary>
        /// The keg queue, one row per beverage; QuantityInStock holds its number of kegs.
        /// </summary>
        public ObservableCollection<MenuItem> BeveragesInKegQueue { get; set; }

        /// <summary>
        /// Every keg in the queue.
        /// </summary>
        public IEnumerable<MenuItem> AllBeveragesInKegQueue { get; set; }

        public IEnumerable<MenuItem> BeveragesInBottleQueue { get; set; }
        public IEnumerable<Tap> Taps { get; set; }
        public ObservableCollection<StorageLocation> StorageLocations { get; set; }
        public IEnumerable<BeverageCategory> BeverageCategories { get; set; }

        /// <summary>
        /// The names of the venue's glasses.
        /// </summary>
        public IEnumerable<string> Glassware { get; set; }

        public IEnumerable<StoreLocationDistributor> LocalDistributors { get; set; }
        public IEnumerable<Order> CurrentOrders { get; set; }
        public ObservableCollection<ReportSchedule> ReportSchedules { get; set; }

        /// <summary>
        /// Starts the session of a user whom the dashboard signed in, at the venue of the
        /// company that this computer is set up for. Refused (false, nothing set) when sign-in
        /// gave no user, the venue is not one of the company's, or a user who manages no venues
        /// has no role at this one.
        /// </summary>
        public bool SignIn(User user, string companyId, StoreLocation storeLocation)
        {
            if (user == null || storeLocation == null)
            {
                return false;
            }

            if (!user.IsSuperUser && !user.CanManageLocations &&
                (user.UserRoles == null || user.UserRoles.All(ur => ur.LocationId != storeLocation.LocationId)))
            {
                return false;
            }

            CurrentUser = user;
            CurrentCompanyId = companyId;
            CurrentCompanyName = storeLocation.CompanyName;
            StoreLocation = storeLocation;
            return true;
        }

        /// <summary>
        /// A record of the user opening a screen, for posting to "ScreenUsage".
        /// </summary>
        public OperationsScreenLogEntry CreateScreenUsageLogEntry(string screenName)
        {
            return new OperationsScreenLogEntry
            {
                CompanyId = StoreLocation?.CompanyId,
                LocationId = StoreLocation?.LocationId,
                LogDateTime = DateTime.UtcNow,
                PerformedBy = CurrentUser?.DisplayName,
                ScreenName = screenName
            };
        }
    }
}
