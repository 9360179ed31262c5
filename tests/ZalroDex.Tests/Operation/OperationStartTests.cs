using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using ZalroDex.Common.Models;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.ViewModels;

namespace ZalroDex.Tests.Operation
{
    /// <summary>
    /// The management program's start: the sign-in rules and the session state they set, and the
    /// screen-usage record. The state is one instance per process, so these run apart from the
    /// other tests that sign in (collection "CatalogSession").
    /// </summary>
    [Collection("CatalogSession")]
    public class OperationStartTests
    {
        private static readonly StoreLocation Store = new StoreLocation { CompanyId = "c1", CompanyName = "Tap Room", LocationId = "l1", StoreName = "Downtown" };

        private static User Bartender()
        {
            return new User
            {
                Id = "u1",
                DisplayName = "Sam",
                UserRoles = new List<UserRole>
                {
                    new UserRole { LocationId = "l2", CanPrintMenu = true },
                    new UserRole { LocationId = "l1", CanDesignPrintMenus = true }
                }
            };
        }

        [Fact]
        public void SignInSetsTheSessionAndTheRoleAtTheVenue()
        {
            var state = CurrentLocalState.GetCurrentLocalState();

            Assert.True(state.SignIn(Bartender(), "c1", Store));

            Assert.Equal("u1", state.CurrentUser.Id);
            Assert.Equal("c1", state.CurrentCompanyId);
            Assert.Equal("Tap Room", state.CurrentCompanyName);
            Assert.Same(Store, state.StoreLocation);
            Assert.True(state.CurrentUserRole.CanDesignPrintMenus);
            Assert.False(state.ManagesSeveralVenues);

            // A venue picked later (MasterStatus) brings its own role.
            state.StoreLocation = new StoreLocation { CompanyId = "c1", LocationId = "l2" };
            Assert.True(state.CurrentUserRole.CanPrintMenu);
            Assert.False(state.CurrentUserRole.CanDesignPrintMenus);
        }

        [Fact]
        public void ScreenUsageEntryNamesTheVenueTheUserAndTheScreen()
        {
            var state = CurrentLocalState.GetCurrentLocalState();
            Assert.True(state.SignIn(Bartender(), "c1", Store));

            var entry = state.CreateScreenUsageLogEntry("Scheduled Reports List");

            Assert.Equal("c1", entry.CompanyId);
            Assert.Equal("l1", entry.LocationId);
            Assert.Equal("Sam", entry.PerformedBy);
            Assert.Equal("Scheduled Reports List", entry.ScreenName);
            Assert.True(DateTime.UtcNow - entry.LogDateTime < TimeSpan.FromMinutes(1));
        }

        [Fact]
        public void SignInRefusals()
        {
            var state = CurrentLocalState.GetCurrentLocalState();

            // Wrong password (no user), a venue that is not the company's, no role at the venue.
            Assert.False(state.SignIn(null, "c1", Store));
            Assert.False(state.SignIn(Bartender(), "c1", null));
            var stranger = new User { Id = "u2", UserRoles = new List<UserRole> { new UserRole { LocationId = "l9" } } };
            Assert.False(state.SignIn(stranger, "c1", Store));
            Assert.NotEqual("u2", state.CurrentUser?.Id);

            // Staff who manage venues need no role here and start on the venue list.
            var manager = new User { Id = "u3", CanManageLocations = true };
            Assert.True(state.SignIn(manager, "c1", Store));
            Assert.True(state.ManagesSeveralVenues);
            Assert.False(state.CurrentUserRole.CanDesignPrintMenus);
        }

        [Fact]
        public void MainGridsSortCustomColumnsAscendingWithMissingValuesLast()
        {
            var small = new MenuItem { Id = "small", MenuItemProductDetail = new Keg { KegSize = 661 }, MenuItemDisplayDetail = new MenuItemDisplayDetail { DisplayOrder = 2 } };
            var big = new MenuItem { Id = "big", MenuItemProductDetail = new Keg { KegSize = 1984 }, MenuItemDisplayDetail = new MenuItemDisplayDetail { DisplayOrder = 1 } };
            var bottle = new MenuItem { Id = "bottle", MenuItemProductDetail = new BottleSupply(), MenuItemDisplayDetail = new MenuItemDisplayDetail { DisplayOrder = 3 } };
            var taps = new[] { bottle, big, small };

            var bySize = MainGridSort.Sort(MainGridSort.TapGrid, taps, "MenuItemProductDetail.KegSize", "Ascending");
            Assert.Equal(new[] { "small", "big", "bottle" }, bySize.Select(mi => mi.Id));

            // Unsorting, or a column the grid sorts itself, gives back the taps' display order.
            var unsorted = MainGridSort.Sort(MainGridSort.TapGrid, taps, "MenuItemProductDetail.KegSize", "None");
            Assert.Equal(new[] { "big", "small", "bottle" }, unsorted.Select(mi => mi.Id));
            var gridOwn = MainGridSort.Sort(MainGridSort.TapGrid, taps, "", "");
            Assert.Equal(new[] { "big", "small", "bottle" }, gridOwn.Select(mi => mi.Id));
        }
    }
}
