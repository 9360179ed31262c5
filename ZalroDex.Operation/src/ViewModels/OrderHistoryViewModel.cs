/*
 * Loads and shows a store location's order history with one distributor. A
 * "selectlocationdistributor" mediator message carries the distributor id, which starts a
 * dashboard GET for that company, location and distributor over a date range. The service callback
 * then fills OrderHistory newest first and selects the top order. LoadingHistory stays true from
 * the request until that callback runs, and the detail command passes the selected order to
 * mediator colleagues before opening a modal window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using ZalroDex.Common.Models;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Views;
using ZalroDex.Services.ServiceInterfaces;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;
using log4net;
using log4net.Config;
using System.Collections.ObjectModel;

namespace ZalroDex.Operation.ViewModels
{
    [ExportViewModel("OrderHistoryViewModel")]
    public class OrderHistoryViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(
            typeof(OrderHistoryViewModel));

        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;

        private string _companyId;
        private string _locationId;
        private Order _currentOrder;
        private ObservableCollection<Order> _orderHistory;
        private bool _closeWindow;
        private bool _loadingHistory;

        [ImportingConstructor]
        public OrderHistoryViewModel(IDashboardService dashboardService,
                                    IMediator mediator)
        {
            // Reads log4net settings from a file resolved against the current working directory,
            // and does so again on every construction.
            XmlConfigurator.Configure(
                    new FileInfo("ZalroDex.Operation.exe.log4net"));

            _dashboardService = dashboardService;
            _mediator = mediator;
            // Registration is what lets the mediator route "selectlocationdistributor" messages to
            // GotoOrderHistory.
            _mediator.Register(this);
            // The store location is read from this object at each request, not copied here, so a
            // later change of location is picked up.
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();
            OrderDetailCommand = new DelegateCommand(OrderDetail);
        }

        public DelegateCommand OrderDetailCommand { get; set; }

        public Order CurrentOrder
        {
            get { return _currentOrder; }
            set
            {
                _currentOrder = value;
                OnPropertyChanged(() => CurrentOrder);
            }
        }

        public ObservableCollection<Order> OrderHistory
        {
            get { return _orderHistory; }
            set
            {
                _orderHistory = value;
                OnPropertyChanged(() => OrderHistory);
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

        public bool LoadingHistory
        {
            get { return _loadingHistory; }
            set
            {
                _loadingHistory = value;
                OnPropertyChanged(() => LoadingHistory);
            }
        }

        [MediatorMessageSink("selectlocationdistributor", ParameterType = typeof(string))]
        public void GotoOrderHistory(string distributorId)
        {
            // Only SetOrderHistory sets this back to false.
            LoadingHistory = true;

            _companyId = _currentLocalState.StoreLocation.CompanyId;
            _locationId = _currentLocalState.StoreLocation.LocationId;
            var start = (new DateTime(2014, 1, 1)).ToString("yyyy-MM-dd");
            // The end is tomorrow's date, so orders created at any time today fall inside the
            // range.
            var end = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd");
            // The path segments are company, location, distributor, start and end. The cast to
            // dynamic makes the call to SetOrderHistory bind at run time against the object the
            // service returns.
            _dashboardService.CallDashboardGetMethod(string.Format("DistributorOrder/{0}/{1}/{2}/{3}/{4}",
                                                                    _companyId, _locationId, distributorId, start, end),
                                                    typeof(IEnumerable<Order>),
                                                    soh => SetOrderHistory((dynamic)soh),
                                                    "");
        }

        private void SetOrderHistory(IEnumerable<Order> orderHistory)
        {
            // A new collection replaces the old one, so bound views get one OrderHistory change
            // notification rather than one per item.
            OrderHistory = new ObservableCollection<Order>(orderHistory.OrderByDescending(o => o.CreatedDate));
            // On an empty result this is null, which makes OrderDetail do nothing.
            CurrentOrder = OrderHistory.FirstOrDefault();
            LoadingHistory = false;
        }

        private void OrderDetail()
        {
            if (CurrentOrder != null)
            {
                var orderDetailWindow = new OrderDetailWindow();
                // The order is sent before ShowDialog because that call blocks until the window
                // closes.
                _mediator.NotifyColleagues("selectorder", CurrentOrder);
                orderDetailWindow.ShowDialog();
            }
        }
    }
}
