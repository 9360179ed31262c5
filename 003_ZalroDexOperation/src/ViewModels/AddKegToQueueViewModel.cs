using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ZalroDex.Common.Models;
using ZalroDex.Operation.Controls;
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
    /// Shows and edits one keg (its beverage, size, type, coupler, price, deposit, distributor and
    /// prices). The keg arrives through "selectmenuitem": a keg without an Id is new and Save adds
    /// NumberOfKegs of it to the on-deck queue; a keg with an Id is saved as it is.
    /// </summary>
    [ExportViewModel("AddKegToQueueViewModel")]
    public class AddKegToQueueViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(AddKegToQueueViewModel));

        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
        private MenuItem _menuItem;
        private Keg _keg;
        private int _numberOfKegs;
        private bool _isNew;
        private ObservableCollection<ItemPrice> _prices;
        private bool _closeWindow;

        [ImportingConstructor]
        public AddKegToQueueViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
            _dashboardService = dashboardService;
            _mediator = mediator;
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            SupportedBeverageTypes = _currentLocalState.StoreLocation?.SupportedBeverageTypes?.Select(sbt => sbt.BeverageType).ToList() ?? new List<string>();
            LocalDistributors = _currentLocalState.LocalDistributors?.Where(ld => ld.Distributor != null).Select(ld => ld.Distributor).ToList() ?? new List<Distributor>();
            NumberOfKegs = 1;
            SaveCommand = new DelegateCommand(Save);
            KegSizeChartCommand = new DelegateCommand(() => new KegSizeChartWindow().ShowDialog());
        }

        public DelegateCommand SaveCommand { get; set; }
        public DelegateCommand KegSizeChartCommand { get; set; }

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

        public Keg Keg
        {
            get { return _keg; }
            set
            {
                _keg = value;
                OnPropertyChanged(() => Keg);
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

        public int NumberOfKegs
        {
            get { return _numberOfKegs; }
            set
            {
                _numberOfKegs = value;
                OnPropertyChanged(() => NumberOfKegs);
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
            if (menuItem.MenuItemProductDetail is Keg)
            {
                MenuItem = menuItem;
                Keg = (Keg)menuItem.MenuItemProductDetail;
                IsNew = string.IsNullOrEmpty(menuItem.Id);
                BeverageProducers = new List<BeverageProducer> { Keg.Beverage?.BeverageProducer }.Where(bp => bp != null).ToList();
                Beverages = new List<Beverage> { Keg.Beverage }.Where(b => b != null).ToList();
                OnPropertyChanged(() => BeverageProducers);
                OnPropertyChanged(() => Beverages);
                if (Keg.Prices == null)
                {
                    Keg.Prices = new List<ItemPrice>();
                }
                Prices = new ObservableCollection<ItemPrice>(Keg.Prices);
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
                Keg.Prices = Prices.ToList();
                Keg.FromDistributor = LocalDistributors.FirstOrDefault(d => d.Id == Keg.FromDistributorId)?.DistributorName ?? Keg.FromDistributor;
                MenuItem.LastUpdate = DateTime.UtcNow;
                if (IsNew)
                {
                    MenuItem.MenuItemDisplayDetail = new MenuItemDisplayDetail
                    {
                        ItemType = "KegQueue",
                        DisplayName = "On Deck",
                        CompanyId = _currentLocalState.StoreLocation.CompanyId,
                        CompanyName = _currentLocalState.StoreLocation.CompanyName,
                        LocationId = _currentLocalState.StoreLocation.LocationId,
                        LocationName = _currentLocalState.StoreLocation.StoreName
                    };
                    // Each keg is its own record with a product id of its own.
                    for (var i = 0; i < Math.Max(1, NumberOfKegs); i++)
                    {
                        MenuItem.Id = null;
                        Keg.Id = Guid.NewGuid();
                        _dashboardService.CallDashboardPostMethodSync("MenuItem", MenuItem);
                    }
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
                        NewItem = Keg.FullBeverageName,
                        NewItemProductId = Keg.Id,
                        Action = string.Format("Add {0} {1} To On Deck", NumberOfKegs, "Keg" + ((NumberOfKegs > 1) ? "s" : ""))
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
                Log.Error("Error Saving Keg", ex);
                MessageBox.Show("Error Saving Keg: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }

            _currentLocalState.TapQueueInitalized = false;
            _mediator.NotifyColleagues("updatetapstatus", true);
        }
    }
}
