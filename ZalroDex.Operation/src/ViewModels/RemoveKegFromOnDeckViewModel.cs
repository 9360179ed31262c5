/*
 * Loads the selected keg item from a "selectmenuitem" message and, on OK, writes one
 * activity-history entry, posts each affected queue entry back through the dashboard service and
 * lowers the on-deck count in the shared local state. Control runs from GotoMenuItem, which fills
 * MenuItem and NumberToRemove, to RemoveKegs, which reads the store location, current user and
 * both keg queues from the CurrentLocalState instance taken at construction. RemoveKegs ends by
 * clearing TapQueueInitalized and sending "updatetapstatus" even when no item was selected or the
 * removal failed.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ZalroDex.Common.Models;
using ZalroDex.Operation.LocalState;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels
{
    /// <summary>
    /// Removes a beverage's kegs from the on-deck queue. The item arrives through the
    /// "selectmenuitem" message, and the OK command logs the action, deactivates NumberToRemove
    /// queued kegs of that beverage and lowers the on-deck count.
    /// </summary>
    [ExportViewModel("RemoveKegFromOnDeckViewModel")]
    public class RemoveKegFromOnDeckViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(AddMoreKegsViewModel));

        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
        private int _numberToRemove;
        private bool _kegReturned;
        private MenuItem _menuItem;

        [ImportingConstructor]
        public RemoveKegFromOnDeckViewModel(IMediator mediator, IDashboardService dashboardService)
        {
            // Reloads the log4net settings from this config file every time the view model is
            // constructed.
            log4net.Config.XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));

            _dashboardService = dashboardService;
            // Turns admin mode on for the injected dashboard service as soon as this view model is
            // built.
            _dashboardService.IsAdminMode = true;

            _mediator = mediator;
            // Registration is what lets the mediator deliver "selectmenuitem" to GotoMenuItem.
            _mediator.Register(this);
            // Kept for the object's lifetime; RemoveKegs reads the store location, current user
            // and keg queues from it.
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            OKCommand = new DelegateCommand(RemoveKegs);
        }

        public DelegateCommand OKCommand { get; set; }

        /// <summary>
        /// Serves both as the Take count for the queue entries to deactivate and as the amount
        /// subtracted from the on-deck count.
        /// </summary>
        public int NumberToRemove
        {
            get => _numberToRemove;
            set
            {
                _numberToRemove = value;
                OnPropertyChanged(() => NumberToRemove);
            }
        }

        /// <summary>
        /// Copied onto the Returned flag of every keg that RemoveKegs pulls off.
        /// </summary>
        public bool KegReturned
        {
            get => _kegReturned;
            set
            {
                _kegReturned = value;
                OnPropertyChanged(() => KegReturned);
            }
        }

        public MenuItem MenuItem
        {
            get => _menuItem;
            set
            {
                _menuItem = value;
                OnPropertyChanged(() => MenuItem);
            }
        }


        [MediatorMessageSink("selectmenuitem", ParameterType = typeof(MenuItem))]
        public void GotoMenuItem(MenuItem menuItem)
        {
            // Items whose product detail is not a Keg are ignored, so the previously selected item
            // and count stay as they were.
            if (menuItem.MenuItemProductDetail is Keg)
            {
                MenuItem = menuItem;
                // Defaults the count to everything in stock, e.g. 4 on deck gives NumberToRemove 4
                // until the user changes it.
                NumberToRemove = menuItem.QuantityInStock;
            }
        }

        public void RemoveKegs()
        {
            if (MenuItem != null)
            {
                // The plural follows the count, e.g. 3 gives "Remove 3 Kegs From On Deck", while 1
                // or 0 gives "Keg".
                var action = string.Format("Remove {0} {1} From On Deck", NumberToRemove,
                    "Keg" + ((NumberToRemove > 1) ? "s" : ""));

                try
                {
                    Mouse.OverrideCursor = Cursors.Wait;

                    var activityEntry = new ActivityEntry
                    {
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

                    // The activity entry is posted before any keg is changed, so it exists even if
                    // a later step throws.
                    _dashboardService.CallDashboardPostMethod("ActivityHistory", activityEntry);

                    // mark NumberToRemove kegs of that beverage as "pulled off"
                    var beveragesToPullOff = _currentLocalState.AllBeveragesInKegQueue.Where(mi => mi.MenuItemProductDetail.Beverage.Id == MenuItem.MenuItemProductDetail.Beverage.Id).Take(NumberToRemove).ToList();
                    // Each keg pulled off is posted one by one.
                    foreach (var bev in beveragesToPullOff)
                    {
                        // Each entry is changed in memory before its post, so an entry whose post
                        // throws stays changed locally; the loop then stops and later entries are
                        // untouched.
                        bev.DatePulledOff = DateTime.UtcNow;
                        bev.PulledOffBy = _currentLocalState.CurrentUser.DisplayName;
                        bev.PulledOffById = _currentLocalState.CurrentUser.Id;
                        bev.Active = false;
                        ((Keg)bev.MenuItemProductDetail).Returned = KegReturned;
                        _dashboardService.CallDashboardPostMethodSync("MenuItem", bev);
                    }

                    // The count lives on the first matching entry of BeveragesInKegQueue, which is
                    // a separate list from AllBeveragesInKegQueue used above.
                    var tapMenuItem = _currentLocalState.BeveragesInKegQueue.FirstOrDefault(b => b.MenuItemProductDetail.Beverage.Id == MenuItem.MenuItemProductDetail.Beverage.Id);
                    if (tapMenuItem != null)
                    {
                        // Example: 5 on deck and NumberToRemove 2 leaves 3, which is also copied
                        // to MenuItem so the dialog shows the new count.
                        tapMenuItem.QuantityInStock = tapMenuItem.QuantityInStock - NumberToRemove;
                        MenuItem.QuantityInStock = tapMenuItem.QuantityInStock;
                    }
                }
                catch (Exception ex)
                {
                    // Nothing posted before the failure is undone; the error is only logged and
                    // shown.
                    Log.Error("Error Removing Keg from On Deck", ex);
                    MessageBox.Show("Error Removing Keg from On Deck: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                finally
                {
                    // Runs on success and failure alike, so the wait cursor set above never stays
                    // on.
                    Mouse.OverrideCursor = null;
                }
            }
            // Reached on every call, including when MenuItem is null, so listeners of
            // "updatetapstatus" always get the true flag.
            _currentLocalState.TapQueueInitalized = false;
            _mediator.NotifyColleagues("updatetapstatus", true);
        }
    }
}
