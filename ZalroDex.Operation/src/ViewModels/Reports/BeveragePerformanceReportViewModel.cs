/*
 * Builds the beverage performance report from per-store tap analytics. When the dates arrive, the
 * base class calls GenerateReport once; each store answer then reaches SetProducts, which keeps
 * items with a beverage and reclassifies. The aggregation level, beverage type and category
 * setters, and the arrival of styles, each rebuild a fresh classifier, feed it type, style and
 * category lists, and store unsorted rows. SetReportDisplayMode then sorts those rows by the
 * ReportItem property named in ReportMode. Picking a row lists its products, and KegDetailCommand
 * broadcasts the current product before opening the keg window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.BeerModels;
using ZalroDex.Common.Models.CBDBeverageModels;
using ZalroDex.Common.Models.CiderModels;
using ZalroDex.Common.Models.CoffeeModels;
using ZalroDex.Common.Models.HardSeltzerModels;
using ZalroDex.Common.Models.KombuchaModels;
using ZalroDex.Common.Models.MeadModels;
using ZalroDex.Common.Models.Reporting;
using ZalroDex.Common.Models.SakeModels;
using ZalroDex.Common.Models.SoftDrinkModels;
using ZalroDex.Operation.BeveragePerformanceClassifiers;
using ZalroDex.Operation.Models;
using ZalroDex.Operation.Views;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels.Reports
{
    /// <summary>
    /// The beverage performance report: the kegs on tap in the dates received, grouped by the
    /// classifier of the chosen aggregation level and sorted by the chosen measure.
    /// </summary>
    [ExportViewModel("BeveragePerformanceReportViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class BeveragePerformanceReportViewModel : DateRangeReportViewModel
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(BeveragePerformanceReportViewModel));

        /// <summary>
        /// The beverage types that have styles: their style type and their filtered and style
        /// classifiers.
        /// </summary>
        private static readonly Dictionary<string, Tuple<Type, Func<IBeveragePerformanceClassifier>, Func<IBeveragePerformanceClassifier>>> StyledTypes =
            new Dictionary<string, Tuple<Type, Func<IBeveragePerformanceClassifier>, Func<IBeveragePerformanceClassifier>>>
            {
                { "Beer", Tuple.Create<Type, Func<IBeveragePerformanceClassifier>, Func<IBeveragePerformanceClassifier>>(typeof(BeerStyle), () => new BeerFilteredPerformanceClassifier(), () => new BeerStylePerformanceClassifier()) },
                { "Cider", Tuple.Create<Type, Func<IBeveragePerformanceClassifier>, Func<IBeveragePerformanceClassifier>>(typeof(CiderStyle), () => new CiderFilteredPerformanceClassifier(), () => new CiderStylePerformanceClassifier()) },
                { "CBD Beverage", Tuple.Create<Type, Func<IBeveragePerformanceClassifier>, Func<IBeveragePerformanceClassifier>>(typeof(CBDBeverageStyle), () => new CBDBeverageFilteredPerformanceClassifier(), () => new CBDBeverageStylePerformanceClassifier()) },
                { "Coffee", Tuple.Create<Type, Func<IBeveragePerformanceClassifier>, Func<IBeveragePerformanceClassifier>>(typeof(CoffeeStyle), () => new CoffeeFilteredPerformanceClassifier(), () => new CoffeeStylePerformanceClassifier()) },
                { "Hard Seltzer", Tuple.Create<Type, Func<IBeveragePerformanceClassifier>, Func<IBeveragePerformanceClassifier>>(typeof(HardSeltzerStyle), () => new HardSeltzerFilteredPerformanceClassifier(), () => new HardSeltzerStylePerformanceClassifier()) },
                { "Kombucha", Tuple.Create<Type, Func<IBeveragePerformanceClassifier>, Func<IBeveragePerformanceClassifier>>(typeof(KombuchaStyle), () => new KombuchaFilteredPerformanceClassifier(), () => new KombuchaStylePerformanceClassifier()) },
                { "Mead", Tuple.Create<Type, Func<IBeveragePerformanceClassifier>, Func<IBeveragePerformanceClassifier>>(typeof(MeadStyle), () => new MeadFilteredPerformanceClassifier(), () => new MeadStylePerformanceClassifier()) },
                { "Sake", Tuple.Create<Type, Func<IBeveragePerformanceClassifier>, Func<IBeveragePerformanceClassifier>>(typeof(SakeStyle), () => new SakeFilteredPerformanceClassifier(), () => new SakeStylePerformanceClassifier()) },
                { "Soft Drink", Tuple.Create<Type, Func<IBeveragePerformanceClassifier>, Func<IBeveragePerformanceClassifier>>(typeof(SoftDrinkStyle), () => new SoftDrinkFilteredPerformanceClassifier(), () => new SoftDrinkStylePerformanceClassifier()) }
            };

        /// <summary>
        /// Cumulative items from every store answered so far, limited to those with a beverage. The
        /// list is replaced whole on each answer.
        /// </summary>
        private List<MenuItem> _products = new List<MenuItem>();
        /// <summary>
        /// Flat style list for the selected type. It is empty until the dashboard answers and is
        /// reset whenever the type changes.
        /// </summary>
        private List<BeverageStyle> _styles = new List<BeverageStyle>();
        /// <summary>
        /// Kept from the latest Classify so SelectedItemName can ask it for a row's products. It is
        /// null for TapNumber, or for Style when the type has no styles.
        /// </summary>
        private IBeveragePerformanceClassifier _classifier;
        /// <summary>
        /// Rows as the classifier returned them, kept so a ReportMode change re-sorts without
        /// reclassifying.
        /// </summary>
        private List<ReportItem> _unsortedReportItems = new List<ReportItem>();
        private AggregationLevels _aggregationLevel;
        /// <summary>
        /// Starts as "" (every type) rather than null, because StyledTypes.TryGetValue throws on a
        /// null key and Classify compares against "".
        /// </summary>
        private string _selectedBeverageType = "";
        private string _selectedCategory;
        private ObservableCollection<BeverageStyleTreeItem> _topLevelStyles;
        private BeverageStyleTreeItem _selectedStyle;
        private ObservableCollection<ReportItem> _reportItems;
        /// <summary>
        /// Default measure. Any value must name a double property of ReportItem, since it is found
        /// by reflection and unboxed to double.
        /// </summary>
        private string _reportMode = "AverageProfitPerHour";
        private string _selectedItemName;
        private ObservableCollection<MenuItem> _selectedProducts;
        private MenuItem _currentProduct;

        [ImportingConstructor]
        public BeveragePerformanceReportViewModel(IDashboardService dashboardService, IMediator mediator)
            : base(dashboardService, mediator)
        {
            // Only reclassifies the products already fetched and does not query the stores again.
            GenerateReportCommand = new DelegateCommand(Classify);
            KegDetailCommand = new DelegateCommand(KegDetail);
            // A selection that is not a BeverageStyleTreeItem clears the style. Changing the style
            // does not reclassify until GenerateReportCommand runs.
            SetSelectedStyleCommand = new DelegateCommand<RoutedPropertyChangedEventArgs<object>>(e => SelectedStyle = e.NewValue as BeverageStyleTreeItem);
        }

        public DelegateCommand GenerateReportCommand { get; set; }

        public DelegateCommand KegDetailCommand { get; set; }

        public DelegateCommand<RoutedPropertyChangedEventArgs<object>> SetSelectedStyleCommand { get; set; }

        public IEnumerable<AggregationLevels> AggregationLevelList => Enum.GetValues(typeof(AggregationLevels)).Cast<AggregationLevels>();

        /// <summary>
        /// "" stands for every type.
        /// </summary>
        public IEnumerable<string> BeverageTypes => new[] { "" }.Concat(StyledTypes.Keys);

        /// <summary>
        /// The leading "" means no category filter. If the local state has no categories, only that
        /// entry is offered, and the list is rebuilt on each read.
        /// </summary>
        public IEnumerable<string> Categories => new[] { "" }.Concat(_currentLocalState.BeverageCategories?.Select(c => c.CategoryName) ?? Enumerable.Empty<string>());

        /// <summary>
        /// Each name must match a double property of ReportItem, because SetReportDisplayMode looks
        /// it up by name.
        /// </summary>
        public IEnumerable<string> ReportModes => new[] { "AverageTimeOn", "AverageGeneratedIncome", "AverageIncomePerHour", "AverageProfitPerHour", "AveragePercentConsumptionBySample" };

        public AggregationLevels AggregationLevel
        {
            get { return _aggregationLevel; }
            set
            {
                _aggregationLevel = value;
                OnPropertyChanged(() => AggregationLevel);
                // A level change swaps the classifier at once, so the rows are rebuilt
                // immediately.
                Classify();
            }
        }

        /// <summary>
        /// Choosing a type with styles loads its style tree.
        /// </summary>
        public string SelectedBeverageType
        {
            get { return _selectedBeverageType; }
            set
            {
                // A null from the view becomes "", which keeps the dictionary lookup below from
                // getting a null key.
                _selectedBeverageType = value ?? "";
                OnPropertyChanged(() => SelectedBeverageType);
                // Old styles, selection and tree are cleared before the request, so classification
                // before the answer arrives uses no stale styles.
                _styles = new List<BeverageStyle>();
                SelectedStyle = null;
                TopLevelStyles = new ObservableCollection<BeverageStyleTreeItem>();
                if (StyledTypes.TryGetValue(_selectedBeverageType, out var styledType))
                {
                    var styleType = styledType.Item1;
                    // Asks the service for the style type's name, expecting an enumerable of that
                    // style type. The callback may arrive after the type has changed again, which
                    // SetStyles checks.
                    _dashboardService.CallDashboardGetMethod(styleType.Name, typeof(IEnumerable<>).MakeGenericType(styleType), o => SetStyles(styleType, (IEnumerable<BeverageStyle>)o), "");
                }
                // This first run has no styles yet, and SetStyles classifies again when they
                // arrive.
                Classify();
            }
        }

        public string SelectedCategory
        {
            get { return _selectedCategory; }
            set
            {
                _selectedCategory = value;
                OnPropertyChanged(() => SelectedCategory);
                // The category filter is passed to the classifier on each run, so rows change at
                // once.
                Classify();
            }
        }

        public ObservableCollection<BeverageStyleTreeItem> TopLevelStyles
        {
            get { return _topLevelStyles; }
            set
            {
                _topLevelStyles = value;
                OnPropertyChanged(() => TopLevelStyles);
            }
        }

        public BeverageStyleTreeItem SelectedStyle
        {
            get { return _selectedStyle; }
            set
            {
                _selectedStyle = value;
                OnPropertyChanged(() => SelectedStyle);
            }
        }

        public ObservableCollection<ReportItem> ReportItems
        {
            get { return _reportItems; }
            set
            {
                _reportItems = value;
                OnPropertyChanged(() => ReportItems);
            }
        }

        /// <summary>
        /// The measure the rows are sorted by (a ReportItem property name).
        /// </summary>
        public string ReportMode
        {
            get { return _reportMode; }
            set
            {
                _reportMode = value;
                OnPropertyChanged(() => ReportMode);
                // Only re-sorts the existing rows, without rebuilding the classifier.
                SetReportDisplayMode();
            }
        }

        /// <summary>
        /// A row's Classifier; its products are listed in SelectedProducts.
        /// </summary>
        public string SelectedItemName
        {
            get { return _selectedItemName; }
            set
            {
                _selectedItemName = value;
                OnPropertyChanged(() => SelectedItemName);
                // Before any classifier exists, an empty list is shown instead of failing.
                SelectedProducts = new ObservableCollection<MenuItem>(_classifier?.GetSelectedProducts(value) ?? Enumerable.Empty<MenuItem>());
            }
        }

        public ObservableCollection<MenuItem> SelectedProducts
        {
            get { return _selectedProducts; }
            set
            {
                _selectedProducts = value;
                OnPropertyChanged(() => SelectedProducts);
            }
        }

        public MenuItem CurrentProduct
        {
            get { return _currentProduct; }
            set
            {
                _currentProduct = value;
                OnPropertyChanged(() => CurrentProduct);
            }
        }

        protected override void GenerateReport()
        {
            // Sends one tap analytics request per covered store. SetProducts receives the
            // cumulative rows after each answer, so the report refills as stores respond.
            GetFromEachStore<MenuItem>((companyId, locationId) => $"MenuItemAnalytics/{companyId}/{locationId}/Tap/{StartEpoch}/{EndEpoch}", SetProducts);
        }

        private void SetProducts(List<MenuItem> products)
        {
            // Filtering the whole cumulative list each time means earlier stores' items are
            // neither lost nor duplicated.
            _products = products.Where(p => p.MenuItemProductDetail?.Beverage != null).ToList();
            Classify();
        }

        private void SetStyles(Type styleType, IEnumerable<BeverageStyle> styles)
        {
            // An answer for a type no longer chosen is dropped.
            if (!StyledTypes.TryGetValue(SelectedBeverageType, out var styledType) || styledType.Item1 != styleType) return;

            _styles = styles.ToList();
            // Roots are styles whose ParentIds list is empty.
            TopLevelStyles = StyleTree(null);
            Classify();
        }

        private ObservableCollection<BeverageStyleTreeItem> StyleTree(string parentId)
        {
            // Recursive: each level takes the styles that list parentId among their ParentIds,
            // sorted by name. A style with two parents appears under both. Example: A has no
            // parents and B has parents [A], so the tree is A with child B.
            return new ObservableCollection<BeverageStyleTreeItem>(_styles
                .Where(s => parentId == null ? s.ParentIds != null && s.ParentIds.Count == 0 : s.ParentIds.Contains(parentId))
                .OrderBy(s => s.StyleName)
                .Select(s => new BeverageStyleTreeItem { BeverageStyleId = s.Id, BeverageStyleName = s.StyleName, ChildStyles = StyleTree(s.Id) }));
        }

        /// <summary>
        /// Types with styles get their own classifiers: by beverage within the type, or by style.
        /// TapNumber has no classifier.
        /// </summary>
        private IBeveragePerformanceClassifier CreateClassifier()
        {
            // styledType stays null for "" or an unstyled type. That selects the generic Beverage
            // classifier and no Style classifier.
            StyledTypes.TryGetValue(SelectedBeverageType, out var styledType);
            switch (AggregationLevel)
            {
                case AggregationLevels.Beverage:
                    return styledType != null ? styledType.Item2() : new BeveragePerformanceClassifier();
                case AggregationLevels.Producer:
                    return new ProducerPerformanceClassifier();
                case AggregationLevels.Distributor:
                    return new DistributorPerformanceClassifier();
                case AggregationLevels.Type:
                    return new BeverageTypePerformanceClassifier();
                case AggregationLevels.Style:
                    // Null when the type has no styles, so Classify produces an empty report.
                    return styledType?.Item3();
                case AggregationLevels.Category:
                    return new BeverageCategoryPerformanceClassifier();
                case AggregationLevels.Abv:
                    return new AbvPerformanceClassifier();
                default:
                    // Covers TapNumber and any other level, and Classify treats null as no rows.
                    return null;
            }
        }

        private void Classify()
        {
            // A new classifier each run, so no classifier state carries over between selections.
            _classifier = CreateClassifier();
            _unsortedReportItems = new List<ReportItem>();
            if (_classifier != null)
            {
                try
                {
                    // With every type chosen, the list is the distinct types among the fetched
                    // products. Otherwise it holds only the chosen type.
                    _classifier.SetBeverageTypeList(SelectedBeverageType == "" ? _products.Select(p => p.MenuItemProductDetail.BeverageType).Distinct() : new[] { SelectedBeverageType });
                    _classifier.SetStyleList(_styles);
                    _classifier.SetCategoryList(Categories);
                    // A null style or category is passed through to the classifier unchanged.
                    _unsortedReportItems = _classifier.ClassifyProducts(_products, SelectedStyle, SelectedCategory);
                }
                catch (Exception ex)
                {
                    // A failure leaves the rows empty and is logged instead of reaching the setter
                    // that triggered the run.
                    Log.Error("Error classifying the report's products", ex);
                }
            }
            // The old row's product list no longer matches the new rows, so it is cleared.
            SelectedProducts = new ObservableCollection<MenuItem>();
            SetReportDisplayMode();
        }

        /// <summary>
        /// Time on tap sorts ascending, every other measure descending.
        /// </summary>
        private void SetReportDisplayMode()
        {
            var measure = typeof(ReportItem).GetProperty(ReportMode);
            // The boxed property value is unboxed, so the measure must be exactly double.
            Func<ReportItem, double> value = r => (double)measure.GetValue(r);
            // Example: times on of 3, 1 and 2 hours sort to 1, 2, 3, while incomes of 3, 1 and 2
            // sort to 3, 2, 1.
            ReportItems = new ObservableCollection<ReportItem>(ReportMode == "AverageTimeOn" ? _unsortedReportItems.OrderBy(value) : _unsortedReportItems.OrderByDescending(value));
        }

        private void KegDetail()
        {
            var kegDetailModal = new AddKegToQueueWindow();
            // Sent before ShowDialog, which blocks until the window closes. Subscribers that
            // ignore kegs, such as the bottle removal model, drop it.
            _mediator.NotifyColleagues<MenuItem>("selectmenuitem", CurrentProduct);
            kegDetailModal.ShowDialog();
        }
    }
}
