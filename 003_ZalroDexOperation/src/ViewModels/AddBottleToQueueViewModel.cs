using System;
using System.Collections.Generic;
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
    /// Shows and edits one bottle supply (its beverage, container, inventory, case price, distributor
    /// and prices). It arrives through "selectmenuitem": a supply without an Id is new and Save adds
    /// it to the bottle queue; one with an Id is saved as it is.
    /// </summary>
    [ExportViewModel("AddBottleToQueueViewModel")]
    public class AddBottleToQueueViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(AddBottleToQueueViewModel));

        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
        private MenuItem _menuItem;
        private BottleSupply _bottleSupply;
        private bool _isNew;
        private ObservableCollection<ItemPrice> _prices;
        private bool _closeWindow;

        [ImportingConstructor]
        public AddBottleToQueueViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
            _dashboardService = dashboardService;
            _mediator = mediator;
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            SupportedBeverageTypes = _currentLocalState.StoreLocation?.SupportedBeverageTypes?.Select(sbt => sbt.BeverageType).ToList() ?? new List<string>();
            LocalDistributors = _currentLocalState.LocalDistributors?.Where(ld => ld.Distributor != null).Select(ld => ld.Distributor).ToList() ?? new List<Distributor>();
            SaveCommand = new DelegateCommand(Save);
        }

        public DelegateCommand SaveCommand { get; set; }

        public List<string> SupportedBeverageTypes { get; private set; }
        public List<Distributor> LocalDistributors { get; private set; }

        /// <summary>
        /// The keg's own producer and beverage, for the producer and beverage boxes.
        /// </summary>
        public List<BeverageProducer> BeverageProducers { get; private set; }
        public List<Beverage> Beverages { get; private set; }

        public MenuItem MenuItem
        {
            get { return _menuItem; }
            set
            {
                _menuItem = value;
                OnPropertyChanged(() => MenuItem);
            }
        }

        public BottleSupply BottleSupply
        {
            get { return _bottleSupply; }
            set
            {
                _bottleSupply = value;
                OnPropertyChanged(() => BottleSupply);
            }
        }

        public ObservableCollection<ItemPrice> Prices
        {
            get { return _prices; }
            set
            {
                _prices = value;
                OnPropertyChanged(() => Prices);
            }
        }

        public bool IsNew
        {
            get { return _isNew; }
            set
            {
                _isNew = value;
                OnPropertyChanged(() => IsNew);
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
                BottleSupply = (BottleSupply)menuItem.MenuItemProductDetail;
                IsNew = string.IsNullOrEmpty(menuItem.Id);
                BeverageProducers = new List<BeverageProducer> { BottleSupply.Beverage?.BeverageProducer }.Where(bp => bp != null).ToList();
                Beverages = new List<Beverage> { BottleSupply.Beverage }.Where(b => b != null).ToList();
                OnPropertyChanged(() => BeverageProducers);
                OnPropertyChanged(() => Beverages);
                if (BottleSupply.Prices == null)
                {
                    BottleSupply.Prices = new List<ItemPrice>();
                }
                Prices = new ObservableCollection<ItemPrice>(BottleSupply.Prices);
            }
        }

        private void Save()
        {
            if (MenuItem == null)
            {
                return;
            }

            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                BottleSupply.Prices = Prices.ToList();
                BottleSupply.FromDistributor = LocalDistributors.FirstOrDefault(d => d.Id == BottleSupply.FromDistributorId)?.DistributorName ?? BottleSupply.FromDistributor;
                MenuItem.LastUpdate = DateTime.UtcNow;
                if (IsNew)
                {
                    MenuItem.MenuItemDisplayDetail = new MenuItemDisplayDetail
                    {
                        ItemType = "BottleQueue",
                        DisplayName = "Bottle Queue",
                        CompanyId = _currentLocalState.StoreLocation.CompanyId,
                        CompanyName = _currentLocalState.StoreLocation.CompanyName,
                        LocationId = _currentLocalState.StoreLocation.LocationId,
                        LocationName = _currentLocalState.StoreLocation.StoreName
                    };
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
                        NewItem = BottleSupply.FullBeverageName,
                        NewItemProductId = BottleSupply.Id,
                        Action = "Add Bottle To Queue"
                    });
                }
                else
                {
                    _dashboardService.CallDashboardPostMethodSync("MenuItem", MenuItem);
                }

                CloseWindow = true;
                CloseWindow = false;
            }
            catch (Exception ex)
            {
                Log.Error("Error Saving Bottle", ex);
                MessageBox.Show("Error Saving Bottle: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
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
