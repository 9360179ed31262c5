using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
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
    /// Moves a bottle supply from the bottle queue onto the bottle display.
    /// </summary>
    [ExportViewModel("PutBottleOnViewModel")]
    public class PutBottleOnViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(PutBottleOnViewModel));

        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
        private ObservableCollection<MenuItem> _beveragesInBottleQueue;
        private MenuItem _selectedBottle;
        private bool _closeWindow;

        [ImportingConstructor]
        public PutBottleOnViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
            _dashboardService = dashboardService;
            _mediator = mediator;
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            BeveragesInBottleQueue = new ObservableCollection<MenuItem>(_currentLocalState.BeveragesInBottleQueue ?? Enumerable.Empty<MenuItem>());
            PutBottleOnCommand = new DelegateCommand(PutBottleOn);
        }

        public DelegateCommand PutBottleOnCommand { get; set; }

        public ObservableCollection<MenuItem> BeveragesInBottleQueue
        {
            get { return _beveragesInBottleQueue; }
            set
            {
                _beveragesInBottleQueue = value;
                OnPropertyChanged(() => BeveragesInBottleQueue);
            }
        }

        public MenuItem SelectedBottle
        {
            get { return _selectedBottle; }
            set
            {
                _selectedBottle = value;
                OnPropertyChanged(() => SelectedBottle);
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

        private void PutBottleOn()
        {
            if (SelectedBottle == null)
            {
                return;
            }

            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                SelectedBottle.MenuItemDisplayDetail = new MenuItemDisplayDetail
                {
                    ItemType = "BottleDisplay",
                    DisplayName = "Bottles",
                    CompanyId = _currentLocalState.StoreLocation.CompanyId,
                    CompanyName = _currentLocalState.StoreLocation.CompanyName,
                    LocationId = _currentLocalState.StoreLocation.LocationId,
                    LocationName = _currentLocalState.StoreLocation.StoreName
                };
                SelectedBottle.DatePutOn = DateTime.UtcNow;
                SelectedBottle.PutOnBy = _currentLocalState.CurrentUser.DisplayName;
                SelectedBottle.PutOnById = _currentLocalState.CurrentUser.Id;
                SelectedBottle.LastUpdate = DateTime.UtcNow;
                SelectedBottle.Active = true;
                _dashboardService.CallDashboardPostMethodSync("MenuItem", SelectedBottle);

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
                    NewItem = SelectedBottle.MenuItemProductDetail.FullBeverageName,
                    NewItemProductId = SelectedBottle.MenuItemProductDetail.Id,
                    Action = "Put Bottle On"
                });

                CloseWindow = true;
                CloseWindow = false;
            }
            catch (Exception ex)
            {
                Log.Error("Error Putting Bottle On", ex);
                MessageBox.Show("Error Putting Bottle On: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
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
