/*
 * Drives AddKegToQueueViewModel and AddBottleToQueueViewModel with a RecordingDashboard and a new
 * Mediator. Each test sends "selectmenuitem" as the opening window would, runs the view model's
 * commands, and checks the single MenuItem posted under "MenuItem". The constructor resets the
 * static MessageBox and ShimDialog records and default answer, so nothing carries over between
 * tests of the "screens" collection.
 */
extern alias screens;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WPF.MVVMFramework.Services.CommonServices;
using Xunit;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.BeerModels;
using screens::ZalroDex.Operation.ViewModels;
using screens::ZalroDex.Operation.Views;
using screens::ZalroDex.Operation.Views.BeerViews;
using MessageBox = screens::System.Windows.MessageBox;

namespace ZalroDex.Tests.OperationScreens
{
    /// <summary>
    /// Adding kegs and bottles to the queues through their own view models, as the main window's
    /// Add Keg To Queue and Add Bottle To Queue open them.
    /// </summary>
    [Collection("screens")]
    public class QueueTests
    {
        private readonly RecordingDashboard _dashboard = new RecordingDashboard();
        private readonly Mediator _mediator = new Mediator();
        /// <summary>
        /// Assertions compare storage places by reference, so the view model must pass this object
        /// through unchanged.
        /// </summary>
        private readonly StorageLocation _cooler = new StorageLocation { StorageLocationName = "Cooler" };

        public QueueTests()
        {
            // Shown and Opened are reached through their types, so they are static and would
            // otherwise keep entries from earlier tests.
            MessageBox.Shown.Clear();
            ShimDialog.Opened.Clear();
            // A dialog opened without a handler set by the test reports false.
            ShimDialog.User = w => false;
        }

        [Fact]
        public void ANewKegIsPickedByTypeProducerAndANewBeverageAndQueuedInItsStoragePlace()
        {
            var state = Session.SignIn();
            // This replaces the signed-in venue with one that supports only Beer.
            state.StoreLocation = new StoreLocation
            {
                CompanyId = "c1", LocationId = "l1", StoreName = "Downtown",
                SupportedBeverageTypes = new List<SupportedBeverageType> { new SupportedBeverageType { BeverageType = "Beer" } }
            };
            // The breweries are answered as Zeta and then Alpha, and BeverageProducers is expected
            // as Alpha and then Zeta, so producers come out ordered by name.
            var zeta = new Brewery { Id = "b2", ProducerName = "Zeta" };
            var alpha = new Brewery { Id = "b1", ProducerName = "Alpha" };
            var oldAle = new Beer { Id = "old", BeerName = "Old Ale", BeverageProducerId = "b1" };
            // Old Ale is given only through this current keg, with producer b1, and is later
            // expected as Alpha's only beverage.
            state.CurrentKegs = new ObservableCollection<MenuItem> { new MenuItem { MenuItemProductDetail = new Keg { Beverage = oldAle } } };
            _dashboard.Answers["Breweries"] = new List<Brewery> { zeta, alpha };
            var viewModel = new AddKegToQueueViewModel(_dashboard, _mediator);

            // What the main window sends with no row selected: an empty keg in the first storage place.
            _mediator.NotifyColleagues("selectmenuitem", new MenuItem
            {
                MenuItemProductDetail = new Keg(),
                MenuItemDisplayDetail = new MenuItemDisplayDetail { ItemType = "KegQueue", StorageLocation = _cooler }
            });
            // An empty keg leaves the beverage pickers enabled.
            Assert.True(viewModel.CanPickBeverage);
            viewModel.SelectedBeverageType = "Beer";
            Assert.Equal(new[] { alpha, zeta }, viewModel.BeverageProducers);
            viewModel.SelectedBeverageProducer = alpha;
            Assert.Equal(new Beverage[] { oldAle }, viewModel.Beverages);

            var newAle = new Beer { BeerName = "First Ale", BeverageProducerId = "b1" };
            // While the beer window is open, the handler sends "updatebeverage" with the new beer
            // and then reports true.
            ShimDialog.User = w =>
            {
                _mediator.NotifyColleagues("updatebeverage", newAle);
                return true;
            };
            viewModel.NewBeverageCommand.Execute(null);
            // Exactly one dialog must have opened, and it must be a BeerWindow.
            Assert.IsType<BeerWindow>(ShimDialog.Opened.Single());
            viewModel.SaveCommand.Execute(null);

            // Single throws unless exactly one MenuItem was posted.
            var queued = (MenuItem)_dashboard.Posted("MenuItem").Single();
            Assert.Empty(MessageBox.Shown);
            // The new beer replaces the picked Old Ale, and the beverage type comes from the
            // selected type.
            Assert.Same(newAle, queued.MenuItemProductDetail.Beverage);
            Assert.Equal("Beer", queued.MenuItemProductDetail.BeverageType);
            Assert.Equal("KegQueue", queued.MenuItemDisplayDetail.ItemType);
            Assert.Same(_cooler, queued.MenuItemDisplayDetail.StorageLocation);
        }

        [Fact]
        public void ACopiedBottleKeepsItsBeverageAndStoragePlace()
        {
            Session.SignIn();
            var stout = new Beer { Id = "stout", BeerName = "Stout" };
            var viewModel = new AddBottleToQueueViewModel(_dashboard, _mediator);

            _mediator.NotifyColleagues("selectmenuitem", new MenuItem
            {
                MenuItemProductDetail = new BottleSupply { Beverage = stout, BeverageType = "Beer" },
                MenuItemDisplayDetail = new MenuItemDisplayDetail { ItemType = "BottleQueue", StorageLocation = _cooler }
            });
            // A copied bottle that already has a beverage disables the pickers.
            Assert.False(viewModel.CanPickBeverage);
            // The disabled boxes' bindings hand back nothing.
            viewModel.SelectedBeverageType = null;
            viewModel.SelectedBeverage = null;
            viewModel.SaveCommand.Execute(null);

            var queued = (MenuItem)_dashboard.Posted("MenuItem").Single();
            Assert.Same(stout, queued.MenuItemProductDetail.Beverage);
            Assert.Equal("Beer", queued.MenuItemProductDetail.BeverageType);
            Assert.Equal("BottleQueue", queued.MenuItemDisplayDetail.ItemType);
            Assert.Same(_cooler, queued.MenuItemDisplayDetail.StorageLocation);
        }
    }
}
