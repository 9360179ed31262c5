/*
 * Lets a user try out a pricing formula script against sample beverage data. Mediator messages
 * supply the formula text and say whether it is a keg or a case formula. The user fills in
 * beverage and cost fields, and the calculate command runs the script in a Jint JavaScript engine
 * with those fields as globals, then reads back JSON lists of prices and optional prices. Cost per
 * ounce is derived for each price row from the keg or case inputs and is refreshed when a cost
 * input changes. A selected row can take over one of its optional prices through a dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Windows;
using log4net.Config;
using log4net;
using Jint;
using Newtonsoft.Json;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;
using ZalroDex.Common.Models;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Views;

namespace ZalroDex.Operation.ViewModels
{
    [ExportViewModel("EvaluatePricingFormulaViewModel")]
    public class EvaluatePricingFormulaViewModel : NotifyPropertyChangedBase
    {
        // ReSharper disable once InconsistentNaming
        private static readonly ILog Log = LogManager.GetLogger(typeof(EvaluatePricingFormulaViewModel));

        /// <summary>
        /// Kept for the life of the view model: registered in the constructor so the attributed
        /// sink methods receive messages, and used to push data to the glassware and optional-price
        /// dialogs.
        /// </summary>
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
        /// <summary>
        /// Optional price lists read from the script's optionalPrices value. A row with an empty Id
        /// uses the list at its own position in ItemPrices; a row with an Id uses every option with
        /// that Id across all lists. Null until a calculation reaches that step.
        /// </summary>
        private List<List<ItemPrice>> _optionalPrices;

        /// <summary>
        /// Script text from the usepricingformula message; CalculatePricing refuses to run while it
        /// is null or empty.
        /// </summary>
        private string _pricingFormula;
        private ObservableCollection<SupportedBeverageType> _supportedBeverageTypes;
        private SupportedBeverageType _selectedBeverageType;
        private bool _isKegPricingFormula;
        private string _beverageProducer;
        private string _beverageLocation;
        private string _beverageName;
        private string _beverageStyle;
        private string _wineType;
        private double _abv;
        private string _beverageCategory;
        private double _kegSize;
        private double _kegPrice;
        private string _kegType;
        private double _casePrice;
        private double _nbrPerCase;
        private string _containerType;
        private ObservableCollection<KegSize> _kegSizes;
        private ObservableCollection<string> _glassware;
        private ObservableCollection<ItemPrice> _itemPrices;
        private ItemPrice _currentItemPrice;
        private bool _priceOptionsAvailable;
        


        [ImportingConstructor]
        public EvaluatePricingFormulaViewModel(IMediator mediator)
        {
            // The relative file name is resolved against the process's current directory, not the
            // assembly folder.
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));

            _mediator = mediator;
            // Registration must come before any message is sent, or the formula and formula-type
            // messages are not delivered to this instance.
            _mediator.Register(this);

            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            CalculatePricingCommand = new DelegateCommand(CalculatePricing);
            GlasswareGalleryCommand = new DelegateCommand(GlasswareGallery);
            PriceOptionsCommand = new DelegateCommand(PriceOptions);

            KegTypes = new KegTypes();
            // Only keg sizes whose StoreType matches the current store location are offered, so
            // StoreLocation must be set before this view model is created.
            KegSizes = new ObservableCollection<KegSize>(new KegSizes().Where(ks => ks.StoreType == _currentLocalState.StoreLocation.StoreType));
            
            GetGlassware();
        }

        #region Public Properties

        public DelegateCommand CalculatePricingCommand { get; set; }
        public DelegateCommand GlasswareGalleryCommand { get; set; }
        public DelegateCommand PriceOptionsCommand { get; set; }

        public ObservableCollection<SupportedBeverageType> SupportedBeverageTypes
        {
            get { return _supportedBeverageTypes; }
            set
            {
                _supportedBeverageTypes = value;
                OnPropertyChanged(() => SupportedBeverageTypes);
            }
        }

        public SupportedBeverageType SelectedBeverageType
        {
            get { return _selectedBeverageType; }
            set
            {
                _selectedBeverageType = value;
                OnPropertyChanged(() => SelectedBeverageType);
            }
        }

        /// <summary>
        /// Picks which cost-per-ounce formula CalculateMargins and CalculatePricing use. Changing
        /// it does not refresh existing rows; their CostOz changes on the next cost edit or
        /// calculation.
        /// </summary>
        public bool IsKegPricingFormula
        {
            get { return _isKegPricingFormula; }
            set
            {
                _isKegPricingFormula = value;
                OnPropertyChanged(() => IsKegPricingFormula);
            }
        }

        public string BeverageProducer
        {
            get { return _beverageProducer; }
            set
            {
                _beverageProducer = value;
                OnPropertyChanged(() => BeverageProducer);
                // Each setter that calls CalculateMargins refreshes CostOz on every current row,
                // so edits show up without rerunning the script.
                CalculateMargins();
            }
        }

        public string BeverageLocation
        {
            get { return _beverageLocation; }
            set
            {
                _beverageLocation = value;
                OnPropertyChanged(() => BeverageLocation);
                CalculateMargins();
            }
        }

        public string BeverageName
        {
            get { return _beverageName; }
            set
            {
                _beverageName = value;
                OnPropertyChanged(() => BeverageName);
                CalculateMargins();
            }
        }

        public string BeverageStyle
        {
            get { return _beverageStyle; }
            set
            {
                _beverageStyle = value;
                OnPropertyChanged(() => BeverageStyle);
                CalculateMargins();
            }
        }

        /// <summary>
        /// The wine's type (as Wine.Type), given to the script as wineType for wine.
        /// </summary>
        public string WineType
        {
            get { return _wineType; }
            set
            {
                _wineType = value;
                OnPropertyChanged(() => WineType);
            }
        }

        public double Abv
        {
            get { return _abv; }
            set
            {
                _abv = value;
                OnPropertyChanged(() => Abv);
                CalculateMargins();
            }
        }

        public string BeverageCategory
        {
            get { return _beverageCategory; }
            set
            {
                _beverageCategory = value;
                OnPropertyChanged(() => BeverageCategory);
            }
        }

        public double KegSize
        {
            get { return _kegSize; }
            set
            {
                _kegSize = value;
                OnPropertyChanged(() => KegSize);
                CalculateMargins();
            }
        }

        public double KegPrice
        {
            get { return _kegPrice; }
            set
            {
                _kegPrice = value;
                OnPropertyChanged(() => KegPrice);
                CalculateMargins();
            }
        }

        public string KegType
        {
            get { return _kegType; }
            set
            {
                _kegType = value;
                OnPropertyChanged(() => KegType);
            }
        }

        public double CasePrice
        {
            get { return _casePrice; }
            set
            {
                _casePrice = value;
                OnPropertyChanged(() => CasePrice);
                CalculateMargins();
            }
        }

        public double NbrPerCase
        {
            get { return _nbrPerCase; }
            set
            {
                _nbrPerCase = value;
                OnPropertyChanged(() => NbrPerCase);
                CalculateMargins();
            }
        }

        public string ContainerType
        {
            get { return _containerType; }
            set
            {
                _containerType = value;
                OnPropertyChanged(() => ContainerType);
            }
        }

        public KegTypes KegTypes { get; private set; }

        public ObservableCollection<KegSize> KegSizes
        {
            get { return _kegSizes; }
            set
            {
                _kegSizes = value;
                OnPropertyChanged(() => KegSizes);
            }
        }

        public ObservableCollection<string> Glassware
        {
            get { return _glassware; }
            set
            {
                _glassware = value;
                OnPropertyChanged(() => Glassware);
            }
        }

        public ObservableCollection<ItemPrice> ItemPrices
        {
            get { return _itemPrices; }
            set
            {
                _itemPrices = value;
                OnPropertyChanged(() => ItemPrices);
            }
        }

        public ItemPrice CurrentItemPrice
        {
            get { return _currentItemPrice; }
            set
            {
                _currentItemPrice = value;
                OnPropertyChanged(() => CurrentItemPrice);

                // IndexOf returns -1 for a null selection or a row not in the list, which makes
                // the result false before the option lists are touched.
                var index = ItemPrices.IndexOf(CurrentItemPrice);

                // Options exist when the row is in the list and, for an Id row, some option
                // anywhere shares its Id, or, for a row without an Id, a list exists at its
                // position and is not empty. For example, with three option lists and an Id-less
                // row at index 3, the count check fails and the indexer is never reached.
                PriceOptionsAvailable = index >= 0 && _optionalPrices != null && (_optionalPrices.Count > index || !string.IsNullOrEmpty(CurrentItemPrice.Id)) &&
                                        (!string.IsNullOrEmpty(CurrentItemPrice.Id)
                                            ? _optionalPrices.SelectMany(op => op).Where(op => op.Id == CurrentItemPrice.Id).ToList()
                                            : _optionalPrices[index]).Any();
            }
        }

        public bool PriceOptionsAvailable
        {
            get { return _priceOptionsAvailable; }
            set
            {
                _priceOptionsAvailable = value;
                OnPropertyChanged(() => PriceOptionsAvailable);
            }
        }
        #endregion

        #region Mediator Messages

        [MediatorMessageSinkAttribute("usepricingformulatype", ParameterType = typeof(string))]
        public void PricingFormulaType(string pricingFormulaType)
        {
            // Only the exact, case-sensitive text "Kegs" selects keg mode; any other value means
            // case pricing.
            IsKegPricingFormula = (pricingFormulaType == "Kegs");
        }
        [MediatorMessageSinkAttribute("usepricingformula", ParameterType = typeof(string))]
        public void UsePricingFormula(string pricingFormula)
        {
            // Beverage types that are neither on tap nor in bottles are dropped. With no
            // configured types, a single Beer type supporting both is used instead.
            if (_currentLocalState.StoreLocation.SupportedBeverageTypes != null)
            {
                SupportedBeverageTypes =
                    new ObservableCollection<SupportedBeverageType>(
                        _currentLocalState.StoreLocation.SupportedBeverageTypes.Where(
                            sb => sb.OnTap || sb.InBottles));
            }
            else
            {
                SupportedBeverageTypes = new ObservableCollection<SupportedBeverageType>()
                {
                    new SupportedBeverageType()
                    {
                        BeverageType = "Beer",
                        OnTap = true,
                        InBottles = true,
                    }
                };
            }

            // A lone type is selected automatically; with several, the user must choose, and the
            // script sees Beer until one is picked.
            if (SupportedBeverageTypes.Count == 1)
            {
                SelectedBeverageType = SupportedBeverageTypes.First();
            }

            // An existing category is kept, so a second formula message does not overwrite the
            // user's choice. If no category is marked default, this leaves it null.
            if (string.IsNullOrEmpty(BeverageCategory))
                BeverageCategory = _currentLocalState.BeverageCategories.FirstOrDefault(bc => bc.IsDefault)?.CategoryName;
            _pricingFormula = pricingFormula;
        }

        #endregion

        #region Private Methods
        private void CalculateMargins()
        {
            if (ItemPrices != null)
            {
                foreach (var itemPrice in ItemPrices)
                {
                    // A FractionalQuantity of zero or less counts as 1. Keg cost is KegPrice /
                    // KegSize, e.g. 150 / 1984 ≈ 0.0756, and ignores the row's size. Case cost is
                    // CasePrice / (NbrPerCase × DisplaySize) × fraction, e.g. 24 / (24 × 12) × 1 ≈
                    // 0.0833. A zero size or count gives NaN rather than a division by zero.
                    var fractionalQuantity = (itemPrice.FractionalQuantity > 0) ? itemPrice.FractionalQuantity : 1;
                    itemPrice.CostOz = IsKegPricingFormula
                        ? KegSize > 0 ? KegPrice / KegSize : double.NaN
                        : NbrPerCase > 0 ? CasePrice / (NbrPerCase * itemPrice.DisplaySize) * fractionalQuantity : double.NaN;
                }
            }
        }
        private void CalculatePricing()
        {
            // Validation order matters: the check for the active mode runs first, then the
            // formula's presence, and the script runs only when all pass.
            if (KegSize < 1 & IsKegPricingFormula)
            {
                MessageBox.Show("A Keg Price and a Size need to be selected before calculating pricing is possible.");
            }
            else if (NbrPerCase < 1 & !IsKegPricingFormula)
            {
                MessageBox.Show("A Case Price and a Number per Case need to be selected before calculating pricing is possible.");
            }
            else if (string.IsNullOrEmpty(_pricingFormula))
            {
                MessageBox.Show("A Pricing Formula needs to be created.");
            }
            else
            {
                try
                {
                    // A new engine per run, so globals set by a previous script do not carry over.
                    var engine = new Engine();
                    engine.SetValue("beverageType",
                        (SelectedBeverageType != null) ? SelectedBeverageType.BeverageType : "Beer");
                    engine.SetValue("beverageName", BeverageName);
                    engine.SetValue("beverageProducer", BeverageProducer);
                    engine.SetValue("beverageLocation", BeverageLocation ?? "");
                    engine.SetValue("beverageStyle", BeverageStyle);
                    engine.SetValue("beverageCategory", BeverageCategory);
                    engine.SetValue("kegPrice", KegPrice);
                    // The script sees KegSize under the name totalOunces.
                    engine.SetValue("totalOunces", KegSize);
                    engine.SetValue("kegType", KegType);
                    engine.SetValue("casePrice", CasePrice);
                    engine.SetValue("nbrPerCase", NbrPerCase);
                    engine.SetValue("containerType", ContainerType);
                    engine.SetValue("abv", Abv);

                    // wineType is defined only for wine. In JavaScript, reading an undeclared name
                    // throws, so a formula that reads it for other types must test it with typeof
                    // first.
                    if (SelectedBeverageType != null && SelectedBeverageType.BeverageType == "Wine")
                        engine.SetValue("wineType", WineType ?? "");

                    engine.Execute(_pricingFormula);

                    // The script must leave its result in a global named prices; its string form
                    // is parsed as JSON into ItemPrice objects.
                    var pricesStr = Convert.ToString(engine.GetValue("prices"));
                    var prices = JsonConvert.DeserializeObject<List<ItemPrice>>(pricesStr);
                    // CostOz is computed here rather than taken from the script, using the same
                    // formula as CalculateMargins.
                    foreach (var price in prices)
                    {
                        var fractionalQuantity = (price.FractionalQuantity > 0) ? price.FractionalQuantity : 1;
                        price.CostOz = IsKegPricingFormula
                            ? KegSize > 0 ? KegPrice / KegSize : double.NaN
                            : NbrPerCase > 0 ? CasePrice / (NbrPerCase * price.DisplaySize) * fractionalQuantity : double.NaN;
                    }
                    // Replacing the whole collection, not its contents, raises one change
                    // notification for the grid.
                    ItemPrices = new ObservableCollection<ItemPrice>(prices);

                    var opPricesStr = Convert.ToString(engine.GetValue("optionalPrices"));
                    _optionalPrices = JsonConvert.DeserializeObject<List<List<ItemPrice>>>(opPricesStr);
                }
                catch (Exception ex)
                {
                    // Script syntax errors, runtime errors and JSON parse errors all end here and
                    // are shown with the full exception text.
                    MessageBox.Show("Error in Pricing Formula: " + ex);
                }
            }
        }

        private void GlasswareGallery()
        {
            var glasswareGallery = new GlasswareGalleryWindow();
            // The window is created before the message is sent, and ShowDialog blocks until it
            // closes.
            _mediator.NotifyColleagues("selectglassware");
            var result = glasswareGallery.ShowDialog();
            // ShowDialog returns a nullable bool; glassware is reloaded only on an explicit true,
            // so closing the window any other way keeps the current list.
            if (result == true)
            {
                GetGlassware();
            }
        }

        private void PriceOptions()
        {
            var index = ItemPrices.IndexOf(CurrentItemPrice);
            // Chooses options the same way as PriceOptionsAvailable: by matching Id across all
            // lists, or by the row's position when it has no Id.
            var itemPrice = !string.IsNullOrEmpty(CurrentItemPrice.Id)
                ? _optionalPrices.SelectMany(op => op).Where(op => op.Id == CurrentItemPrice.Id).ToList()
                : _optionalPrices[index];

            // Options get CostOz from the current cost inputs before the dialog shows them, since
            // the script does not supply it.
            foreach (var price in itemPrice)
            {
                var fractionalQuantity = (price.FractionalQuantity > 0) ? price.FractionalQuantity : 1;
                price.CostOz = IsKegPricingFormula
                    ? KegSize > 0 ? KegPrice / KegSize : double.NaN
                    : NbrPerCase > 0 ? CasePrice / (NbrPerCase * price.DisplaySize) * fractionalQuantity : double.NaN;
            }

            var optPricesWindow = new OptionalPricesWindow();
            // The chosen option list goes out as the message payload, and the modal window is
            // shown afterwards.
            _mediator.NotifyColleagues("selectoptionalrpices", itemPrice);
            optPricesWindow.ShowDialog();
        }

        [MediatorMessageSinkAttribute("updateoptionalprice", ParameterType = typeof(ItemPrice))]
        public void SelectPriceOption(ItemPrice itemPrice)
        {
            CurrentItemPrice.DisplayName = itemPrice.DisplayName;
            CurrentItemPrice.DisplayOnMenu = itemPrice.DisplayOnMenu;
            CurrentItemPrice.DisplayOnMobile = itemPrice.DisplayOnMobile;
            CurrentItemPrice.DisplaySize = itemPrice.DisplaySize;
            CurrentItemPrice.EmployeePrice = itemPrice.EmployeePrice;
            CurrentItemPrice.Glassware = itemPrice.Glassware;
            CurrentItemPrice.Size = itemPrice.Size;
            CurrentItemPrice.Price = itemPrice.Price;
            CurrentItemPrice.PosModifier = itemPrice.PosModifier;
            CurrentItemPrice.CanToGo = itemPrice.CanToGo;
            CurrentItemPrice.Deactivated = itemPrice.Deactivated;
            CurrentItemPrice.Quantity = itemPrice.Quantity;
            CurrentItemPrice.FractionalQuantity = itemPrice.FractionalQuantity;

            // Replacing the row with itself redraws it in the grid; the selection is kept.
            var selectedPrice = CurrentItemPrice;
            ItemPrices[ItemPrices.IndexOf(selectedPrice)] = selectedPrice;
            // Reassigning runs the setter again, which recomputes PriceOptionsAvailable for the
            // updated row.
            CurrentItemPrice = selectedPrice;
        }

        #endregion

        #region Private Methods
        private void GetGlassware()
        {
            // The exclusion file sits in a folder under the machine-wide common application data
            // path, so it is shared by all users of the machine.
            var dpRootFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"SelnoNia\Operations");

            var unusedGlasses = new List<string>();
            var unusedGlassFile = Path.Combine(dpRootFolder, "UnusedGlassware");
            // With no file, nothing is excluded and every glass from local state is offered.
            if (File.Exists(unusedGlassFile))
            {
                using (TextReader textReader = new StreamReader(unusedGlassFile))
                {
                    var xmlSerializer = new XmlSerializer(typeof(List<string>));
                    // The file holds an XML-serialized list of strings; each glass name in it is
                    // hidden from the list.
                    unusedGlasses = (List<string>)xmlSerializer.Deserialize(textReader);
                }
            }

            // Matching is by exact, case-sensitive string equality, and the order from local state
            // is kept.
            Glassware = new ObservableCollection<string>(_currentLocalState.Glassware.Where(g => !unusedGlasses.Contains(g)));
        }
        #endregion
    }
}
