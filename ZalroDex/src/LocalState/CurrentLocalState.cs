using System.Collections.Generic;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.Awards;
using ZalroDex.Common.Models.Certificates;

namespace ZalroDex.LocalState
{
    /// <summary>
    /// The state of the menu display, shared by every view model, converter and control of the
    /// process: the menu's settings, the venue and the lists that the heartbeat and the menu
    /// elements load from the server.
    /// </summary>
    public class CurrentLocalState
    {
        private static readonly object Lock = new object();
        private static CurrentLocalState _currentLocalState;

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

        public MenuSettings MenuSettings { get; set; }
        public StoreLocation StoreLocation { get; set; }
        public StoreLocationLog StoreLocationLog { get; set; }
        public List<MenuDisplayAsset> MenuDisplayAssets { get; set; }
        public List<BeverageCategory> BeverageCategories { get; set; }
        public List<CustomBeverageIcon> CustomBeverageIcons { get; set; }
        public List<SocialCheckin> SocialCheckins { get; set; }
        public SpotifyNowPlaying SpotifyNowPlaying { get; set; }
        public List<EventLog> UpcomingEvents { get; set; }
        public List<EventLog> TodaysEventsInstances { get; set; }
        public List<MenuPageImage> CurrentMenuPageImages { get; set; }
        public List<AdImageLog> CurrentAdImages { get; set; }

        /// <summary>
        /// The items of the menu; the same list the menu view model merges into.
        /// </summary>
        public List<MenuItem> MenuItems { get; set; }

        /// <summary>
        /// "Draft", "Bottle" (or another menu type) as the menu element last set it.
        /// </summary>
        public string CurrentMenuType { get; set; }

        public int MenuPageCount { get; set; }

        /// <summary>
        /// The page shown now, 1-based.
        /// </summary>
        public int CurrentMenuPageNumber { get; set; }

        public List<CertificateInstance> Certificates { get; set; }
        public List<AwardInstance> Awards { get; set; }

        /// <summary>
        /// Factor applied to the lightness of the keg and bottle level colours; 1 leaves them as
        /// they are.
        /// </summary>
        public double KegLevelBrightness { get; set; } = 1;

        public bool UpcomingMenuItemsInitialized { get; set; }
    }
}
