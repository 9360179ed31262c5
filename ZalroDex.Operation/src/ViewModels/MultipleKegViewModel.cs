/*
 * Shows the kegs queued for one beverage and acts on the selected keg. The "selectmultikeg"
 * message carries a beverage id. GetCurrentKegs filters the local state's keg queue to that
 * beverage, fills the name and keg-type headers from the first match, and computes the average and
 * maximum days in queue. KegDetail sends the selected item through the "selectmenuitem" message,
 * opens AddKegToQueueWindow, and reloads from the stored id when the dialog returns true.
 * RemoveFromQueue asks for confirmation, calls the dashboard delete endpoint for the keg and drops
 * it from the displayed list.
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
    [ExportViewModel("MultipleKegViewModel")]
    public class MultipleKegViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(MultipleKegViewModel));
        private readonly IMediator _mediator;
        private readonly IDashboardService _dashboardService;
        private readonly CurrentLocalState _currentLocalState;

        [ImportingConstructor]
        public MultipleKegViewModel(IMediator mediator,
            IDashboardService dashboardService)
        {

            // log4net is configured from a file path relative to the working directory, and this
            // runs again for each new instance.
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));

            _mediator = mediator;
            // Registration lets the mediator route "selectmultikeg" to GetCurrentKegs.
            _mediator.Register(this);

            _dashboardService = dashboardService;

            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            KegDetailCommand = new DelegateCommand(KegDetail);
            RemoveFromQueueCommand = new DelegateCommand<string>(RemoveFromQueue);
        }

        /// <summary>
        /// Set by GetCurrentKegs and reused by KegDetail to reload the same beverage after the
        /// dialog.
        /// </summary>
        private string _currentBeverageId;

        public DelegateCommand KegDetailCommand { get; set; }
        public DelegateCommand<string> RemoveFromQueueCommand { get; set; }

        private string _beverageName;
        public string BeverageName
        {
            get { return _beverageName; }
            set
            {
                _beverageName = value;
                OnPropertyChanged(() => BeverageName);
            }
        }

        private string _kegType;
        public string KegType
        {
            get { return _kegType; }
            set
            {
                _kegType = value;
                OnPropertyChanged(() => KegType);
            }
        }

        private int _maxDaysInQueue;
        public int MaxDaysInQueue
        {
            get { return _maxDaysInQueue; }
            set
            {
                _maxDaysInQueue = value;
                OnPropertyChanged(() => MaxDaysInQueue);
            }
        }

        private int _avgDaysInQueue;
        public int AvgDaysInQueue
        {
            get { return _avgDaysInQueue; }
            set
            {
                _avgDaysInQueue = value;
                OnPropertyChanged(() => AvgDaysInQueue);
            }
        }

        private MenuItem _currentKeg;
        public MenuItem CurrentKeg
        {
            get { return _currentKeg; }
            set
            {
                _currentKeg = value;
                OnPropertyChanged(() => CurrentKeg);
            }
        }

        private ObservableCollection<MenuItem> _currentKegs;
        public ObservableCollection<MenuItem> CurrentKegs
        {
            get { return _currentKegs; }
            // The private setter means only GetCurrentKegs replaces the collection.
            // RemoveFromQueue edits it in place.
            private set
            {
                _currentKegs = value;
                OnPropertyChanged(() => CurrentKegs);
            }
        }

        /// <summary>
        /// Set true around the synchronous load and delete, and reset to false when they finish.
        /// </summary>
        private bool _currentKegsBusy;
        public bool CurrentKegsBusy
        {
            get { return _currentKegsBusy; }
            set
            {
                _currentKegsBusy = value;
                OnPropertyChanged(() => CurrentKegsBusy);
            }
        }

        /// <summary>
        /// Nothing happens unless a keg is selected and that keg has product detail.
        /// </summary>
        void KegDetail()
        {
            if (CurrentKeg != null
                && CurrentKeg.MenuItemProductDetail != null)
            {
                AddKegToQueueWindow addKeg = new AddKegToQueueWindow();

                // The message is sent before ShowDialog, which blocks until the dialog closes.
                // Sent afterwards, receivers would get the item only after the window was gone.
                this._mediator.NotifyColleagues("selectmenuitem", CurrentKeg);
                bool? result = addKeg.ShowDialog();
                // Only an explicit true triggers a reload. False or null leaves the list as it is.
                // The reload reads the local state again, not the service.
                if (result == true)
                    GetCurrentKegs(_currentBeverageId);
            }
        }

        void RemoveFromQueue(string queueItemType)
        {
            // Nothing is removed when no keg is selected.
            if (CurrentKeg == null) return;
            var response = MessageBox.Show("Are you sure you want to remove this Keg from the Queue?", "Remove Keg", MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (response == MessageBoxResult.Yes)
            {
                CurrentKegsBusy = true;
                // The endpoint path is built from the keg id. For example, id 42 gives
                // "MenuItem/42".
                _dashboardService.CallDashboardDeleteMethod(String.Format("MenuItem/{0}", this.CurrentKeg.Id));
                // The collection raises its own change notification, so the row disappears without
                // rebuilding the list.
                CurrentKegs.Remove(CurrentKeg);
                CurrentKegsBusy = false;
            }
        }

        [MediatorMessageSink("selectmultikeg", ParameterType = typeof(string))]
        public void GetCurrentKegs(string beverageId)
        {
            CurrentKegsBusy = true;
            _currentBeverageId = beverageId;
            // An item matches only if its beverage is non-null and its id equals beverageId by
            // ordinal, case-sensitive string comparison.
            CurrentKegs = new ObservableCollection<MenuItem>(_currentLocalState.AllBeveragesInKegQueue.Where(bq => bq.MenuItemProductDetail.Beverage != null && bq.MenuItemProductDetail.Beverage.Id == beverageId));

            // The header fields come from the first match. Every match shares the beverage,
            // because the filter requires it.
            MenuItemProductDetail be = CurrentKegs.First().MenuItemProductDetail;
            if (be.Beverage != null)
                BeverageName = be.FullProducerList + " " + be.Beverage.CultureAwareBeverageName;
            // KegType is assigned only when the detail is a Keg. Otherwise the previous beverage's
            // value stays.
            if (CurrentKegs.First().MenuItemProductDetail is Keg)
                KegType = ((Keg)CurrentKegs.First().MenuItemProductDetail).KegType;

            // Ceiling rounds partial days up. For example, kegs put on 1.2 and 3.5 days ago give
            // an average of 2.35, shown as 3, and a maximum of 3.5, shown as 4. A keg added
            // minutes ago counts as 1 day.
            AvgDaysInQueue = Convert.ToInt32(Math.Ceiling(CurrentKegs.Average(ck => (DateTime.Now - ck.DatePutOn).TotalDays)));
            MaxDaysInQueue = Convert.ToInt32(Math.Ceiling(CurrentKegs.Max(ck => (DateTime.Now - ck.DatePutOn).TotalDays)));
            CurrentKegsBusy = false;
        }
    }
}
