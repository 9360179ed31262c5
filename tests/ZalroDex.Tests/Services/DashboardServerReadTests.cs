using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using ZalroDex.Common.Models.CiderModels;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.BeerModels;
using ZalroDex.Common.netfx.System;
using ZalroDex.Services.Services;

namespace ZalroDex.Tests.Services
{
    /// <summary>
    /// Each screen's read against stubs/DashboardServer: saved as the view model saves (the model
    /// through DashboardService's POST), read back by the screen's route and result type.
    /// </summary>
    [Collection("Services")]
    public class DashboardServerReadTests : StandInServerTests
    {
        private const string MenuId = "650000000000000000000001";

        /// <summary>
        /// A read in the callback form most 003 screens use.
        /// </summary>
        private async Task<T> Get<T>(string method, string queryString = "")
        {
            var answer = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            _service.CallDashboardGetMethod(method, typeof(T), answer.SetResult, queryString);
            return (T)await answer.Task.WaitAsync(TimeSpan.FromSeconds(10));
        }

        private void Post(string method, object model)
        {
            Assert.True(_service.CallDashboardPostMethodSync(method, model), _service.CurrentException?.ToString());
        }

        private static MenuItemDisplayDetail Display(string itemType, string locationId = "location1")
        {
            return new MenuItemDisplayDetail { ItemType = itemType, CompanyId = "company1", LocationId = locationId };
        }

        private static MenuItem Keg(string itemType, string beverageName, bool active = true)
        {
            return new MenuItem
            {
                MenuItemDisplayDetail = Display(itemType),
                MenuItemProductDetail = new Keg { Id = Guid.NewGuid(), FullBeverageName = beverageName, Beverage = new Beer { Id = beverageName, BeerName = beverageName, BeverageProducer = new Brewery { Id = "brewery1", BreweryName = "Example Brewing", ProducerName = "Example Brewing" } } },
                Active = active,
                DatePutOn = DateTime.UtcNow,
                LastUpdate = DateTime.UtcNow
            };
        }

        private static Event NewEvent(string locationId, DateTime stop)
        {
            return new Event
            {
                CompanyId = "company1",
                Locations = new Dictionary<string, string> { { locationId, "Venue" } },
                EventName = "Trivia at " + locationId,
                EventStartDate = stop.AddDays(-1),
                EventStopDate = stop,
                RecurrenceRange = "NoEndDate"
            };
        }

        [Fact]
        public async Task A_path_value_matches_inside_a_document_and_item_lists_hold_only_active_items()
        {
            Post("MenuItem", Keg("KegQueue", "Queued Porter"));
            Post("MenuItem", Keg("KegQueue", "Finished Porter", active: false));
            Post("MenuItem", Keg("BottleQueue", "Bottled Porter"));
            Post("Event", NewEvent("location1", DateTime.Today));
            Post("Event", NewEvent("location2", DateTime.Today));

            var queue = await Get<IEnumerable<MenuItem>>("MenuItems/company1/location1/KegQueue");
            var events = await Get<IEnumerable<Event>>("Events/company1/location1");

            Assert.Equal(new[] { "Example IPA", "Queued Porter" }, queue.Select(i => i.MenuItemProductDetail.FullBeverageName).OrderBy(n => n));
            Assert.Equal("Trivia at location1", Assert.Single(events).EventName);
        }

        [Fact]
        public async Task The_last_two_values_select_by_date_as_days_or_epoch_seconds()
        {
            Post("DistributorOrder", new Order { CompanyId = "company1", LocationId = "location1", DistributorId = "distributor1", OrderStatus = "new", CreatedDate = DateTime.Now });
            Post("DistributorOrder", new Order { CompanyId = "company1", LocationId = "location1", DistributorId = "distributor1", OrderStatus = "old", CreatedDate = new DateTime(2013, 5, 1) });
            Post("TapMaintenance", new MaintenanceRecord { CompanyId = "company1", LocationId = "location1", CleanerUsed = "new", MaintenanceDate = DateTime.Now });
            Post("TapMaintenance", new MaintenanceRecord { CompanyId = "company1", LocationId = "location1", CleanerUsed = "old", MaintenanceDate = DateTime.Now.AddYears(-2) });

            var orders = await Get<IEnumerable<Order>>($"DistributorOrder/company1/location1/distributor1/2014-01-01/{DateTime.Now.AddDays(1):yyyy-MM-dd}");
            var records = await Get<IEnumerable<MaintenanceRecord>>($"TapMaintenance/company1/location1/{DateTime.Now.AddYears(-1).ToEpochTime()}/{DateTime.Now.AddDays(1).ToEpochTime()}");

            Assert.Equal("new", Assert.Single(orders).OrderStatus);
            Assert.Equal("new", Assert.Single(records).CleanerUsed);
        }

        [Fact]
        public async Task Searches_answer_the_menu_items_or_store_locations_that_contain_the_text()
        {
            Post("MenuItem", Keg("Tap", "Midnight Porter"));

            var items = await Get<IEnumerable<MenuItem>>("Search/company1/location1/", "searchCriteria=midnight+porter");
            var locations = await Get<IEnumerable<StoreLocation>>("FindStoreLocation/user1", "searchCriteria=downtown");

            Assert.Equal("Midnight Porter", Assert.Single(items).MenuItemProductDetail.FullBeverageName);
            Assert.Equal("location1", Assert.Single(locations).LocationId);
        }

        [Fact]
        public async Task Reads_under_another_name_answer_the_stored_documents_they_stand_for()
        {
            Post("MenuSetting", new MenuSettings { CompanyId = "company1", LocationId = "location1", MenuName = "Patio" });
            Post("MenuItem", Keg("Tap", "Empty Porter", active: false));

            var menus = await Get<IEnumerable<MenuSettings>>("StoreMenuSettings/company1/location1");
            var toReturn = await Get<IEnumerable<MenuItem>>("MenuItemsToReturn/company1/location1");
            var returned = toReturn.Single();
            ((Keg)returned.MenuItemProductDetail).ShellReturnedToDistributor = true;
            Post("MenuItem", returned);

            Assert.Equal(new[] { "Main Menu", "Patio" }, menus.Select(m => m.MenuName));
            Assert.Equal("Empty Porter", returned.MenuItemProductDetail.FullBeverageName);
            Assert.Empty(await Get<IEnumerable<MenuItem>>("MenuItemsToReturn/company1/location1"));
            Assert.Equal("distributor1", Assert.Single(await Get<IEnumerable<Distributor>>("Distributor/company1/location1")).Id);
        }

        [Fact]
        public async Task The_menu_displays_reads_by_menu_id_answer_from_the_menus_venue()
        {
            var all = (IEnumerable<MenuItem>)await _service.DashboardGetMethodAsync($"MenuItemsForMenu/{MenuId}/True", typeof(IEnumerable<MenuItem>));
            var taps = (IEnumerable<MenuItem>)await _service.DashboardGetMethodAsync($"MenuItemsForMenu/{MenuId}/Tap/True", typeof(IEnumerable<MenuItem>));
            var porter = Keg("Tap", "Tapped Porter");
            porter.MenuItemDisplayDetail.Id = "tap2";
            Post("MenuItem", porter);
            var saved = (IEnumerable<MenuItem>)await _service.DashboardGetMethodAsync($"MenuItemsForMenu/{MenuId}/False", typeof(IEnumerable<MenuItem>));
            var evening = NewEvent("location1", DateTime.Today.AddDays(2));
            evening.Id = "evening";
            Post("Event", evening);
            Post("EventLog", new EventLog { Event = evening, GoActiveDate = DateTime.UtcNow.AddDays(1), GoInactiveDate = DateTime.UtcNow.AddDays(2) });
            Post("MenuPageImage", new MenuPageImage { CompanyId = "company1", LocationId = "location1", ImageName = "Specials" });

            Assert.Equal(3, all.Count());
            Assert.Equal(new[] { "tap1", "tap2" }, taps.Select(i => i.MenuItemDisplayDetail.Id));
            Assert.Null(taps.Last().MenuItemProductDetail);
            Assert.Equal("Tapped Porter", Assert.Single(saved).MenuItemProductDetail.FullBeverageName);
            Assert.Single((IEnumerable<EventLog>)await _service.DashboardGetMethodAsync($"EventLogForMenu/{MenuId}/upcoming", typeof(IEnumerable<EventLog>)));
            Assert.Empty((IEnumerable<EventLog>)await _service.DashboardGetMethodAsync($"EventLogForMenu/{MenuId}/current", typeof(IEnumerable<EventLog>)));
            Assert.Equal("Specials", Assert.Single((IEnumerable<MenuPageImage>)await _service.DashboardGetMethodAsync($"MenuPageImagesForMenu/{MenuId}", typeof(IEnumerable<MenuPageImage>))).ImageName);
        }

        [Fact]
        public async Task AppRefresh_tells_a_menu_what_of_its_venue_was_saved_since_it_last_asked()
        {
            Task<object> Refresh() => _service.DashboardGetMethodAsync($"AppRefresh/Menu/{MenuId}", typeof(NeedsRefreshList));

            var first = (NeedsRefreshList)await Refresh();
            Post("MenuItem", Keg("Tap", "Fresh Porter"));
            var afterItem = (NeedsRefreshList)await Refresh();
            Post("Event", NewEvent("location1", DateTime.Today));
            Post("MenuItem", new MenuItem { MenuItemDisplayDetail = Display("Tap", "location2"), Active = true });
            var afterEvent = (NeedsRefreshList)await Refresh();

            Assert.False(first.NeedsCurrentItemsRefresh || first.NeedsEventRefresh || first.NeedsLayoutRefresh);
            Assert.True(afterItem.NeedsCurrentItemsRefresh);
            Assert.False(afterItem.NeedsEventRefresh);
            Assert.True(afterEvent.NeedsEventRefresh);
            Assert.False(afterEvent.NeedsCurrentItemsRefresh);
        }

        [Fact]
        public async Task The_backend_computes_current_events_inventory_adjustments_producer_and_product_names()
        {
            Post("Event", NewEvent("location1", DateTime.Today));
            Post("Event", NewEvent("location1", DateTime.Today.AddDays(-1)));
            Post("InventoryAdjustment", new InventoryAdjustment { CompanyId = "company1", LocationId = "location1", MenuItemId = "menuItem3", AdjustmentAmount = 6 });
            Post("Cidery", new Cidery { CideryName = "Orchard Co" });
            Post("Cidery", new Cidery { CideryName = "Hillside Cider" });
            var queued = Keg("KegQueue", "Porter");
            queued.MenuItemProductDetail.FullBeverageName = null;
            Post("MenuItem", queued);

            var queue = await Get<IEnumerable<MenuItem>>("MenuItems/company1/location1/KegQueue");
            var events = await Get<IEnumerable<Event>>("Events/company1/location1");
            var bottles = await Get<IEnumerable<MenuItem>>("MenuItems/company1/location1/BottleDisplay");
            var cideries = await Get<IEnumerable<Cidery>>("Cidery");

            Assert.Equal(new[] { true, false }, events.Select(e => e.IsCurrent));
            Assert.Equal(24, ((BottleSupply)Assert.Single(bottles).MenuItemProductDetail).Inventory);
            Assert.Equal(new[] { "Orchard Co", "Hillside Cider" }, cideries.Select(c => c.ProducerName));
            var porter = queue.Single(i => i.MenuItemProductDetail.Beverage.Id == "Porter").MenuItemProductDetail;
            Assert.Equal(new[] { "Porter", "Porter", "Example Brewing" }, new[] { porter.FullBeverageName, porter.BeverageNameWithVintage, porter.FullProducerList });
        }

        [Fact]
        public async Task A_post_keeps_the_stored_properties_its_body_lacks()
        {
            var sales = await Get<IEnumerable<ItemSale>>("ItemSales/5d0c7e52-3f6b-4a51-9a0e-1c2f3b4a5d61");
            var sale = sales.First();
            sale.Voided = true;
            Post("ItemSale", sale);

            var again = await Get<IEnumerable<ItemSale>>("ItemSales/5d0c7e52-3f6b-4a51-9a0e-1c2f3b4a5d61");

            Assert.Equal(2, again.Count());
            Assert.True(again.Single(s => s.Id == sale.Id).Voided);
        }

        [Fact]
        public async Task Text_reads_answer_the_stored_text_or_null()
        {
            string whatsNew = null;
            _service.CallDashboardGetMethodSync("WhatsNew", typeof(string), o => whatsNew = (string)o);
            var none = await Get<string>("ApplicationUpdate/Menu/1-0-0-0");
            Post("ApplicationUpdate", new { Program = "Menu", Version = "2.0.0.0", Text = "http://127.0.0.1/menu-2.0.0.0.zip" });

            Assert.StartsWith("Welcome", whatsNew);
            Assert.Null(none);
            Assert.Equal("http://127.0.0.1/menu-2.0.0.0.zip", await Get<string>("ApplicationUpdate/Menu/1-0-0-0"));
            Assert.Null(await Get<string>("ApplicationUpdate/Menu/2-0-0-0"));
            Assert.Null(await Get<string>("ApplicationUpdate/Operations/1-0-0-0"));
        }

        [Fact]
        public async Task The_seed_gives_each_screen_something_to_show()
        {
            var menu = (MenuSettings)await _service.DashboardGetMethodAsync($"MenuSettings/{MenuId}", typeof(MenuSettings));
            var open = (StoreLocationLog)await _service.DashboardGetMethodAsync("StoreLocationLogs/company1/location1", typeof(StoreLocationLog));
            var onTap = await Get<IEnumerable<MenuItem>>("MenuItems/company1/location1/Tap");
            var taps = await Get<IEnumerable<Tap>>("MenuDisplayItems/company1/location1/Tap");
            var storage = await Get<IEnumerable<StorageLocation>>("StorageLocations/company1/location1");
            var sales = await Get<IEnumerable<ItemSale>>($"ItemSales/company1/location1/Tap/{new DateTime(2026, 1, 1).ToEpochTime()}/{new DateTime(2026, 2, 1).ToEpochTime()}");
            var styleRoutes = new[] { "BeerStyle", "CBDBeverageStyle", "CiderStyle", "CoffeeStyle", "HardSeltzerStyle", "KombuchaStyle", "MeadStyle", "SakeStyle", "SoftDrinkStyle" };

            Assert.Contains(menu.MenuElements, e => e.ElementType == MenuElements.Menu);
            Assert.Null(open.TimeClosed);
            var keg = Assert.IsType<Keg>(Assert.Single(onTap).MenuItemProductDetail);
            Assert.IsType<Tap>(onTap.Single().MenuItemDisplayDetail);
            Assert.Equal("Example Brewing", Assert.IsType<Beer>(keg.Beverage).BeverageProducer.ProducerName);
            Assert.Equal(2, taps.Count());
            Assert.Single(storage);
            Assert.Equal(2, sales.Count());
            Assert.Equal("Example Brewing", Assert.Single(await Get<IEnumerable<Brewery>>("Breweries")).ProducerName);
            foreach (var route in styleRoutes)
            {
                var styleType = typeof(BeverageStyle).Assembly.GetTypes().Single(t => t.Name == route);
                var styles = (IEnumerable<BeverageStyle>)await _service.DashboardGetMethodAsync(route, typeof(IEnumerable<>).MakeGenericType(styleType));
                Assert.Empty(Assert.Single(styles).ParentIds);
            }
        }
    }
}
