using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ZalroDex.Common.Models;
using ZalroDex.Operation.Utilities;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using MenuItem = ZalroDex.Common.Models.MenuItem;

namespace ZalroDex.Operation.ViewModels
{
    /// <summary>
    /// What the keg and bottle supply windows share. The item arrives through "selectmenuitem"
    /// (only one whose product is the subclass's type): one without an Id is new and Save adds it
    /// to the queue; one with an Id is saved as it is. A new item with no beverage yet gets one
    /// picked here: a beverage type, then a producer of that type, then one of its beverages.
    /// </summary>
    public abstract class AddToQueueViewModel<TDetail> : BarScreenViewModel where TDetail : MenuItemProductDetail
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(AddToQueueViewModel<TDetail>));

        private readonly string _propertyName;
        private readonly string _saving;
        private MenuItem _menuItem;
        private TDetail _detail;
        private bool _isNew;
        private bool _canPickBeverage;
        private BeverageProducer _selectedBeverageProducer;
        private ObservableCollection<ItemPrice> _prices;

        /// <param name="propertyName">The subclass's property for the product.</param>
        /// <param name="saving">What an error says was being done, e.g. "Saving Keg".</param>
        protected AddToQueueViewModel(IDashboardService dashboardService, IMediator mediator, string propertyName, string saving)
            : base(dashboardService, mediator)
        {
            _propertyName = propertyName;
            _saving = saving;

            SupportedBeverageTypes = _currentLocalState.StoreLocation?.SupportedBeverageTypes?.Select(sbt => sbt.BeverageType).ToList() ?? new List<string>();
            LocalDistributors = _currentLocalState.LocalDistributors?.Where(ld => ld.Distributor != null).Select(ld => ld.Distributor).ToList() ?? new List<Distributor>();
            SaveCommand = new DelegateCommand(Save);
            NewBeverageCommand = new DelegateCommand(() => EditWindowFactory.NewBeverage(_mediator, SelectedBeverageType, SelectedBeverageProducer));
        }

        public DelegateCommand SaveCommand { get; set; }

        /// <summary>
        /// Opens the beverage editor on a new beverage of the picked producer; once saved it is
        /// listed and picked ("updatebeverage").
        /// </summary>
        public DelegateCommand NewBeverageCommand { get; set; }

        public List<string> SupportedBeverageTypes { get; private set; }
        public List<Distributor> LocalDistributors { get; private set; }

        /// <summary>
        /// The product's own producer and beverage, for the producer and beverage boxes; while a
        /// beverage is picked, the producers of the picked type and the picked producer's beverages.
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

        /// <summary>
        /// The product edited, shown as the subclass's property.
        /// </summary>
        protected TDetail Detail
        {
            get { return _detail; }
            set
            {
                _detail = value;
                OnPropertyChanged(_propertyName);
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

        /// <summary>
        /// True for a new item that came without a beverage: its type, producer and beverage are
        /// picked in the window.
        /// </summary>
        public bool CanPickBeverage
        {
            get { return _canPickBeverage; }
            set
            {
                _canPickBeverage = value;
                OnPropertyChanged(() => CanPickBeverage);
            }
        }

        /// <summary>
        /// The product's beverage type; picking one loads the producers of that type, as the order
        /// placeholder does.
        /// </summary>
        public string SelectedBeverageType
        {
            get { return Detail?.BeverageType; }
            set
            {
                if (!CanPickBeverage) return;
                Detail.BeverageType = value;
                OnPropertyChanged(() => SelectedBeverageType);
                SelectedBeverageProducer = null;
                BeverageProducers = new List<BeverageProducer>();
                OnPropertyChanged(() => BeverageProducers);
                BeverageProducerFactory.GetBeverageProducers(_dashboardService, value, beverageProducers =>
                {
                    BeverageProducers = beverageProducers.OrderBy(bp => bp.ProducerName).ToList();
                    OnPropertyChanged(() => BeverageProducers);
                });
            }
        }

        /// <summary>
        /// The beverage's producer; picking one lists its beverages that the venue has.
        /// </summary>
        public BeverageProducer SelectedBeverageProducer
        {
            get { return _selectedBeverageProducer; }
            set
            {
                if (!CanPickBeverage) return;
                _selectedBeverageProducer = value;
                OnPropertyChanged(() => SelectedBeverageProducer);
                Beverages = value == null ? new List<Beverage>() : EditWindowFactory.ProducerBeverages(value.Id);
                OnPropertyChanged(() => Beverages);
                SelectedBeverage = null;
            }
        }

        public Beverage SelectedBeverage
        {
            get { return Detail?.Beverage; }
            set
            {
                if (!CanPickBeverage) return;
                Detail.Beverage = value;
                OnPropertyChanged(() => SelectedBeverage);
            }
        }

        [MediatorMessageSink("selectmenuitem", ParameterType = typeof(MenuItem))]
        public void GotoMenuItem(MenuItem menuItem)
        {
            if (menuItem.MenuItemProductDetail is TDetail)
            {
                MenuItem = menuItem;
                Detail = (TDetail)menuItem.MenuItemProductDetail;
                IsNew = string.IsNullOrEmpty(menuItem.Id);
                CanPickBeverage = IsNew && Detail.Beverage == null;
                _selectedBeverageProducer = Detail.Beverage?.BeverageProducer;
                BeverageProducers = new List<BeverageProducer> { Detail.Beverage?.BeverageProducer }.Where(bp => bp != null).ToList();
                Beverages = new List<Beverage> { Detail.Beverage }.Where(b => b != null).ToList();
                OnPropertyChanged(() => BeverageProducers);
                OnPropertyChanged(() => Beverages);
                OnPropertyChanged(() => SelectedBeverageType);
                OnPropertyChanged(() => SelectedBeverageProducer);
                OnPropertyChanged(() => SelectedBeverage);
                if (Detail.Prices == null)
                {
                    Detail.Prices = new List<ItemPrice>();
                }
                Prices = new ObservableCollection<ItemPrice>(Detail.Prices);
            }
        }

        /// <summary>
        /// A beverage saved in the editor that <see cref="NewBeverageCommand"/> opened is listed
        /// and picked.
        /// </summary>
        [MediatorMessageSink("updatebeverage", ParameterType = typeof(Beverage))]
        public void BeverageAdded(Beverage beverage)
        {
            if (CanPickBeverage)
            {
                Beverages = Beverages.Concat(new[] { beverage }).ToList();
                OnPropertyChanged(() => Beverages);
                SelectedBeverage = beverage;
            }
        }

        /// <summary>
        /// Posts the new item to the queue and notes it in the activity history.
        /// </summary>
        protected abstract void AddToQueue();

        /// <summary>
        /// Called after every save, whether it failed or not.
        /// </summary>
        protected abstract void Saved();

        private void Save()
        {
            if (MenuItem == null)
            {
                return;
            }

            Run(_saving, () =>
            {
                Detail.Prices = Prices.ToList();
                Detail.FromDistributor = LocalDistributors.FirstOrDefault(d => d.Id == Detail.FromDistributorId)?.DistributorName ?? Detail.FromDistributor;
                MenuItem.LastUpdate = DateTime.UtcNow;
                if (IsNew)
                {
                    AddToQueue();
                }
                else
                {
                    _dashboardService.CallDashboardPostMethodSync("MenuItem", MenuItem);
                }
            });

            Saved();
        }
    }
}
