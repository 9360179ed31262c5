/*
 * Checks which queued menu items the tapping-soon element announces. Upcoming writes a fixed item
 * list and the menu settings into the shared state, builds the view model with its ticks held, and
 * runs the update once, so each test reads the result directly. Every fixture item is a keg of
 * beer; the items differ only in queue type, keg type, beverage id and the one flag meant to
 * exclude them.
 */
using System.Collections.Generic;
using System.Linq;
using WPF.MVVMFramework.Services.CommonServices;
using Xunit;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.BeerModels;
using ZalroDex.LocalState;
using ZalroDex.MenuElementViewModels;

namespace ZalroDex.Tests.App001
{
    /// <summary>
    /// The "tapping soon" element: which queued kegs (or bottles) the menu announces.
    /// </summary>
    [Collection("App001 local state")]
    public class TappingSoonTests
    {
        private static readonly CurrentLocalState State = CurrentLocalState.GetCurrentLocalState();

        /// <summary>
        /// The defaults give an active, usable 1/2 bbl keg whose display name is "Queue", so a test
        /// can see when the element replaces it.
        /// </summary>
        private static MenuItem Item(string id, string itemType, string beverageId, string kegType = "1/2 bbl",
            bool active = true, bool doNotUse = false, StorageLocation storage = null)
        {
            return new MenuItem
            {
                Id = id,
                Active = active,
                MenuItemDisplayDetail = new MenuItemDisplayDetail { Id = "d" + id, ItemType = itemType, DisplayName = "Queue", StorageLocation = storage },
                MenuItemProductDetail = new Keg { KegType = kegType, BeverageType = "Beer", DoNotUse = doNotUse, Beverage = new Beer { Id = beverageId } }
            };
        }

        private static TappingSoonMEViewModel Upcoming(string menuType, string beverageTypes = null)
        {
            State.MenuSettings = new MenuSettings { Id = "m1", LimitUpcomingToSpecificBeverageTypes = beverageTypes };
            State.CurrentMenuType = menuType;
            // The fixture covers each exclusion: onTapAlready shares b1 with the tap, sameBeverage
            // repeats next's b2, and unusableStore, doNotUse and inactive each carry one flag. The
            // bottle item sits in the bottle queue.
            State.MenuItems = new List<MenuItem>
            {
                Item("tap", "Tap", "b1"),
                Item("onTapAlready", "KegQueue", "b1"),
                Item("next", "KegQueue", "b2", "1/6 bbl"),
                Item("sameBeverage", "KegQueue", "b2"),
                Item("unusableStore", "KegQueue", "b3", storage: new StorageLocation { IsUsable = false }),
                Item("doNotUse", "KegQueue", "b4", doNotUse: true),
                Item("inactive", "KegQueue", "b5", active: false),
                Item("bottle", "BottleQueue", "b6")
            };
            // No timer ticks: the test runs the update itself.
            var viewModel = MenuElementTests.Build(() => new TappingSoonMEViewModel(new Mediator(), null), new MenuElementTests.HeldContext());
            // Run by hand, because the held context drops the timer's ticks.
            viewModel.UpdateOnDeckMenuItems();
            return viewModel;
        }

        [Fact]
        public void DraftMenuAnnouncesEachQueuedBeverageNotOnTapByKegType()
        {
            var upcoming = Upcoming("Draft").UpcomingMenuItems;

            // Only next survives on the draft menu, and its display name becomes its keg type.
            Assert.Equal(new[] { "next" }, upcoming.Select(mi => mi.Id));
            Assert.Equal("1/6 bbl", upcoming[0].MenuItemDisplayDetail.DisplayName);
        }

        [Fact]
        public void BottleMenuAnnouncesTheBottleQueue()
        {
            Assert.Equal(new[] { "bottle" }, Upcoming("Bottle").UpcomingMenuItems.Select(mi => mi.Id));
        }

        [Fact]
        public void BeverageTypeLimitLeavesOtherTypesOut()
        {
            // The fixture's kegs are all Beer, which this limit does not list.
            Assert.Empty(Upcoming("Draft", "Cider,Mead").UpcomingMenuItems);
        }
    }
}
