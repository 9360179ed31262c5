using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Windows;
using System.Windows.Input;
using ZalroDex.Common.Models;
using ZalroDex.Operation.LocalState;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using log4net.Config;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;
using MenuItem = ZalroDex.Common.Models.MenuItem;

namespace ZalroDex.Operation.ViewModels
{
    /// <summary>
    /// Takes a bottle supply off the display or out of the bottle queue. The bottle arrives
    /// through the "selectmenuitem" message.
    /// </summary>
    [ExportViewModel("RemoveBottleViewModel")]
    public class RemoveBottleViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(RemoveBottleViewModel));

        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
        private MenuItem _menuItem;
        private bool _closeWindow;

        [ImportingConstructor]
        public RemoveBottleViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
            _dashboardService = dashboardService;
            _mediator = mediator;
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            OKCommand = new DelegateCommand(RemoveBottle);
        }

        public DelegateCommand OKCommand { get; set; }

        public MenuItem MenuItem
        {
            get { return _menuItem; }
            set
            {
                _menuItem = value;
                OnPropertyChanged(() => MenuItem);
            }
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

        [MediatorMessageSink("selectmenuitem", ParameterType = typeof(MenuItem))]
        public void GotoMenuItem(MenuItem menuItem)
        {
            if (menuItem.MenuItemProductDetail is BottleSupply)
            {
                MenuItem = menuItem;
            }
        }

        public void RemoveBottle()
        {
            if (MenuItem == null)
            {
                return;
            }

            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                MenuItem.DatePulledOff = DateTime.UtcNow;
                MenuItem.PulledOffBy = _currentLocalState.CurrentUser.DisplayName;
                MenuItem.PulledOffById = _currentLocalState.CurrentUser.Id;
                MenuItem.Active = false;
                _dashboardService.CallDashboardPostMethodSync("MenuItem", MenuItem);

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
                    NewItem = MenuItem.MenuItemProductDetail.FullBeverageName,
                    NewItemProductId = MenuItem.MenuItemProductDetail.Id,
                    Action = "Remove Bottle"
                });

                CloseWindow = true;
                CloseWindow = false;
            }
            catch (Exception ex)
            {
                Log.Error("Error Removing Bottle", ex);
                MessageBox.Show("Error Removing Bottle: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }

            _currentLocalState.BottleQueueInitalized = false;
            _mediator.NotifyColleagues("updatebottlestatus", true);
        }
    }
}
