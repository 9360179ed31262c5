/*
 * Lets an operator change the stock count of a bottle supply item on the menu. The mediator
 * delivers the selected menu item to GotoMenuItem, which keeps it only when its product detail is
 * a BottleSupply. It also gives the item a default "On Deck" display detail if it has none.
 * OKCommand runs AdjustInventory, which posts an activity history entry and then the inventory
 * adjustment, adds NumberToAdd to the local inventory, and then asks colleagues to refresh bottle
 * status. Company, location and user fields come from the shared CurrentLocalState.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.IO;
using System.ComponentModel.Composition;
using log4net;
using log4net.Config;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.Services;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.ViewModelLocator;
using ZalroDex.Common.Models;
using ZalroDex.Services;
using ZalroDex.Services.ServiceInterfaces;
using ZalroDex.Operation.LocalState;

namespace ZalroDex.Operation.ViewModels
{
    [ExportViewModel("AdjustInventoryViewModel")]
    public class AdjustInventoryViewModel : NotifyPropertyChangedBase
    {
        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        /// <summary>
        /// Supplies the store location and current user for every record built here, and its bottle
        /// queue flag is cleared after each adjustment.
        /// </summary>
        private readonly CurrentLocalState _currentLocalState;
        /// <summary>
        /// Amount added to the bottle inventory; a negative value lowers it, for example -2 turns
        /// an inventory of 10 into 8.
        /// </summary>
        private double _numberToAdd;

        /// <summary>
        /// Stays null until a BottleSupply item is selected; until then AdjustInventory builds no
        /// records.
        /// </summary>
        private MenuItem _menuItem;
        private static readonly ILog Log = LogManager.GetLogger(typeof(AdjustInventoryViewModel));

        [ImportingConstructor]
        public AdjustInventoryViewModel(IMediator mediator, IDashboardService dashboardService)
        {
            // Loads log4net settings from this file so the Log calls below write where it says; it
            // runs on every construction.
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
            
            _dashboardService = dashboardService;
            // Switched on here, so every post made by this view model goes through the service in
            // admin mode.
            _dashboardService.IsAdminMode = true;

            _mediator = mediator;
            // Registration is what lets the mediator route "selectmenuitem" messages to
            // GotoMenuItem.
            _mediator.Register(this);

            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            OKCommand = new DelegateCommand(AdjustInventory);
        }

        public DelegateCommand OKCommand { get; set; }

        public double NumberToAdd
        {
            get
            {
                return _numberToAdd;
            }
            set
            {
                _numberToAdd = value;
                OnPropertyChanged(() => NumberToAdd);
            }
        }

        public MenuItem MenuItem
        {
            get
            {
                return _menuItem;
            }
            set
            {
                _menuItem = value;
                OnPropertyChanged(() => MenuItem);
            }
        }

        [MediatorMessageSink("selectmenuitem", ParameterType = typeof(MenuItem))]
        public void GotoMenuItem(MenuItem menuItem)
        {
            // Items of any other product type are ignored and leave the earlier selection in
            // place, which keeps the BottleSupply cast in AdjustInventory valid.
            if(menuItem.MenuItemProductDetail is BottleSupply)
            {
                MenuItem = menuItem;

                // Only a missing display detail is filled in; an existing one is left unchanged.
                if(MenuItem.MenuItemDisplayDetail == null)
                {
                    //Create
                    var menuItemDisplayDetail = new MenuItemDisplayDetail
                    {
                        ItemType = "BottleQueue",
                        DisplayName = "On Deck",
                        
                        CompanyId = _currentLocalState.StoreLocation.CompanyId,
                        CompanyName = _currentLocalState.StoreLocation.CompanyName,
                        LocationId = _currentLocalState.StoreLocation.LocationId,
                        LocationName = _currentLocalState.StoreLocation.StoreName,
                    };

                    MenuItem.MenuItemDisplayDetail = menuItemDisplayDetail;
                }
            }
        }

        public void AdjustInventory()
        {
            // Both records read the selected item's product detail, so they are built only when an
            // item is selected.
            if(MenuItem != null)
            {
                // With NumberToAdd set to 3 this reads "Adjust Inventory By 3".
                var action = $"Adjust Inventory By {NumberToAdd}";

                try
                {
                    // The wait cursor covers both posts; the finally block resets it even when a
                    // post throws.
                    Mouse.OverrideCursor = Cursors.Wait;

                    var newActivityHistory = new ActivityEntry()
                    {
                        //Set Company and Location
                        CompanyId = _currentLocalState.StoreLocation.CompanyId,
                        CompanyName = _currentLocalState.StoreLocation.CompanyName,
                        LocationId = _currentLocalState.StoreLocation.LocationId,
                        LocationName = _currentLocalState.StoreLocation.StoreName,

                        ProgramUsed = "Operations",
                        ActivityDateTime = DateTime.UtcNow,
                        PerformedBy = _currentLocalState.CurrentUser.DisplayName,
                        PerformedById = _currentLocalState.CurrentUser.Id,
                        NewItem = MenuItem.MenuItemProductDetail.FullBeverageName,
                        NewItemProductId = MenuItem.MenuItemProductDetail.Id,
                        Action = action
                    };

                    // Posted first; if this or the adjustment post throws, the local inventory is
                    // left unchanged.
                    _dashboardService.CallDashboardPostMethod("ActivityHistory", newActivityHistory);

                    var inventoryAdjustment = new InventoryAdjustment
                    {
                         CompanyId = _currentLocalState.StoreLocation.CompanyId,
                        CompanyName = _currentLocalState.StoreLocation.CompanyName,
                        LocationId = _currentLocalState.StoreLocation.LocationId,
                        LocationName = _currentLocalState.StoreLocation.StoreName,

                        AdjustmentDateTime = DateTime.UtcNow,
                        AdjustedBy = _currentLocalState.CurrentUser.DisplayName,
                        AdjustedById = _currentLocalState.CurrentUser.Id,
                        AdjustmentAmount = NumberToAdd,
                        BeverageId = MenuItem.MenuItemProductDetail.Beverage.Id,
                        BeverageName = MenuItem.MenuItemProductDetail.FullBeverageName,
                        MenuItemId = MenuItem.Id,
                        MenuProductId = MenuItem.MenuItemProductDetail.Id
                    };

                    // The local inventory is raised only after this call returns without an
                    // exception.
                    _dashboardService.CallDashboardPostMethodSync("InventoryAdjustment", inventoryAdjustment);

                    ((BottleSupply)MenuItem.MenuItemProductDetail).Inventory += NumberToAdd;
                }
                catch (Exception exception)
                {
                    // The error is logged and shown to the user rather than rethrown, so the
                    // refresh steps below still run.
                    Log.Error("Error Adjusting Inventory", exception);

                    MessageBox.Show($"Error Adjusting Inventory: {exception.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                finally
                {
                    // Setting null returns to the normal cursor.
                    Mouse.OverrideCursor = null;
                }
            }

            //Force On Deck Reload
            _currentLocalState.BottleQueueInitalized = false;
            // This runs even when no item is selected or a post failed. The flag is cleared first
            // so the refresh reloads the bottle queue.
            _mediator.NotifyColleagues("updatebottlestatus", true);
        }
    }
}
