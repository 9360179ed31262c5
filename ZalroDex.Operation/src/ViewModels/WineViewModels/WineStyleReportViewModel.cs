/*
 * Builds a cider-style performance report for the current store location. The style catalogue is
 * fetched once at construction and turned into a parent/child tree for picking a style.
 * GenerateReport turns the chosen time period into a date range and asks the dashboard service for
 * tap analytics. SetProducts keeps only cider kegs with a style and groups them into one averaged
 * ReportItem per style. SetReportDisplayMode re-sorts those rows by one metric. Choosing a row by
 * name fills SelectedProducts with the kegs behind it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.CiderModels;
using ZalroDex.Common.Models.Reporting;
using ZalroDex.Common.Utilities;
using ZalroDex.Common.netfx.System;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Models;
using ZalroDex.Operation.Views;
using ZalroDex.Services.ServiceInterfaces;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;
using log4net;
using log4net.Config;

namespace ZalroDex.Operation.ViewModels.WineViewModels
{
    /// <summary>
    /// Exported to the view-model locator under the name "CiderStyleReportViewModel"; NonShared
    /// makes MEF create a new instance for each import instead of reusing one.
    /// </summary>
    [ExportViewModel("CiderStyleReportViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class WineStyleReportViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(WineStyleReportViewModel));

        private readonly IDashboardService _dashboardService;

        private readonly IMediator _mediator;

        private readonly CurrentLocalState _currentLocalState;

        /// <summary>
        /// Location and company ids are read once in the constructor and placed in every analytics
        /// request path built by GenerateReport.
        /// </summary>
        private readonly string _locationId;

        private readonly string _companyId;

        /// <summary>
        /// Flat list of every style returned by the service. It feeds the tree, the parent lookups
        /// in KegIsInStyle and IsLeafStyle, and the name lookup in SetProductDetails, and it stays
        /// null until the CiderStyle callback runs.
        /// </summary>
        private List<CiderStyle> _ciderStyleList;

        /// <summary>
        /// Rows of the last report in the order they were built; SetReportDisplayMode only re-sorts
        /// this list, so changing the sort metric never queries the service again.
        /// </summary>
        private List<ReportItem> _unsortedReportItems;


        [ImportingConstructor]
        public WineStyleReportViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            // The relative path resolves against the process's current working directory, and the
            // configuration is re-read each time an instance is built.
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
            _dashboardService = dashboardService;
            _mediator = mediator;
            _mediator.Register(this);
            // Store location is taken from the shared local state; the report always targets that
            // location.
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();
            _locationId = _currentLocalState.StoreLocation.LocationId;
            _companyId = _currentLocalState.StoreLocation.CompanyId;

            GenerateReportCommand = new DelegateCommand(GenerateReport);
            KegDetailCommand = new DelegateCommand(KegDetail);
            // Bound to a tree view selection change; the event args carry the newly selected node.
            SetSelectedStyleCommand = new DelegateCommand<RoutedPropertyChangedEventArgs<object>>(SetCurrentStyle);

            // The dates only matter once TimePeriod is Custom; assigning TimePeriod through its
            // property also resets IsCustomDate to false.
            StartDate = DateTime.Now;
            EndDate = DateTime.Now;
            TimePeriod = ReportTimePeriods.TheMonth;

            // The (dynamic) cast makes the call to SetCiderStyles bind at runtime to the result's
            // actual type; TopLevelCiderStyles stays null until this callback runs.
            _dashboardService.CallDashboardGetMethod("CiderStyle", typeof(IEnumerable<CiderStyle>), o => SetCiderStyles((dynamic)o), "");                                                                                                                                                                                                                                                     
        }

        public DelegateCommand GenerateReportCommand { get; set; }

        public DelegateCommand KegDetailCommand { get; set; }

        public DelegateCommand<RoutedPropertyChangedEventArgs<object>> SetSelectedStyleCommand { get; set; }


        private MenuItem _currentProduct;

        /// <summary>
        /// The product sent to other colleagues through the mediator when KegDetail opens the keg
        /// window.
        /// </summary>
        public MenuItem CurrentProduct
        {
            get
            {
                return _currentProduct;
            }
            set
            {
                _currentProduct = value;
                OnPropertyChanged(() => CurrentProduct);
            }
        }

        private ObservableCollection<MenuItem> _products;

        public ObservableCollection<MenuItem> Products
        {
            get
            {
                return _products;
            }
            private set
            {
                _products = value;
                OnPropertyChanged(() => Products);
            }
        }

        private ObservableCollection<ReportItem> _reportItems;

        public ObservableCollection<ReportItem> ReportItems
        {
            get
            {
                return _reportItems;
            }
            private set
            {
                _reportItems = value;
                OnPropertyChanged(() => ReportItems);
            }
        }

        /// <summary>
        /// Kegs behind the report row named by SelectedItemName; emptied at the start of every
        /// report run.
        /// </summary>
        private ObservableCollection<MenuItem> _selectedProducts;

        public ObservableCollection<MenuItem> SelectedProducts
        {
            get
            {
                return _selectedProducts;
            }
            set
            {
                _selectedProducts = value;
                OnPropertyChanged(() => SelectedProducts);
            }
        }

        private ObservableCollection<BeverageStyleTreeItem> _topLevelCiderStyles;

        public ObservableCollection<BeverageStyleTreeItem> TopLevelCiderStyles
        {
            get
            {
                return _topLevelCiderStyles;
            }
            set
            {
                _topLevelCiderStyles = value;
                OnPropertyChanged(() => TopLevelCiderStyles);
            }
        }        

        private ReportTimePeriods _timePeriod;

        public ReportTimePeriods TimePeriod
        {
            get
            {
                return _timePeriod;
            }
            set
            {
                _timePeriod = value;
                OnPropertyChanged(() => TimePeriod);
                // Only Custom makes GenerateReport use StartDate and EndDate; every other
                // period ignores them.
                IsCustomDate = _timePeriod == ReportTimePeriods.Custom;
            }
        }

        private DateTime _startDate;

        public DateTime StartDate
        {
            get
            {
                return _startDate;
            }
            set
            {
                _startDate = value;
                OnPropertyChanged(() => StartDate);
            }
        }

        private DateTime _endDate;

        public DateTime EndDate
        {
            get
            {                
                return _endDate;
            }
            set
            {
                _endDate = value;
                OnPropertyChanged(() => EndDate);
            }
        }

        private bool _isCustomDate;

        public bool IsCustomDate
        {
            get
            {
                return _isCustomDate;
            }
            set
            {
                _isCustomDate = value;
                OnPropertyChanged(() => IsCustomDate);
            }
        }

        private bool _generatingReport;

        /// <summary>
        /// Set true by GenerateReport and set back to false at the end of SetReportDisplayMode,
        /// whichever sort mode it was given.
        /// </summary>
        public bool GeneratingReport
        {
            get
            {
                return _generatingReport;
            }
            set
            {
                _generatingReport = value;
                OnPropertyChanged(() => GeneratingReport);
            }
        }

        private BeverageStyleTreeItem _selectedStyle;

        public BeverageStyleTreeItem SelectedStyle
        {
            get
            {
                return _selectedStyle;
            }
            set
            {
                _selectedStyle = value;
                OnPropertyChanged(() => SelectedStyle);
            }
        }

        private string _selectedItemName;

        public string SelectedItemName
        {
            get
            {
                return _selectedItemName;
            }
            // Setting the name immediately re-filters SelectedProducts through SetProductDetails.
            set
            {
                _selectedItemName = value;
                OnPropertyChanged(() => SelectedItemName);
                SetProductDetails();
            }
        }

        private string _reportYValue;

        /// <summary>
        /// Names the ReportItem metric the rows are currently sorted by. SetProducts sets it to
        /// AverageProfitPerHour without changing ReportMode.
        /// </summary>
        public string ReportYValue
        {
            get
            {
                return _reportYValue;
            }
            set
            {
                _reportYValue = value;
                OnPropertyChanged(() => ReportYValue);
            }
        }

        private string _reportMode;

        public string ReportMode
        {
            get
            {
                return _reportMode;
            }
            set
            {
                // Changing the mode re-sorts the existing rows in place of rebuilding them.
                _reportMode = value;
                OnPropertyChanged(() => ReportMode);
                SetReportDisplayMode(ReportMode);
            }
        }

        private void SetCurrentStyle(RoutedPropertyChangedEventArgs<object> styleEvent)
        {             
            // The cast assumes every tree node is a BeverageStyleTreeItem. SetProducts reads this
            // selection when the report results arrive, not when GenerateReport is called.
            SelectedStyle = (BeverageStyleTreeItem)styleEvent.NewValue; 
        }

        private void KegDetail()
        {
            // The window is constructed, then CurrentProduct is broadcast under "selectmenuitem",
            // then ShowDialog blocks until the modal closes.
            var kegDetailModal = new AddKegToQueueWindow();
            _mediator.NotifyColleagues<MenuItem>("selectmenuitem", CurrentProduct);
            kegDetailModal.ShowDialog();
        }

        private void SetCiderStyles(IEnumerable<CiderStyle> ciderStyles)
        {
            // Keeps the full list for later lookups, then rebuilds the tree from scratch,
            // replacing any earlier one.
            _ciderStyleList = ciderStyles.ToList();
            
            TopLevelCiderStyles = new ObservableCollection<BeverageStyleTreeItem>();
            // Only styles whose ParentIds is non-null and empty are roots; a style with null
            // ParentIds never appears anywhere in the tree. Roots and children are each sorted by
            // StyleName.
            foreach (var topLevelStyle in _ciderStyleList.Where(s => s.ParentIds != null && s.ParentIds.Count == 0).OrderBy(s => s.StyleName))
            {
                var beverageStyleItem = new BeverageStyleTreeItem
                {
                    BeverageStyleId = topLevelStyle.Id,
                    BeverageStyleName = topLevelStyle.StyleName,
                    ChildStyles = PopulateCiderStyleTree(topLevelStyle.Id, _ciderStyleList)
                };
                TopLevelCiderStyles.Add(beverageStyleItem);
            }
        }

        /// <summary>
        /// Recursively collects every style that lists styleId among its ParentIds. A style with
        /// two parents therefore appears as a node under both of them.
        /// </summary>
        private ObservableCollection<BeverageStyleTreeItem> PopulateCiderStyleTree(string styleId, List<CiderStyle> ciderStyles)
        {
            var childStylesForThisNode = new ObservableCollection<BeverageStyleTreeItem>();
            
            var nextStyles = ciderStyles.Where(s => s.ParentIds != null && s.ParentIds.Contains(styleId)).OrderBy(s => s.StyleName);
            foreach (var style in nextStyles)
            {
                var beverageStyle = new BeverageStyleTreeItem
                {
                    BeverageStyleId = style.Id,
                    BeverageStyleName = style.StyleName,
                    ChildStyles = PopulateCiderStyleTree(style.Id, ciderStyles)
                };
                childStylesForThisNode.Add(beverageStyle);
            }
           
            return childStylesForThisNode;
        }

        private void GenerateReport()
        {
            var reportStartDate = DateTime.Now;
            // Both locals are overwritten by every switch branch, including default.
            var reportEndDate = DateTime.Today;

            switch (TimePeriod)
            {
                case ReportTimePeriods.TheMonth:
                    // For TheMonth, if today were 15 March the range would run from the start of
                    // March to today's date at midnight.
                    reportStartDate = DateTime.Now.StartOfMonth();
                    reportEndDate = DateTime.Today;
                    break;
                case ReportTimePeriods.TheYear:
                    reportStartDate = new DateTime(DateTime.Now.Year, 1, 1);
                    reportEndDate = DateTime.Today;
                    break;
                case ReportTimePeriods.Forever:
                    // Forever uses a fixed start of 1 Jan 2000 instead of an open-ended range.
                    reportStartDate = new DateTime(2000, 1, 1);
                    reportEndDate = DateTime.Today;
                    break;
                case ReportTimePeriods.Custom:
                    reportStartDate = StartDate;
                    reportEndDate = EndDate;
                    break;
                default:
                    reportStartDate = DateTime.Now;
                    reportEndDate = DateTime.Today;
                    break;
            }

            // The busy flag and the cleared selection are set before the request, so the view
            // reflects a pending report until SetProducts finishes.
            GeneratingReport = true;
            SelectedProducts = new ObservableCollection<MenuItem>();
            // Request path is MenuItemAnalytics/company/location/Tap/start/end, with both dates
            // converted to UTC and then to epoch values before being placed in the path.
            _dashboardService.CallDashboardGetMethod(
                string.Format("MenuItemAnalytics/{0}/{1}/{2}/{3}/{4}",
                    _companyId,
                    _locationId,
                    "Tap",
                    reportStartDate.ToUniversalTime().ToEpochTime(),
                    reportEndDate.ToUniversalTime().ToEpochTime()), typeof(IEnumerable<MenuItem>), o => SetProducts((dynamic)o), "");
        }
        
        /// <summary>
        /// Builds the report rows from the analytics result, then sorts them by profit per hour,
        /// which also clears GeneratingReport.
        /// </summary>
        private void SetProducts(IEnumerable<MenuItem> products)
        {
            // Only items with a beverage, a BeverageType of "Cider" and a non-null CiderStyle are
            // kept, so the later casts to Cider and the reads of CiderStyle.Id have a value to
            // work on.
            Products = new ObservableCollection<MenuItem>(products.Where(k => k.MenuItemProductDetail.Beverage != null && k.MenuItemProductDetail.BeverageType == "Cider" && ((Cider)k.MenuItemProductDetail.Beverage).CiderStyle != null));

            string selectedCiderStyleId = null;
            if (SelectedStyle != null)
                selectedCiderStyleId = SelectedStyle.BeverageStyleId;

            _unsortedReportItems = new List<ReportItem>();

            var ciderStylesForReport = new List<CiderStyle>();
            // With a style selected, the first row holds only kegs assigned exactly to that style.
            // Each later row is one of its direct children, with that child's descendants rolled
            // up into it.
            if (SelectedStyle != null)
            {
                var productsForThisStyle = Products.Where(p => ((Cider)p.MenuItemProductDetail.Beverage).CiderStyle.Id == selectedCiderStyleId).ToList();
                if (productsForThisStyle.Count > 0)
                {
                    var reportItem = new ReportItem
                    {
                        Classifier = SelectedStyle.BeverageStyleName,
                        ClassifierId = SelectedStyle.BeverageStyleId,
                        AverageTimeOn = productsForThisStyle.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn) / 60,
                        AverageGeneratedIncome = productsForThisStyle.Average(a => ((Keg)a.MenuItemProductDetail).GeneratedIncome),
                        AverageIncomePerHour = productsForThisStyle.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn > 0 ? ((Keg)a.MenuItemProductDetail).GeneratedIncome / ((Keg)a.MenuItemProductDetail).TimeOn * 60 : 0), 
                        AverageProfitPerHour = productsForThisStyle.Average(a => (!(((Keg)a.MenuItemProductDetail).TimeOn > 0) || ((Keg)a.MenuItemProductDetail).KegPrice == null) ? 0 : (((Keg)a.MenuItemProductDetail).GeneratedIncome - ((Keg)a.MenuItemProductDetail).KegPrice.Value) / ((Keg)a.MenuItemProductDetail).TimeOn * 60),
                        AveragePercentConsumptionBySample = productsForThisStyle.Average(a => ((Keg)a.MenuItemProductDetail).PercentConsumedBySamples.GetValueOrDefault()) * 100
                    };                
                    _unsortedReportItems.Add(reportItem);
                }
                // Grandchildren get no row of their own; KegIsInStyle walks their kegs up to the
                // direct child.
                ciderStylesForReport = _ciderStyleList.Where(bs => bs.ParentIds.Contains(selectedCiderStyleId)).ToList();
            }
            else
            {
                // With no style selected, rows come from the styles that pass IsLeafStyle over the
                // current Products.
                ciderStylesForReport = _ciderStyleList.Where(IsLeafStyle).ToList();
            }
            
            foreach (var iCiderStyle in ciderStylesForReport)
            {                
                // A keg counts for this style when the keg's own style or one of its ancestors is
                // this style.
                var productsForThisStyle = Products.Where(p => KegIsInStyle((Keg)p.MenuItemProductDetail, iCiderStyle)).ToList();
                if (productsForThisStyle.Count > 0)
                {
                    // Units follow the arithmetic: TimeOn is divided by 60 for AverageTimeOn and
                    // multiplied by 60 per hour. A keg with TimeOn 120, income 300 and KegPrice
                    // 180 gives time 2, income per hour 300/120*60 = 150 and profit per hour
                    // (300-180)/120*60 = 60. Kegs with no TimeOn, or with no price for profit, add
                    // 0 to the average and are not skipped. A null sample share counts as 0, and
                    // the mean fraction is scaled by 100.
                    var reportItem = new ReportItem
                    {
                        Classifier = iCiderStyle.StyleName,
                        ClassifierId = iCiderStyle.Id,
                        AverageTimeOn = productsForThisStyle.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn) / 60,
                        AverageGeneratedIncome = productsForThisStyle.Average(a => ((Keg)a.MenuItemProductDetail).GeneratedIncome),
                        AverageIncomePerHour = productsForThisStyle.Average(a => ((Keg)a.MenuItemProductDetail).TimeOn > 0 ? ((Keg)a.MenuItemProductDetail).GeneratedIncome / ((Keg)a.MenuItemProductDetail).TimeOn * 60 : 0), 
                        AverageProfitPerHour = productsForThisStyle.Average(a => (!(((Keg)a.MenuItemProductDetail).TimeOn > 0) || ((Keg)a.MenuItemProductDetail).KegPrice == null) ? 0 : (((Keg)a.MenuItemProductDetail).GeneratedIncome - ((Keg)a.MenuItemProductDetail).KegPrice.Value) / ((Keg)a.MenuItemProductDetail).TimeOn * 60),
                        AveragePercentConsumptionBySample = productsForThisStyle.Average(a => ((Keg)a.MenuItemProductDetail).PercentConsumedBySamples.GetValueOrDefault()) * 100
                    }; 
                    _unsortedReportItems.Add(reportItem);
                }
            }

            // Every new report starts sorted by profit per hour, whatever ReportMode was before.
            SetReportDisplayMode("AverageProfitPerHour");
        }

        /// <summary>
        /// Sets ReportYValue to the mode and replaces ReportItems with a freshly sorted copy of
        /// _unsortedReportItems.
        /// </summary>
        private void SetReportDisplayMode(string mode)
        {
            ReportYValue = mode;
            switch (mode)
            {
                case "AverageTimeOn":
                    // Time on is the only metric sorted ascending; all the others put the largest
                    // value first.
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
                    break;
            }
            // An unrecognised mode leaves ReportItems unchanged but still clears the busy flag.
            GeneratingReport = false;
        }
        
        /// <summary>
        /// Reports whether the keg's style is ciderStyle or lies below it in the hierarchy. For
        /// example, with the chain Dry to Traditional to Cider and ciderStyle Cider, Dry does not
        /// match, the walk moves to Traditional, then to Cider, and returns true.
        /// </summary>
        private bool KegIsInStyle(Keg keg, CiderStyle ciderStyle)
        {
            var iskegInStyle = false;
            
            var styleToCheck = ((Cider)keg.Beverage).CiderStyle;
            if (styleToCheck.Id == ciderStyle.Id) // Cider is directly in this style
                iskegInStyle = true;
            else
            {
                // Each step follows just one parent: the first style in _ciderStyleList order
                // whose Id is in the current ParentIds. The loop ends with false once no parent is
                // found.
                while (styleToCheck != null)
                {
                    // See if this style has a parent that we can check up to
                    var newStyleToCheck = _ciderStyleList.FirstOrDefault(bs => styleToCheck.ParentIds.Contains(bs.Id));
                    if (newStyleToCheck != null)
                    {
                        if (ciderStyle.Id == newStyleToCheck.Id)
                        {
                            iskegInStyle = true;
                            break;
                        }
                    }                    
                    styleToCheck = newStyleToCheck;
                }
            }
            
            return iskegInStyle;
        }

        /// <summary>
        /// Walks from the style up through its first-found ancestors and counts how many of them
        /// have products assigned directly. The result is true only when exactly one does; a second
        /// hit returns false at once. For example, with Root to A to B and kegs only in A, both A
        /// and B pass. With kegs in both A and B, only A passes, and A's row then also gathers B's
        /// kegs.
        /// </summary>
        private bool IsLeafStyle(CiderStyle ciderStyle)
        {
            var isLeafStyle = false;
            var ciderStyleToCheck = ciderStyle;
            // The walk stops on reaching a style with no parents, so a root is never checked for
            // products, and a root passed in directly returns false.
            while (ciderStyleToCheck != null && ciderStyleToCheck.ParentIds.Count > 0)
            {
                var hasProductsForLeafCheck = Products.Any(p => ((Cider)p.MenuItemProductDetail.Beverage).CiderStyle.Id == ciderStyleToCheck.Id);

                if (hasProductsForLeafCheck)
                {
                    if (!isLeafStyle)
                        isLeafStyle = true;
                    else
                    {
                        isLeafStyle = false;
                        break;
                    }
                }
                ciderStyleToCheck = _ciderStyleList.FirstOrDefault(bs => ciderStyleToCheck.ParentIds.Contains(bs.Id));
            }
            return isLeafStyle;
        }

        /// <summary>
        /// When the chosen name is the selected style itself, only kegs assigned exactly to it are
        /// listed, matching the first report row. Any other name lists the kegs in that style and
        /// its descendants, matching the child rows.
        /// </summary>
        private void SetProductDetails()
        {
            if (SelectedStyle != null && (SelectedItemName == SelectedStyle.BeverageStyleName))
                SelectedProducts = new ObservableCollection<MenuItem>(Products.Where(p => p.MenuItemProductDetail.Beverage != null && p.MenuItemProductDetail.BeverageType == "Cider" && ((Cider)p.MenuItemProductDetail.Beverage).CiderStyle.Id == SelectedStyle.BeverageStyleId));
            else
            {                
                // The style is looked up by display name, and the first style with that name is
                // used.
                var detailCiderStyle = _ciderStyleList.FirstOrDefault(b => b.StyleName == SelectedItemName);
                SelectedProducts = new ObservableCollection<MenuItem>(Products.Where(p => KegIsInStyle((Keg) p.MenuItemProductDetail, detailCiderStyle)));
            }
        }
    }
}
