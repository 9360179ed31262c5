/*
 * Tests drive the day-to-day screen view models directly. They run against a `RecordingDashboard`,
 * which returns canned `Answers` keyed by route and records every get, post and delete, and a
 * `Mediator` whose `MessageListener` records the messages broadcast and their arguments. Each test
 * signs in a `Session`, fills the shared state the screen reads, runs a command or method, then
 * checks the recorded routes, posted objects and view-model properties. The constructor resets the
 * shim message box and dialog answers, because those are static. One test swaps the recording
 * dashboard for a `StandInServer` to check what a saved order looks like after a full round trip.
 */
extern alias screens;

using System;
using System.Collections.Generic;
using System.Linq;
using WPF.MVVMFramework.Services.CommonServices;
using Xunit;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.BeerModels;
using ZalroDex.Common.Models.Reporting;
using ZalroDex.Tests.Services;
using screens::ZalroDex.Operation.ViewModels;
using screens::ZalroDex.Operation.Views;
using screens::Telerik.Windows.Controls;
using MessageBox = screens::System.Windows.MessageBox;
using MessageBoxResult = screens::System.Windows.MessageBoxResult;
using CheckboxSelection = screens::ZalroDex.Operation.Models.CheckboxSelection;
using IDashboardService = screens::ZalroDex.Services.ServiceInterfaces.IDashboardService;

namespace ZalroDex.Tests.OperationScreens
{
    /// <summary>
    /// The day-to-day screens' jobs through their own view models, with a recording dashboard.
    /// They share one session state, so they run one at a time.
    /// </summary>
    [Collection("screens")]
    public class ScreenJobTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so the dashboard, mediator and listener
        /// start empty every time.
        /// </summary>
        private readonly RecordingDashboard _dashboard = new RecordingDashboard();
        private readonly Mediator _mediator = new Mediator();
        private readonly MessageListener _listener = new MessageListener();

        public ScreenJobTests()
        {
            _mediator.Register(_listener);
            // These statics may have been changed by an earlier test. `Opened` and `Shown` are not
            // cleared, which is why tests only use `Last()` or `Contains` on them.
            MessageBox.Answer = MessageBoxResult.Yes;
            ShimDialog.User = w => false;
        }

        /// <summary>
        /// Schedules are in days. The defaults give a 14-day alkaline schedule and 0 for acid and
        /// enzyme.
        /// </summary>
        private static Tap Tap(string id, int order, int alkaline = 14, int acid = 0, int enzyme = 0, bool notInUse = false)
        {
            return new Tap
            {
                Id = id, DisplayName = "Tap " + id, DisplayOrder = order, NotInUse = notInUse,
                AlkalineCleanSchedule = alkaline, AcidCleanSchedule = acid, AdditionalCleanerCleanSchedule = enzyme
            };
        }

        /// <summary>
        /// Dated one hour further back than `daysAgo`, so the elapsed time is slightly more than
        /// whole days and a day count that truncates still gives `daysAgo`.
        /// </summary>
        private static MaintenanceRecord Cleaning(string cleaner, int daysAgo, params string[] taps)
        {
            return new MaintenanceRecord
            {
                CleanerUsed = cleaner,
                MaintenanceDate = DateTime.UtcNow.AddDays(-daysAgo).AddHours(-1),
                TapsCleaned = taps.ToList()
            };
        }

        [Fact]
        public void TapMaintenanceStatusRowsCountDaysAndPickTheNextCleaning()
        {
            var state = Session.SignIn();
            state.Taps = new List<Tap>
            {
                Tap("t1", 2, alkaline: 14, acid: 90),
                Tap("t2", 1, alkaline: 14, enzyme: 5),
                Tap("t3", 3, notInUse: true)
            };
            _dashboard.Answers["TapMaintenance"] = new List<MaintenanceRecord>
            {
                Cleaning("Alkaline", 10, "t1", "t2"),
                Cleaning("Acid", 88, "t1"),
                Cleaning("Enzyme", 12, "t2"),
                new MaintenanceRecord { CleanerUsed = "Alkaline", MaintenanceDate = DateTime.UtcNow.AddDays(-3), TapsCleaned = new List<string> { "t2" }, FaucetCleaned = true }
            };
            var viewModel = new TapMaintenanceHistoryViewModel(_dashboard, _mediator);

            viewModel.GotoMaintenanceRecordHistory();

            // Only the prefix with the signed-in company and location (`c1/l1`) is checked. The
            // rest of the route is not asserted.
            Assert.StartsWith("TapMaintenance/c1/l1/", _dashboard.Gets.Single());
            // `t2` comes first because its display order is 1. `t3` is marked not in use and gets
            // no row.
            Assert.Equal(new[] { "Tap t2", "Tap t1" }, viewModel.TapMaintenanceStatuses.Select(s => s.TapName));
            // For `t2`, the latest alkaline clean is the faucet record from 3 days ago, so 14 − 3
            // = 11 days remain. Its enzyme clean was 12 days ago on a 5-day schedule, so 5 − 12 =
            // −7, which is overdue and makes Enzyme the next clean.
            var t2 = viewModel.TapMaintenanceStatuses[0];
            Assert.Equal(3, t2.DaysSinceAlkaline);
            Assert.Equal(11, t2.DaysToAlkaline);
            Assert.Equal(-7, t2.DaysToAdditionalCleaner);
            Assert.Equal("Enzyme", t2.NextClean);
            Assert.Equal(3, t2.DaysSinceFaucetCleaned);
            // For `t1`, alkaline was 10 days ago, leaving 14 − 10 = 4 days. Acid was 88 days ago
            // on a 90-day schedule, leaving 2 days. 2 is sooner than 4, so Acid is next.
            var t1 = viewModel.TapMaintenanceStatuses[1];
            Assert.Equal(10, t1.DaysSinceAlkaline);
            Assert.Equal(4, t1.DaysToAlkaline);
            Assert.Equal(2, t1.DaysToAcid);
            Assert.Equal("Acid", t1.NextClean);
            Assert.Equal("Days Since Enzyme", viewModel.DaysSinceAdditionalCleanerHeader);
            Assert.False(viewModel.LoadingHistory);

            // A new record is handed to the maintenance window dated in UTC, as the day counts are.
            viewModel.NewTapMaintenanceCommand.Execute(null);
            // The command hands its new record to the maintenance window through the mediator, and
            // the listener caught it as the only argument.
            var newRecord = (MaintenanceRecord)_listener.Arguments.Single();
            Assert.Equal(DateTimeKind.Utc, newRecord.MaintenanceDate.Kind);
            Assert.Equal("c1", newRecord.CompanyId);
            Assert.IsType<TapMaintenanceWindow>(ShimDialog.Opened.Last());
        }

        [Fact]
        public void ReturningAKegShellLowersTheDepositsOwed()
        {
            var state = Session.SignIn();
            var kegOf30 = new MenuItem { Id = "m1", MenuItemProductDetail = new Keg { Id = Guid.NewGuid(), KegDeposit = 30, FromDistributorId = "d1" } };
            var kegOf25 = new MenuItem { Id = "m2", MenuItemProductDetail = new Keg { Id = Guid.NewGuid(), KegDeposit = 25, FromDistributorId = "d1" } };
            var distributor = new StoreLocationDistributor
            {
                Distributor = new Distributor { Id = "d1" },
                KegDepositsOwed = 2,
                KegDepositsOwedList = new Dictionary<string, int> { { "30", 1 }, { "25", 1 } },
                KegShellsToReturnList = new Dictionary<string, bool>
                {
                    { kegOf30.MenuItemProductDetail.Id.ToString(), true }, { kegOf25.MenuItemProductDetail.Id.ToString(), true }
                }
            };
            state.LocalDistributors = new List<StoreLocationDistributor> { distributor };
            _dashboard.Answers["MenuItemsToReturn"] = new List<MenuItem> { kegOf30, kegOf25 };
            // The deposits owed add up to 30 + 25 = 55, and the first keg returned (`kegOf30`)
            // becomes the current one.
            var viewModel = new KegDepositsViewModel(_dashboard, _mediator);

            viewModel.GotoKegReturns();
            Assert.Equal("MenuItemsToReturn/c1/l1", _dashboard.Gets.Single());
            Assert.Equal(55, viewModel.KegDepositTotal);
            Assert.Same(kegOf30, viewModel.CurrentKeg);

            viewModel.ReturnItemCommand.Execute(null);

            // Returning the 30 keg leaves 55 − 30 = 25. The owed count drops from 2 to 1, and the
            // "30" entry, which held a count of 1, is removed rather than left at 0.
            Assert.Equal(25, viewModel.KegDepositTotal);
            Assert.Equal(new[] { kegOf25 }, viewModel.KegsToReturn);
            Assert.True(((Keg)kegOf30.MenuItemProductDetail).ShellReturnedToDistributor);
            Assert.Same(kegOf30, _dashboard.Posted("MenuItem").Single());
            Assert.Same(distributor, _dashboard.Posted("StoreLocationDistributor").Single());
            Assert.Equal(1, distributor.KegDepositsOwed);
            Assert.Equal(new[] { "25" }, distributor.KegDepositsOwedList.Keys);
            Assert.False(distributor.KegShellsToReturnList.ContainsKey(kegOf30.MenuItemProductDetail.Id.ToString()));
        }

        [Fact]
        public void RemovingKegsFromOnDeckTakesOffOnlyTheNumberAsked()
        {
            var state = Session.SignIn();
            var ipa = new Beer { Id = "b1" };
            var stout = new Beer { Id = "b2" };
            var queue = Enumerable.Range(0, 3).Select(i => new MenuItem { Id = "ipa" + i, Active = true, MenuItemProductDetail = new Keg { Beverage = ipa } })
                .Concat(new[] { new MenuItem { Id = "stout", Active = true, MenuItemProductDetail = new Keg { Beverage = stout } } }).ToList();
            state.AllBeveragesInKegQueue = queue;
            // The row stands for the three IPA kegs, so its stock is 3. The stout keg shares the
            // queue but belongs to another beverage.
            var row = new MenuItem { Id = "ipa0", QuantityInStock = 3, MenuItemProductDetail = queue[0].MenuItemProductDetail };
            state.BeveragesInKegQueue = new System.Collections.ObjectModel.ObservableCollection<MenuItem> { row };
            state.TapQueueInitalized = true;
            var viewModel = new RemoveKegFromOnDeckViewModel(_mediator, _dashboard);

            // Selecting the row sets `NumberToRemove` to the row's full stock, here 3, before the
            // test lowers it to 2.
            _mediator.NotifyColleagues("selectmenuitem", row);
            Assert.Equal(3, viewModel.NumberToRemove);
            viewModel.NumberToRemove = 2;
            viewModel.OKCommand.Execute(null);

            Assert.Equal(2, _dashboard.Posted("MenuItem").Count);
            // Exactly two of the three IPA kegs are deactivated and posted, the stout is
            // untouched, and the row's stock goes from 3 to 3 − 2 = 1.
            Assert.Equal(2, queue.Count(mi => !mi.Active));
            Assert.True(queue.Single(mi => mi.Id == "stout").Active);
            Assert.Equal(1, row.QuantityInStock);
            Assert.Equal("Remove 2 Kegs From On Deck", ((ActivityEntry)_dashboard.Posted("ActivityHistory").Single()).Action);
            Assert.False(state.TapQueueInitalized);
            Assert.Contains("updatetapstatus", _listener.Heard);
        }

        [Fact]
        public void RemovingAKegFromTheQueueDeletesTheSelectedOneAndNothingWithoutASelection()
        {
            var state = Session.SignIn();
            var keg = new MenuItem { Id = "k1", DatePutOn = DateTime.Now, MenuItemProductDetail = new Keg { Beverage = new Beer { Id = "b1" } } };
            state.AllBeveragesInKegQueue = new List<MenuItem> { keg };
            var viewModel = new MultipleKegViewModel(_mediator, _dashboard);
            _mediator.NotifyColleagues("selectmultikeg", "b1");

            // No keg is selected yet, so this first removal must not delete anything.
            viewModel.RemoveFromQueueCommand.Execute("KegQueue");
            Assert.Empty(_dashboard.Deletes);

            viewModel.CurrentKeg = keg;
            viewModel.RemoveFromQueueCommand.Execute("KegQueue");
            // The delete route ends in the selected keg's id.
            Assert.Equal(new[] { "MenuItem/k1" }, _dashboard.Deletes);
            Assert.Empty(viewModel.CurrentKegs);
            Assert.False(viewModel.CurrentKegsBusy);
        }

        [Fact]
        public void ANewReportScheduleClosedWithoutSavingIsDeletedAgain()
        {
            Session.SignIn();
            var placeholder = new ReportSchedule { Id = "r9", ScheduleName = "(New Report Schedule)" };
            _dashboard.Answers["ReportSchedule"] = new List<ReportSchedule> { placeholder };
            var list = new ScheduledReportListViewModel(_dashboard, _mediator);

            // The dialog shim answers `false` here, as set in the constructor, so the new
            // schedule's window closes without saving.
            list.NewReportScheduleCommand.Execute(null);

            Assert.Equal("(New Report Schedule)", ((ReportSchedule)_dashboard.Posted("ReportSchedule").Single()).ScheduleName);
            // The id `r9` appears only in the canned `ReportSchedule` answer. The delete therefore
            // targets the placeholder the list read back, matched by its unchanged placeholder
            // name.
            Assert.Equal(new[] { "ReportSchedule/r9" }, _dashboard.Deletes);
            Assert.Empty(list.ReportSchedules);
        }

        [Fact]
        public void KegQueueSortsCustomColumnsWithMissingValuesLast()
        {
            var big = new MenuItem { Id = "big", MenuItemProductDetail = new Keg { KegSize = 1984 } };
            var small = new MenuItem { Id = "small", MenuItemProductDetail = new Keg { KegSize = 661 } };
            // This item has no product detail, so its keg size is missing. It sorts last in both
            // directions.
            var unknown = new MenuItem { Id = "unknown" };
            var window = new PutKegOnWindow();

            Assert.Equal(new[] { "small", "big", "unknown" }, window.SortAscendingByColumnUniqueName("MenuItemProductDetail.KegSize", new[] { big, unknown, small }).Select(m => m.Id));
            Assert.Equal(new[] { "big", "small", "unknown" }, window.SortDescendingByColumnUniqueName("MenuItemProductDetail.KegSize", new[] { small, unknown, big }).Select(m => m.Id));

            // A header click on a custom column sorts the rows itself and cancels the grid's sort.
            var click = new GridViewSortingEventArgs
            {
                Column = new GridViewColumn { UniqueName = "MenuItemProductDetail.KegSize" },
                DataControl = new RadGridView { ItemsSource = new List<MenuItem> { big, small } },
                OldSortingState = SortingState.None
            };
            // The handler is private, so it is called by reflection with a null sender. Coming
            // from `None`, the first click sorts ascending.
            typeof(PutKegOnWindow).GetMethod("Grids_OnSorting", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(window, new object[] { null, click });
            Assert.True(click.Cancel);
            Assert.Equal(SortingState.Ascending, click.NewSortingState);
            Assert.Equal(new[] { "small", "big" }, ((IEnumerable<MenuItem>)click.DataControl.ItemsSource).Select(m => m.Id));
        }

        [Fact]
        public void IdealTapPressureSolvesEachWayAndSavesTheTap()
        {
            var state = Session.SignIn();
            var viewModel = new IdealTapPressureViewModel(_dashboard, _mediator);
            var tap = new Tap { Id = "t1", DisplayName = "Tap 1", PSI = 12, CO2Mix = 100, Temperature = 38 };
            var onTap = new MenuItem { MenuItemDisplayDetail = tap, MenuItemProductDetail = new Keg() };
            _mediator.NotifyColleagues("selectmenuitem", onTap);
            viewModel.GotoBeverage(new Beer { Abv = 5, FinalGravity = 1.0, BeerStyle = new BeerStyle() });

            // With 12 psi at 38 °F and a blend of 100, the dissolved CO2 works out to about 2.597
            // volumes.
            Assert.Equal(2.597, viewModel.Co2Content, 3);

            // Each solve command picks which value is derived. After this one, setting the CO2
            // content recomputes the pressure: 2.2 volumes gives about 7.92 psi.
            viewModel.SolveForPressureCommand.Execute(null);
            viewModel.Co2Content = 2.2;
            Assert.Equal(7.92, viewModel.Pressure, 2);

            // Now the blend is the derived value: 1.3 volumes at 12 psi and 38 °F gives a blend of
            // about 59.1.
            viewModel.SolveForBlendCommand.Execute(null);
            viewModel.Co2Content = 1.3;
            Assert.Equal(59.1, viewModel.Blend, 1);

            viewModel.SaveCommand.Execute(null);
            Assert.Same(tap, _dashboard.Posted("Tap").Single());
            // Saving stores the rest of the blend as nitrogen, so `NitroMix` is 100 − `Blend`.
            Assert.Equal(100 - viewModel.Blend, tap.NitroMix.Value, 6);
            Assert.Same(onTap, _dashboard.Posted("MenuItem").Single());
            Assert.Contains("updatetapstatus", _listener.Heard);

            // A metric store enters the same tap in °C and bar and reads the content in g/L.
            state.StoreLocation.UseMetricUnits = true;
            viewModel.SolveForCO2Command.Execute(null);
            viewModel.Blend = 100;
            // 38 °F converts to (38 − 32) / 1.8 ≈ 3.33 °C, and 12 psi to 12 / 14.5038 ≈ 0.827 bar,
            // so this is the same tap as above entered in metric units.
            viewModel.Temperature = (38 - 32) / 1.8;
            viewModel.Pressure = 12 / 14.5038;
            state.StoreLocation.UseMetricUnits = false;
            // The metric reading is in g/L, which is volumes × 1.96, so 2.597 volumes is about
            // 5.09 g/L.
            Assert.Equal(2.597 * 1.96, viewModel.Co2Content, 2);
        }

        [Fact]
        public void OrderingSearchResultsAddsCopiesToThePendingOrderAndLeavesTheResultsAsTheyWere()
        {
            var state = Session.SignIn();
            var order = new Order { DistributorId = "d1", OrderStatus = "Pending", OrderItems = new List<OrderItem>() };
            state.CurrentOrders = new List<Order> { order };
            state.LocalDistributors = new List<StoreLocationDistributor>();
            var keg = new Keg { FromDistributorId = "d1", OuncesConsumed = 900, Beverage = new Beer { Id = "b1", BeverageProducer = new Brewery() } };
            var bottle = new BottleSupply { FromDistributorId = "d1", Beverage = new Beer { Id = "b2", BeverageProducer = new Brewery() } };
            var viewModel = new SearchHistoryViewModel(_dashboard, _mediator);

            // One keg from a tap row and one bottle from a bottle display. Both come from
            // distributor `d1`, which matches the pending order.
            foreach (var (detail, itemType) in new[] { ((MenuItemProductDetail)keg, "Tap"), (bottle, "BottleDisplay") })
            {
                viewModel.SelectedMenuItem = new MenuItem { MenuItemProductDetail = detail, MenuItemDisplayDetail = new MenuItemDisplayDetail { ItemType = itemType } };
                viewModel.AddKegToDistributorOrderCommand.Execute(null);
            }

            Assert.Equal(new[] { "b1", "b2" }, order.OrderItems.Select(i => i.MenuItemProductDetail.Beverage.Id));
            // The ordered keg is a copy with `OuncesConsumed` set to 0. The original keeps 900,
            // and both original details keep their empty ids.
            Assert.Equal(0, ((Keg)order.OrderItems[0].MenuItemProductDetail).OuncesConsumed);
            Assert.Equal((900.0, Guid.Empty, Guid.Empty), (keg.OuncesConsumed, keg.Id, bottle.Id));
        }

        [Fact]
        public void AvailableDistributorsMarkTheStoresOwnAndKeepItsDeliveryDays()
        {
            var state = Session.SignIn();
            // The store sits at Zeta's coordinates, so Zeta's distance is 0.
            state.StoreLocation.Latitude = 45.52;
            state.StoreLocation.Longitude = -122.68;
            var own = new StoreLocationDistributor { Id = "sld1", Distributor = new Distributor { Id = "d2" }, DeliveryDays = new List<DayOfWeek> { DayOfWeek.Monday } };
            _dashboard.Answers["StoreLocationDistributor"] = new List<StoreLocationDistributor> { own };
            _dashboard.Answers["Distributor"] = new List<Distributor>
            {
                new Distributor { Id = "d1", DistributorName = "Zeta", Latitude = 45.52, Longitude = -122.68 },
                new Distributor { Id = "d2", DistributorName = "Acme", Latitude = 47.61, Longitude = -122.33 }
            };
            var viewModel = new AvailableDistributorsViewModel(_dashboard, _mediator);

            viewModel.GetDistributors();

            Assert.Equal(new[] { "StoreLocationDistributor/c1/l1", "Distributor/c1/l1" }, _dashboard.Gets);
            Assert.Equal(new[] { "Acme", "Zeta" }, viewModel.AvailableDistributors.Select(d => d.DistributorName));
            Assert.True(viewModel.AvailableDistributors[0].InUse);
            Assert.False(viewModel.AvailableDistributors[1].InUse);
            // Acme lies about 234 km from the store, which is about 145 miles. The range 140–150
            // therefore reads the distance in miles.
            Assert.InRange(viewModel.AvailableDistributors[0].DistanceFromLocation, 140, 150);
            Assert.Equal(0, viewModel.AvailableDistributors[1].DistanceFromLocation, 6);

            viewModel.CurrentDistributor = viewModel.AvailableDistributors[0];
            // Selecting Acme finds the store's own link to it, because the link's distributor id
            // is `d2`, and the weekday boxes show that link's Monday.
            Assert.Same(own, viewModel.CurrentLocalDistributor);
            Assert.Equal(new[] { "Monday" }, viewModel.WeekdayList.Where(w => w.Selected).Select(w => w.Value));
            viewModel.WeekdayCheckedCommand.Execute(new CheckboxSelection { Value = "Friday", Selected = true });
            viewModel.WeekdayUncheckedCommand.Execute(new CheckboxSelection { Value = "Monday" });
            // Checking Friday and unchecking Monday edits the link's delivery days in place.
            Assert.Equal(new[] { DayOfWeek.Friday }, own.DeliveryDays);

            // A distributor saved in its window reloads the list.
            ShimDialog.User = w => w is DistributorWindow;
            viewModel.EditDistributorCommand.Execute(null);
            Assert.Equal("Distributor/c1/l1", _dashboard.Gets.Last());
            Assert.Equal(3, _dashboard.Gets.Count);
        }

        [Fact]
        public void ALockedDistributorSavesOnlyForSuperUsersAndNeedsAName()
        {
            var state = Session.SignIn();
            var viewModel = new DistributorViewModel(_dashboard, _mediator);

            // A locked distributor cannot be saved by an ordinary user.
            _mediator.NotifyColleagues("selectdistributor", new Distributor { LockedForEditing = true, DistributorName = " " });
            Assert.False(viewModel.CanSave);
            state.CurrentUser.IsSuperUser = true;
            // Sending the same distributor again makes the view model re-check `CanSave` after the
            // user became a super user.
            _mediator.NotifyColleagues("selectdistributor", viewModel.Distributor);
            Assert.True(viewModel.CanSave);

            viewModel.SaveDistributorCommand.Execute(null);
            // A name of only a space counts as blank, so nothing is posted and the message is
            // shown.
            Assert.Empty(_dashboard.Posts);
            Assert.Contains("The Distributor name can not be blank", MessageBox.Shown);

            viewModel.Distributor.DistributorName = "Acme";
            viewModel.SaveDistributorCommand.Execute(null);
            Assert.Same(viewModel.Distributor, _dashboard.Posted("Distributor").Single());
        }

        [Fact]
        public void OrderDetailTotalsItemsTakesPlaceholdersAndSavesTheOrder()
        {
            var state = Session.SignIn();
            state.StoreLocation = new StoreLocation
            {
                CompanyId = "company1", LocationId = "location1",
                SupportedBeverageTypes = new[] { "Beer", "Soft Drink" }.Select(t => new SupportedBeverageType { BeverageType = t, InBottles = true }).ToList()
            };
            using var standIn = new StandInServer();
            var dashboard = standIn.As<IDashboardService>();
            var keg = new OrderItem { OrderItemId = Guid.NewGuid(), MenuItemProductDetail = new Keg(), QuantityOrdered = 2, Price = 100, Deposit = 30 };
            var credit = new OrderItem { OrderItemId = Guid.NewGuid(), MenuItemProductDetail = new KegDeposit(), QuantityOrdered = 1, Price = 30, IsCredit = true };
            var order = new Order { Id = "o1", OrderStatus = "Pending", OrderItems = new List<OrderItem> { keg, credit } };
            var viewModel = new OrderDetailViewModel(dashboard, _mediator);
            var placeholder = new AddOrderPlaceholderViewModel(_mediator, dashboard);

            _mediator.NotifyColleagues("selectorder", order);
            Assert.Equal(230, viewModel.OrderTotal);

            // A placeholder of each type the window offers: the seeded brewery picked for the
            // beer, no producer for the soft drink.
            foreach (var type in placeholder.SupportedBeverageTypes)
            {
                // Plays the user inside the placeholder dialog. It picks the type, waits until
                // that type's producers have loaded, takes the first one or none, fills in the
                // description and price, saves, and closes with `true`.
                ShimDialog.User = w =>
                {
                    placeholder.SelectedBeverageType = type;
                    LocalListener.Eventually(() => placeholder.BeverageProducers != null).Wait();
                    placeholder.SelectedBeverageProducer = placeholder.BeverageProducers.FirstOrDefault();
                    placeholder.OrderItemPlaceholder.Description = "Mystery " + type.BeverageType;
                    placeholder.OrderItemPlaceholder.Price = 12;
                    placeholder.SaveCommand.Execute(null);
                    return true;
                };
                viewModel.AddPlaceholderCommand.Execute(null);
            }
            Assert.IsType<AddOrderPlaceholderWindow>(ShimDialog.Opened.Last());
            Assert.Equal(4, viewModel.OrderItems.Count);
            // The two placeholders at 12 each raise the total from 230 to 230 + 2 × 12 = 254.
            Assert.Equal(254, viewModel.OrderTotal);

            // Edited again, the same placeholder is replaced, not added.
            viewModel.EditOrderItemCommand.Execute(null);
            Assert.Equal(4, viewModel.OrderItems.Count);

            viewModel.CurrentOrderItem = credit;
            viewModel.RemoveOrderItemCommand.Execute(null);
            viewModel.ReceiveOrderCommand.Execute(null);

            List<Order> stored = null;
            standIn.Service.CallDashboardGetMethodSync("DistributorOrder/o1", typeof(List<Order>), o => stored = (List<Order>)o);
            var saved = Assert.Single(stored);
            Assert.Equal("Received", saved.OrderStatus);
            // The keg has no beverage, so its name is null. The credit was removed, and the edited
            // placeholder appears once.
            Assert.Equal(new[] { null, "Mystery Beer", "Mystery Soft Drink" }, saved.OrderItems.Select(i => i.MenuItemProductDetail.FullBeverageName));
            Assert.Contains("getcurrentorders", _listener.Heard);
            // Written as a comparison so that a null value fails as well as `true`.
            Assert.True(viewModel.CloseWindow == false);
        }
    }
}
