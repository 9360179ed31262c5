/*
 * Loads the tap history of one beverage at the current store location and turns each past keg into
 * a report row that can be re-sorted. A "selectbeverageforreport" mediator message reaches
 * GotoBeverage, which records company and location and calls GenerateReport. GenerateReport asks
 * the dashboard service for the kegs and hands the result to SetProducts in a callback.
 * SetProducts builds the rows into _unsortedReportItems, and SetReportDisplayMode sorts them into
 * ReportItems. Picking a row's name filters Products into SelectedProducts. GeneratingReport is
 * true from the request until a sort finishes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using ZalroDex.Common.netfx.System;
using ZalroDex.Common.Models;
using WPF.MVVMFramework.Common;
using ZalroDex.Services.ServiceInterfaces;
using ZalroDex.Operation.Models;
using ZalroDex.Operation.LocalState;
using log4net;
using log4net.Config;
using WPF.MVVMFramework.ViewModelLocator;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;

namespace ZalroDex.Operation.ViewModels.Reports
{
    /// <summary>
    /// A view model for the beverage history report
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("BeverageHistoryReportViewModel")]
    public class BeverageHistoryReportViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(BeverageHistoryReportViewModel));

        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;

        private string _locationId;
        private string _companyId;
        private string _selectedBeverageId;
        private IEnumerable<ReportItem> _unsortedReportItems;

        private Keg _currentProduct;
        private ObservableCollection<MenuItem> _products;
        private ObservableCollection<ReportItem> _reportItems;
        private ObservableCollection<MenuItem> _selectedProducts;
        private bool _generatingReport;
        private bool _noHistoryExists;
        private string _selectedItemName;

        private string _reportYValue;
        private string _reportMode;
        private string _reportSortOrder;


        /// <summary>
        /// Imports the view model
        /// </summary>
        /// <param name="dashboardService"></param>
        /// <param name="mediator"></param>
        [ImportingConstructor]
        public BeverageHistoryReportViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            // Reads log4net settings from a file path relative to the working directory, on every
            // construction of this view model.
            log4net.Config.XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));

            _dashboardService = dashboardService;
            _mediator = mediator;
            // Registration lets mediator messages reach methods marked as sinks, such as
            // GotoBeverage.
            _mediator.Register(this);

            // The local state supplies the store location that GotoBeverage reads.
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            // The command uses whatever company, location and beverage ids are stored at the time,
            // which are null until GotoBeverage has run.
            GenerateReportCommand = new DelegateCommand(GenerateReport);                      
            // Going through the setter calls SetReportDisplayMode, which returns at once because
            // no rows are loaded yet, so this only stores the default order.
            ReportSortOrder = "value";
        }

        [MediatorMessageSink("selectbeverageforreport", ParameterType = typeof(Keg))]
        public void GotoBeverage(Keg keg)
        {
            // Company and location are read again on each message, so a changed store location is
            // used by the next report.
            _locationId = _currentLocalState.StoreLocation.LocationId;
            _companyId = _currentLocalState.StoreLocation.CompanyId;

            CurrentProduct = keg;
            // The beverage id, not the keg id, keys the history request, so every keg of this
            // beverage is included.
            _selectedBeverageId = keg.Beverage.Id;
            GenerateReport();
        }

        public DelegateCommand GenerateReportCommand { get; set; }
        public DelegateCommand KegDetailCommand { get; set; }

        

        public Keg CurrentProduct
        {
            get { return _currentProduct; }
            set
            {
                _currentProduct = value;
                OnPropertyChanged(() => CurrentProduct);
            }
        }

        public ObservableCollection<MenuItem> Products
        {
            get { return _products; }           
            private set
            {
                _products = value;
                OnPropertyChanged(() => Products );
            }
        }

        public ObservableCollection<ReportItem> ReportItems
        {
            get { return _reportItems; }
            private set
            {
                _reportItems = value;
                OnPropertyChanged(() => ReportItems);
            }
        }

        public ObservableCollection<MenuItem> SelectedProducts
        {
            get { return _selectedProducts; }
            set
            {                
                _selectedProducts = value;                
                OnPropertyChanged(()=>SelectedProducts);
            }
        }

        public bool GeneratingReport
        {
            get { return _generatingReport; }
            set
            {
                _generatingReport = value;
                OnPropertyChanged(() => GeneratingReport);
            }
        }

        public bool NoHistoryExists
        {
            get { return _noHistoryExists; }
            set
            {
                _noHistoryExists = value;
                OnPropertyChanged(() => NoHistoryExists);
            }
        }

        public string SelectedItemName
        {
            get { return _selectedItemName; }
            set
            {
                _selectedItemName = value;
                OnPropertyChanged(() => SelectedItemName);

                // Products must already be loaded, because this filters that collection.
                SetProductDetails();
            }
        }

        public string ReportYValue
        {
            get { return _reportYValue; }
            set
            {
                _reportYValue = value;
                OnPropertyChanged( () => ReportYValue);
            }
        }

        public string ReportMode
        {
            get { return _reportMode; }
            set
            {
                _reportMode = value;
                OnPropertyChanged(() => ReportMode);

                // Changing the mode re-sorts the rows right away, using the current sort order.
                SetReportDisplayMode(ReportMode, ReportSortOrder);
            }
        }

        public string ReportSortOrder
        {
            get { return _reportSortOrder; }
            set
            {
                _reportSortOrder = value;
                OnPropertyChanged(() => ReportSortOrder);

                // Changing the order re-sorts the rows right away, using the current mode.
                SetReportDisplayMode(ReportMode, ReportSortOrder);
            }
        }
                

        private void GenerateReport()
        {            
            // A fixed early start date with today as the end asks for the whole history.
            var startDate = new DateTime(2000,01,01);

            var endDate  = DateTime.Today;            

            GeneratingReport = true;

            // Clears the old detail list so kegs from a previous beverage do not stay visible
            // while the new data loads.
            SelectedProducts = new ObservableCollection<MenuItem>();

           
            // The path carries company, location, beverage id, the literal "Tap", and the start
            // and end dates converted to UTC and then to epoch time. The dynamic cast binds the
            // SetProducts call at run time against the returned object.
            _dashboardService.CallDashboardGetMethod(
                                                        string.Format("Products/{0}/{1}/{2}/{3}/{4}/{5}",
                                                                        _companyId, _locationId, _selectedBeverageId, "Tap", startDate.ToUniversalTime().ToEpochTime(),
                                                                        endDate.ToUniversalTime().ToEpochTime()),
                                                        typeof(IEnumerable<MenuItem>),
                                                        o => { SetProducts((dynamic)o);},
                                                        "");
        }

        private void SetProducts(IEnumerable<MenuItem> menuItems)
        {
            Products = new ObservableCollection<MenuItem>(menuItems);
            // An empty result raises the no-history flag, and every sort then yields an empty
            // list.
            NoHistoryExists = (Products.Count == 0);

            // Select is deferred, so each later sort rebuilds the rows from the current Products.
            // The arithmetic treats TimeOn as minutes. Example: TimeOn 150, GeneratedIncome 300
            // and KegPrice 150 give AverageTimeOn 2.5, AverageIncomePerHour 300/150*60 = 120 and
            // AverageProfitPerHour (300-150)/150*60 = 60. A TimeOn of zero gives 0 for both
            // per-hour values instead of dividing by zero, and a missing KegPrice gives 0 profit.
            // PercentConsumedBySamples of 0.25 becomes 25.
            _unsortedReportItems = Products.Select(g => new ReportItem
                                                            {
                                                                Classifier = g.DatePutOn.ToLocalTime().ToShortDateString(),
                                                                AverageTimeOn = ((Keg)g.MenuItemProductDetail).TimeOn / 60.0,
                                                                AverageGeneratedIncome = ((Keg)g.MenuItemProductDetail).GeneratedIncome,
                                                                AverageIncomePerHour = (((Keg)g.MenuItemProductDetail).TimeOn > 0)
                                                                                           ? ((Keg)g.MenuItemProductDetail).GeneratedIncome/((Keg)g.MenuItemProductDetail).TimeOn * 60.0
                                                                                           : 0.0,
                                                                AverageProfitPerHour = ((((Keg)g.MenuItemProductDetail).TimeOn > 0) && ((Keg)g.MenuItemProductDetail).KegPrice != null)
                                                                                            ? (((Keg)g.MenuItemProductDetail).GeneratedIncome - ((Keg)g.MenuItemProductDetail).KegPrice.Value)/((Keg)g.MenuItemProductDetail).TimeOn * 60.0
                                                                                            : 0.0,
                                                                AveragePercentConsumptionBySample = ((Keg)g.MenuItemProductDetail).PercentConsumedBySamples.GetValueOrDefault() * 100.0
                                                            });

            // Each new load shows profit per hour sorted by value. ReportYValue follows this,
            // while ReportMode keeps any mode already picked and ReportSortOrder keeps its
            // previous value.
            if (_reportMode == null)
            {
                // The field is set directly so that the setter's own re-sort does not run; the
                // call below does the sort.
                _reportMode = "AverageProfitPerHour";
                OnPropertyChanged(() => ReportMode);
            }
            SetReportDisplayMode("AverageProfitPerHour", "value");
        }

        /// <summary>
        /// The mode names the ReportItem property to rank by. Any sortOrder other than "value"
        /// orders the rows by date.
        /// </summary>
        private void SetReportDisplayMode(string mode, string sortOrder)
        {
            // Before the first load there is nothing to sort, and this return also covers the
            // setter calls made during construction.
            if (_unsortedReportItems == null)
                return;

            // Records which measure is on display.
            ReportYValue = mode;           
          
            if (sortOrder == "value")
            {
                switch (mode)
                {
                    case "AverageTimeOn":
                        // Time on is ranked from low to high, while every other measure is ranked
                        // from high to low.
                        ReportItems = new ObservableCollection<ReportItem>(_unsortedReportItems.OrderBy(r => r.AverageTimeOn));
                        break;
                    case "AverageGeneratedIncome":
                        ReportItems = new ObservableCollection<ReportItem>(_unsortedReportItems.OrderByDescending(r => r.AverageGeneratedIncome));
                        break;
                    case "AverageIncomePerHour":
                        ReportItems = new ObservableCollection<ReportItem>(_unsortedReportItems.OrderByDescending(r => r.AverageIncomePerHour));
                        break;
                    case "AverageProfitPerHour":
                        ReportItems = new ObservableCollection<ReportItem>(_unsortedReportItems.OrderByDescending(r => r.AverageProfitPerHour));
                        break;
                    case "AveragePercentConsumptionBySample":
                        ReportItems = new ObservableCollection<ReportItem>(_unsortedReportItems.OrderByDescending(r => r.AveragePercentConsumptionBySample));
                        // A mode outside these cases leaves ReportItems as it was, but
                        // GeneratingReport is still cleared below.
                        break;
                }
            }
            else
                ReportItems = new ObservableCollection<ReportItem>(_unsortedReportItems.OrderByDescending(r => DateTime.Parse(r.Classifier)));          

            // Clearing the flag here marks the end of the request started in GenerateReport.
            GeneratingReport = false;
        }

        /// <summary>
        /// Several kegs put on during the same local day share one Classifier, so picking that row
        /// selects all of them.
        /// </summary>
        private void SetProductDetails()
        {
            // A row's Classifier is the local short date its product was put on.
            SelectedProducts = new ObservableCollection<MenuItem>(Products.Where(p => p.DatePutOn.ToLocalTime().ToShortDateString() == SelectedItemName));
        }
    }
}
