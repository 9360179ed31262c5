using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ZalroDex.Common.Models;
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
    /// to the queue; one with an Id is saved as it is.
    /// </summary>
    public abstract class AddToQueueViewModel<TDetail> : BarScreenViewModel where TDetail : MenuItemProductDetail
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(AddToQueueViewModel<TDetail>));

        private readonly string _propertyName;
        private readonly string _saving;
        private MenuItem _menuItem;
        private TDetail _detail;
        private bool _isNew;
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
        }

        public DelegateCommand SaveCommand { get; set; }

        public List<string> SupportedBeverageTypes { get; private set; }
        public List<Distributor> LocalDistributors { get; private set; }

        /// <summary>
        /// The product's own producer and beverage, for the producer and beverage boxes.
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

        [MediatorMessageSink("selectmenuitem", ParameterType = typeof(MenuItem))]
        public void GotoMenuItem(MenuItem menuItem)
        {
            if (menuItem.MenuItemProductDetail is TDetail)
            {
                MenuItem = menuItem;
                Detail = (TDetail)menuItem.MenuItemProductDetail;
                IsNew = string.IsNullOrEmpty(menuItem.Id);
                BeverageProducers = new List<BeverageProducer> { Detail.Beverage?.BeverageProducer }.Where(bp => bp != null).ToList();
                Beverages = new List<Beverage> { Detail.Beverage }.Where(b => b != null).ToList();
                OnPropertyChanged(() => BeverageProducers);
                OnPropertyChanged(() => Beverages);
                if (Detail.Prices == null)
                {
                    Detail.Prices = new List<ItemPrice>();
                }
                Prices = new ObservableCollection<ItemPrice>(Detail.Prices);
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
