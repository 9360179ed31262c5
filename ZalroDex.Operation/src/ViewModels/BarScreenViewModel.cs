using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using ZalroDex.Common.Models;
using ZalroDex.Operation.LocalState;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using log4net.Config;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.Contracts;
using MenuItem = ZalroDex.Common.Models.MenuItem;

namespace ZalroDex.Operation.ViewModels
{
    /// <summary>
    /// What the keg and bottle windows (add to the queue, put on, remove, add more kegs) and the
    /// close bar window share: the services, CloseWindow, and the steps of their work.
    /// </summary>
    public abstract class BarScreenViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(BarScreenViewModel));

        protected readonly IDashboardService _dashboardService;
        protected readonly IMediator _mediator;
        protected readonly CurrentLocalState _currentLocalState;
        private bool _closeWindow;

        protected BarScreenViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
            _dashboardService = dashboardService;
            _mediator = mediator;
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();
        }

        public bool CloseWindow
        {
            get { return _closeWindow; }
            set
            {
                _closeWindow = value;
                OnPropertyChanged(() => CloseWindow);
            }
        }

        /// <summary>
        /// Runs the work under the wait cursor and closes the window; a failure is logged under the
        /// window's own type and shown as "Error {doing}: ...". Then the cleanup, if any, runs.
        /// </summary>
        protected void Run(string doing, Action work, Action cleanup = null)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                work();

                CloseWindow = true;
                CloseWindow = false;
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(GetType()).Error("Error " + doing, ex);
                MessageBox.Show("Error " + doing + ": " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            finally
            {
                cleanup?.Invoke();
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// The store's place of the given type and name, for a menu item's display detail, in the
        /// given storage place, if any.
        /// </summary>
        protected MenuItemDisplayDetail StoreDisplay(string itemType, string displayName, StorageLocation storageLocation = null)
        {
            return new MenuItemDisplayDetail
            {
                ItemType = itemType,
                DisplayName = displayName,
                CompanyId = _currentLocalState.StoreLocation.CompanyId,
                CompanyName = _currentLocalState.StoreLocation.CompanyName,
                LocationId = _currentLocalState.StoreLocation.LocationId,
                LocationName = _currentLocalState.StoreLocation.StoreName,
                StorageLocation = storageLocation
            };
        }

        /// <summary>
        /// Saves the item as put on now by the current user.
        /// </summary>
        protected void PutOn(MenuItem menuItem)
        {
            menuItem.DatePutOn = DateTime.UtcNow;
            menuItem.PutOnBy = _currentLocalState.CurrentUser.DisplayName;
            menuItem.PutOnById = _currentLocalState.CurrentUser.Id;
            menuItem.LastUpdate = DateTime.UtcNow;
            menuItem.Active = true;
            _dashboardService.CallDashboardPostMethodSync("MenuItem", menuItem);
        }

        /// <summary>
        /// Saves the item as pulled off now by the current user.
        /// </summary>
        protected void PullOff(MenuItem menuItem)
        {
            menuItem.DatePulledOff = DateTime.UtcNow;
            menuItem.PulledOffBy = _currentLocalState.CurrentUser.DisplayName;
            menuItem.PulledOffById = _currentLocalState.CurrentUser.Id;
            menuItem.Active = false;
            _dashboardService.CallDashboardPostMethodSync("MenuItem", menuItem);
        }

        /// <summary>
        /// Notes the action on the product in the store's activity history.
        /// </summary>
        protected void PostActivity(MenuItemProductDetail product, string action)
        {
            _dashboardService.CallDashboardPostMethod("ActivityHistory", new ActivityEntry
            {
                CompanyId = _currentLocalState.StoreLocation.CompanyId,
                CompanyName = _currentLocalState.StoreLocation.CompanyName,
                LocationId = _currentLocalState.StoreLocation.LocationId,
                LocationName = _currentLocalState.StoreLocation.StoreName,
                ProgramUsed = "Operations",
                ActivityDateTime = DateTime.UtcNow,
                PerformedBy = _currentLocalState.CurrentUser.DisplayName,
                PerformedById = _currentLocalState.CurrentUser.Id,
                NewItem = product.FullBeverageName,
                NewItemProductId = product.Id,
                Action = action
            });
        }

        /// <summary>
        /// The taps and on-deck queue load again.
        /// </summary>
        protected void TapsChanged()
        {
            _currentLocalState.TapQueueInitalized = false;
            _mediator.NotifyColleagues("updatetapstatus", true);
        }

        /// <summary>
        /// The bottle display and queue load again.
        /// </summary>
        protected void BottlesChanged()
        {
            _currentLocalState.BottleQueueInitalized = false;
            _mediator.NotifyColleagues("updatebottlestatus", true);
        }
    }
}
