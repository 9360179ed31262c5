/*
 * Holds one distributor order while it is edited. The order arrives with the "selectorder"
 * message, and its items are copied into a separate working collection. Adding, editing and
 * removing change only that collection until a save writes it back to the order. New and edited
 * placeholder items go out with "selectorderitem" to a modal window and come back through
 * "updateorderitem", where they are matched by OrderItemId. A successful save or receive posts the
 * order, asks for the current orders to be reloaded and signals the window to close. OrderTotal is
 * computed, so every change to the items raises its notification by hand.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using ZalroDex.Common.Models;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Views;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using log4net.Config;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels
{
    /// <summary>
    /// Edits or receives one distributor order. The order arrives through "selectorder"; items
    /// for beverages not yet known are added as placeholders in AddOrderPlaceholderWindow, which
    /// answers with "updateorderitem".
    /// </summary>
    [ExportViewModel("OrderDetailViewModel")]
    public class OrderDetailViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(OrderDetailViewModel));

        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
        private Order _order;
        private ObservableCollection<OrderItem> _orderItems;
        private OrderItem _currentOrderItem;
        private bool _closeWindow;

        [ImportingConstructor]
        public OrderDetailViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
            _dashboardService = dashboardService;
            _mediator = mediator;
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            AddPlaceholderCommand = new DelegateCommand(AddPlaceholder);
            EditOrderItemCommand = new DelegateCommand(EditOrderItem);
            RemoveOrderItemCommand = new DelegateCommand(RemoveOrderItem);
            // Save keeps the order's status as it is; Receive sets it to Received before posting.
            SaveCommand = new DelegateCommand(() => SaveOrder(null));
            ReceiveOrderCommand = new DelegateCommand(() => SaveOrder("Received"));
        }

        public DelegateCommand AddPlaceholderCommand { get; set; }
        public DelegateCommand EditOrderItemCommand { get; set; }
        public DelegateCommand RemoveOrderItemCommand { get; set; }
        public DelegateCommand SaveCommand { get; set; }
        public DelegateCommand ReceiveOrderCommand { get; set; }

        public Order Order
        {
            get { return _order; }
            set
            {
                _order = value;
                OnPropertyChanged(() => Order);
            }
        }

        public ObservableCollection<OrderItem> OrderItems
        {
            get { return _orderItems; }
            set
            {
                _orderItems = value;
                OnPropertyChanged(() => OrderItems);
                // OrderTotal depends on the collection, but adding or removing items doesn't go
                // through this setter, so those paths notify OrderTotal themselves.
                OnPropertyChanged(() => OrderTotal);
            }
        }

        public OrderItem CurrentOrderItem
        {
            get { return _currentOrderItem; }
            set
            {
                _currentOrderItem = value;
                OnPropertyChanged(() => CurrentOrderItem);
            }
        }

        /// <summary>
        /// Each line is its price plus its deposit, times the quantity; credit lines count against the total.
        /// </summary>
        public double OrderTotal
        {
            // Example: two units at price 10 and deposit 0.5 give 2 × 10.5 = 21, and a credit line
            // of one at price 5 gives -5, so the total is 16. With no items loaded it is 0.
            get { return OrderItems?.Sum(oi => (oi.IsCredit ? -1 : 1) * oi.QuantityOrdered * (oi.Price + oi.Deposit)) ?? 0; }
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

        [MediatorMessageSink("selectorder", ParameterType = typeof(Order))]
        public void GotoOrder(Order order)
        {
            Order = order;
            // A null item list becomes an empty collection, and a null order throws here. The
            // collection is new, so removing from it leaves order.OrderItems alone until SaveOrder
            // copies it back.
            OrderItems = new ObservableCollection<OrderItem>(order.OrderItems ?? Enumerable.Empty<OrderItem>());
            CurrentOrderItem = OrderItems.FirstOrDefault();
        }

        /// <summary>
        /// A placeholder already on the order is updated in place; a new one is added.
        /// </summary>
        [MediatorMessageSink("updateorderitem", ParameterType = typeof(OrderItem))]
        public void OrderItemUpdated(OrderItem orderItem)
        {
            // An item update that arrives before any order is loaded is dropped.
            if (OrderItems == null)
            {
                return;
            }

            // When no item has the same OrderItemId, FirstOrDefault gives null and IndexOf returns
            // -1, so the item is added.
            var index = OrderItems.IndexOf(OrderItems.FirstOrDefault(oi => oi.OrderItemId == orderItem.OrderItemId));
            if (index >= 0)
            {
                OrderItems[index] = orderItem;
            }
            else
            {
                OrderItems.Add(orderItem);
            }
            // The updated item becomes the selection, so it can be edited or removed next.
            CurrentOrderItem = orderItem;
            OnPropertyChanged(() => OrderTotal);
        }

        private void AddPlaceholder()
        {
            // The new item is not put on the order here; it joins OrderItems only if it comes back
            // through "updateorderitem". Fresh ids keep it from matching any existing line.
            var orderItem = new OrderItem
            {
                OrderItemId = Guid.NewGuid(),
                ItemType = "Placeholder",
                MenuItemProductDetail = new OrderItemPlaceholder { Id = Guid.NewGuid() },
                QuantityOrdered = 1
            };
            var window = new AddOrderPlaceholderWindow();
            // Sent before ShowDialog, which blocks until the window closes.
            _mediator.NotifyColleagues("selectorderitem", orderItem);
            window.ShowDialog();
        }

        private void EditOrderItem()
        {
            // Only placeholder items open the editor; other items are left unchanged.
            if (CurrentOrderItem?.MenuItemProductDetail is OrderItemPlaceholder)
            {
                var window = new AddOrderPlaceholderWindow();
                // The same instance is sent, so a reply carrying its OrderItemId replaces it in
                // place.
                _mediator.NotifyColleagues("selectorderitem", CurrentOrderItem);
                window.ShowDialog();
            }
        }

        private void RemoveOrderItem()
        {
            if (CurrentOrderItem != null)
            {
                OrderItems.Remove(CurrentOrderItem);
                OnPropertyChanged(() => OrderTotal);
            }
        }

        private void SaveOrder(string newStatus)
        {
            if (Order == null)
            {
                return;
            }

            try
            {
                // The working items are written to the order first; if the post then fails, the
                // order object still holds the new items and status.
                Order.OrderItems = OrderItems.ToList();
                if (newStatus != null)
                {
                    Order.OrderStatus = newStatus;
                }
                if (!_dashboardService.CallDashboardPostMethodSync("DistributorOrder", Order))
                {
                    // A false result becomes the service's stored exception so the catch below
                    // reports it; if that is null, throw raises a NullReferenceException, which is
                    // caught too.
                    throw _dashboardService.CurrentException;
                }
                _mediator.NotifyColleagues("getcurrentorders");
                // Setting true then false raises a change to true for the window to act on and
                // leaves the flag false afterwards.
                CloseWindow = true;
                CloseWindow = false;
            }
            catch (Exception ex)
            {
                Log.Error("Error Saving Order", ex);
                MessageBox.Show("Error Saving Order: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
    }
}
