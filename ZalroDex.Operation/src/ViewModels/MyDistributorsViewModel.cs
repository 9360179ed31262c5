/*
 * Loads the distributors linked to the current store location from the dashboard service as soon
 * as the view model is built, shows them sorted by distributor name and selects the first. Save
 * posts the selected record back, and the other two commands open modal windows after sending a
 * mediator message. The shared local state receives every loaded list. After the
 * available-distributors window closes, the list is loaded again so choices made there show up
 * here. Each dialog command builds its window, sends its message, then calls ShowDialog;
 * ShowDialog blocks until the window closes, so the message has to go out before it.
 */
using System;
using System.Collections.Generic;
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
    /// The store's own distributors with their contact, customer number and deposits owed; saves
    /// the edited record and opens the order history or the list of distributors to choose from.
    /// </summary>
    [ExportViewModel("MyDistributorsViewModel")]
    public class MyDistributorsViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(MyDistributorsViewModel));

        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
        private ObservableCollection<StoreLocationDistributor> _localDistributors;
        private StoreLocationDistributor _currentLocalDistributor;

        [ImportingConstructor]
        public MyDistributorsViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            // Reads the log4net settings from a file named relative to the working directory, and
            // does so again each time this view model is constructed.
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
            _dashboardService = dashboardService;
            _mediator = mediator;
            _mediator.Register(this);
            // Shared local state: it supplies the store location for the request and stores each
            // loaded distributor list.
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            SaveCommand = new DelegateCommand(Save);
            OrderHistoryCommand = new DelegateCommand(OrderHistory);
            AvailableDistributorsCommand = new DelegateCommand(AvailableDistributors);
            GetLocalDistributors();
        }

        public DelegateCommand SaveCommand { get; set; }
        public DelegateCommand OrderHistoryCommand { get; set; }
        public DelegateCommand AvailableDistributorsCommand { get; set; }

        public ObservableCollection<StoreLocationDistributor> LocalDistributors
        {
            get { return _localDistributors; }
            set
            {
                _localDistributors = value;
                OnPropertyChanged(() => LocalDistributors);
            }
        }

        public StoreLocationDistributor CurrentLocalDistributor
        {
            get { return _currentLocalDistributor; }
            set
            {
                _currentLocalDistributor = value;
                OnPropertyChanged(() => CurrentLocalDistributor);
            }
        }

        private void GetLocalDistributors()
        {
            var storeLocation = _currentLocalState.StoreLocation;
            // The request path carries the company id and location id, so a null store location
            // makes this line throw. The result arrives in the callback as an object and is cast
            // to the distributor sequence.
            _dashboardService.CallDashboardGetMethod($"StoreLocationDistributor/{storeLocation.CompanyId}/{storeLocation.LocationId}", typeof(IEnumerable<StoreLocationDistributor>),
                o => SetLocalDistributors((IEnumerable<StoreLocationDistributor>)o), "");
        }

        private void SetLocalDistributors(IEnumerable<StoreLocationDistributor> localDistributors)
        {
            // A null result becomes an empty list, so neither the lines below nor later readers of
            // the local state see null. Sorting uses the default string order, where a missing
            // distributor sorts first: Beta, none and Alpha come out as none, Alpha, Beta.
            _currentLocalState.LocalDistributors = localDistributors?.ToList() ?? new List<StoreLocationDistributor>();
            LocalDistributors = new ObservableCollection<StoreLocationDistributor>(_currentLocalState.LocalDistributors.OrderBy(ld => ld.Distributor?.DistributorName));
            // Null when the list is empty; Save and OrderHistory then do nothing.
            CurrentLocalDistributor = LocalDistributors.FirstOrDefault();
        }

        private void Save()
        {
            if (CurrentLocalDistributor == null)
            {
                return;
            }

            try
            {
                // Blocks until the post finishes; any exception it throws is logged and shown
                // below.
                _dashboardService.CallDashboardPostMethodSync("StoreLocationDistributor", CurrentLocalDistributor);
            }
            catch (Exception ex)
            {
                Log.Error("Error Saving Distributor", ex);
                MessageBox.Show("Error Saving Distributor: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void OrderHistory()
        {
            // Needs the distributor itself, whose Id is sent along, not just the store link.
            if (CurrentLocalDistributor?.Distributor != null)
            {
                var orderHistoryWindow = new OrderHistoryWindow();
                _mediator.NotifyColleagues("selectlocationdistributor", CurrentLocalDistributor.Distributor.Id);
                orderHistoryWindow.ShowDialog();
            }
        }

        private void AvailableDistributors()
        {
            var availableDistributorsWindow = new AvailableDistributorsWindow();
            _mediator.NotifyColleagues("selectdistributorlist");
            availableDistributorsWindow.ShowDialog();
            // Runs only after the modal window closes; it replaces the list and moves the
            // selection back to the first entry.
            GetLocalDistributors();
        }
    }
}
