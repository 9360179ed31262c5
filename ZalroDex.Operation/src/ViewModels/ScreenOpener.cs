/*
 * Maps a screen name picked in the main window to the dialog it opens. Most branches first check
 * that the selected menu item fits, using Require to show a hint box when it does not. They then
 * build the window and send it the selection or a load message before ShowDialog. A few open their
 * window with nothing sent, and an unknown name does nothing. Queue additions get a fresh, unsaved
 * menu item that NewQueueItem builds from the selection or from an empty product.
 */
using System;
using System.Linq;
using System.Windows;
using Newtonsoft.Json;
using ZalroDex.Common.Models;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Views;
using WPF.MVVMFramework.Services.Contracts;
using MenuItem = ZalroDex.Common.Models.MenuItem;

namespace ZalroDex.Operation.ViewModels
{
    /// <summary>
    /// Opens the day-to-day screens from the main window: each window is built, then handed the
    /// row selected in the main window's grids (or told to load its list), then shown. The screens
    /// report their changes back to the main window with "updatetapstatus" and "updatebottlestatus".
    /// </summary>
    public static class ScreenOpener
    {
        public static void Open(string screen, MenuItem selected, IMediator mediator)
        {
            // With no selection, detail is null and fails every type test below.
            var detail = selected?.MenuItemProductDetail;
            // True only for a keg row whose display type is KegQueue; the type test also ensures
            // selected is not null before it is read.
            var inKegQueue = detail is Keg && selected.MenuItemDisplayDetail?.ItemType == "KegQueue";
            switch (screen)
            {
                case "PutKegOn":
                    // With no row selected, Show sends nothing and the window opens without a menu
                    // item.
                    Show(new PutKegOnWindow(), mediator, "selectmenuitem", selected);
                    break;
                case "PutBottleOn":
                    new PutBottleOnWindow().ShowDialog();
                    break;
                case "AddKegToQueue":
                    // With no selection, Require is skipped and the entry starts from an empty
                    // keg; a selected row must be a keg.
                    if (selected == null || Require(detail is Keg, "a keg"))
                        Show(new AddKegToQueueWindow(), mediator, "selectmenuitem", NewQueueItem(selected, new Keg(), "KegQueue"));
                    break;
                case "AddBottleToQueue":
                    if (selected == null || Require(detail is BottleSupply, "a bottle"))
                        Show(new AddBottleToQueueWindow(), mediator, "selectmenuitem", NewQueueItem(selected, new BottleSupply(), "BottleQueue"));
                    break;
                case "KegDetail":
                    if (Require(detail is Keg, "a keg"))
                        Show(new AddKegToQueueWindow(), mediator, "selectmenuitem", selected);
                    break;
                case "AddMoreKegs":
                    if (Require(inKegQueue, "a keg on deck"))
                        Show(new AddMoreKegsWindow(), mediator, "selectmenuitem", selected);
                    break;
                case "RemoveKegFromOnDeck":
                    if (Require(inKegQueue, "a keg on deck"))
                        Show(new RemoveKegFromOnDeckWindow(), mediator, "selectmenuitem", selected);
                    break;
                case "MultipleKeg":
                    // inKegQueue is checked first, so detail is known to be non-null before its
                    // Beverage is read.
                    if (Require(inKegQueue && detail.Beverage != null, "a keg on deck"))
                    {
                        // This window gets the beverage's Id, not the menu item.
                        Show(new MultipleKegView(), mediator, "selectmultikeg", detail.Beverage.Id);
                        // Kegs removed there leave the taps and on-deck queue to load again.
                        CurrentLocalState.GetCurrentLocalState().TapQueueInitalized = false;
                        mediator.NotifyColleagues("updatetapstatus", true);
                    }
                    break;
                case "IdealTapPressure":
                    // Needs a tap row with a beverage on it. Both messages, menu item first and
                    // then beverage, are sent here because Show sends only one.
                    if (Require(selected?.MenuItemDisplayDetail is Tap && detail?.Beverage != null, "a keg on tap"))
                    {
                        var window = new IdealTapPressureWindow();
                        mediator.NotifyColleagues("selectmenuitem", selected);
                        mediator.NotifyColleagues("selectbeverage", detail.Beverage);
                        window.ShowDialog();
                    }
                    break;
                case "RemoveBottle":
                    if (Require(detail is BottleSupply, "a bottle"))
                        Show(new RemoveBottleWindow(), mediator, "selectmenuitem", selected);
                    break;
                case "AdjustInventory":
                    if (Require(detail is BottleSupply, "a bottle"))
                        Show(new AdjustInventoryWindow(), mediator, "selectmenuitem", selected);
                    break;
                case "KegDeposits":
                    // No argument is given, so Show sends the bare load message.
                    Show(new KegDepositsWindow(), mediator, "selectreturnkeglist", null);
                    break;
                case "TapMaintenance":
                    Show(new TapMaintenanceHistoryWindow(), mediator, "getmaintenancerecordhistory", null);
                    break;
                case "CloseBar":
                    // The description comes from the local state's store location and is set
                    // directly on the window rather than sent by message.
                    new CloseBarWindow { StoreDescription = CurrentLocalState.GetCurrentLocalState().StoreLocation.StoreDescription }.ShowDialog();
                    break;
                case "Distributors":
                    Show(new AvailableDistributorsWindow(), mediator, "selectdistributorlist", null);
                    // The venue's distributors load again for the other screens' distributor boxes.
                    mediator.NotifyColleagues("getcurrentorders");
                    break;
                case "MyDistributors":
                    new MyDistributorsWindow().ShowDialog();
                    break;
                case "Favorites":
                    new FavoritesWindow().ShowDialog();
                    break;
                case "ManageSales":
                    new ManageSalesWindow().ShowDialog();
                    break;
            }
        }

        /// <summary>
        /// Sends the window's message (with its argument, if any) after the window and its view
        /// model exist, then shows it.
        /// </summary>
        internal static void Show(Window window, IMediator mediator, string message, object argument)
        {
            // A null argument sends the message on its own. The exception is selectmenuitem, which
            // is skipped, so a row window opened with no selection gets no message at all.
            if (argument != null)
            {
                mediator.NotifyColleagues(message, argument);
            }
            else if (message != "selectmenuitem")
            {
                mediator.NotifyColleagues(message);
            }
            window.ShowDialog();
        }

        private static bool Require(bool selectionFits, string what)
        {
            // A failed check only informs the user; the caller's if then skips opening the window.
            if (!selectionFits)
            {
                MessageBox.Show("Select " + what + " first", "ZalroDex Operations", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            return selectionFits;
        }

        /// <summary>
        /// A new queue entry of the selected keg or bottle: a copy of its product (same beverage,
        /// container and prices) with nothing poured yet, in the same storage place, not yet saved.
        /// With no row selected it starts from the given empty product, in the venue's first
        /// storage place.
        /// </summary>
        private static MenuItem NewQueueItem(MenuItem selected, MenuItemProductDetail emptyProduct, string itemType)
        {
            // Serializing with TypeNameHandling.All writes each object's type into the JSON. The
            // round trip therefore returns a deep copy of the same concrete type, so a Keg stays a
            // Keg, detached from the selected row's product.
            var settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All };
            var product = (MenuItemProductDetail)JsonConvert.DeserializeObject(JsonConvert.SerializeObject(selected?.MenuItemProductDetail ?? emptyProduct, settings), settings);
            // A new Id keeps the copy from being taken for the original record.
            product.Id = Guid.NewGuid();
            // Only the keg usage figures are reset; a bottle copy keeps its fields as copied.
            if (product is Keg keg)
            {
                keg.ProductFinished = false;
                keg.OuncesConsumed = 0;
                keg.GeneratedIncome = 0;
                keg.InitialOuncesConsumed = 0;
                keg.InitialGeneratedIncome = 0;
                keg.PercentFull = 1;
                keg.TimeOn = 0;
                keg.DaysOn = 0;
                keg.SamplesPoured = 0;
            }
            var state = CurrentLocalState.GetCurrentLocalState();
            // The storage place is the selected row's, else the first of the local state's storage
            // locations, else null when there are none; the put-on stamp uses UTC time and the
            // signed-in user.
            return new MenuItem
            {
                MenuItemProductDetail = product,
                MenuItemDisplayDetail = new MenuItemDisplayDetail
                {
                    ItemType = itemType,
                    StorageLocation = selected?.MenuItemDisplayDetail?.StorageLocation ?? state.StorageLocations?.FirstOrDefault()
                },
                Active = true,
                DatePutOn = DateTime.UtcNow,
                PutOnBy = state.CurrentUser.DisplayName,
                PutOnById = state.CurrentUser.Id,
                NeedAddToPos = true,
                NeedAddToMeauringSystem = true
            };
        }
    }
}
