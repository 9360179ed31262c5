/*
 * Lets a user turn an order item's placeholder into a beverage of a chosen type and producer, then
 * sends the updated order item back through the mediator. A "selectorderitem" message supplies the
 * order item and, if its detail is a placeholder, preselects the placeholder's type and producer.
 * Choosing a type relabels the producer fields, clears the producer state and asks
 * BeverageProducerFactory for that type's producers. The producers come back through a callback
 * that sorts them, can restore a selection, and closes any open producer editor. The editor window
 * opens modally after the producer list and a producer are sent through the mediator, and an
 * "updatebeverageproducer" message triggers a refetch that reselects the producer. Saving builds a
 * type-specific beverage from the producer and description, copies year, price and deposit, and
 * sends "updateorderitem".
 */
using ZalroDex.Common;
using log4net;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.ViewModelLocator;
using ZalroDex.Services.ServiceInterfaces;
using System.Windows;

using ZalroDex.Common.Models;
using ZalroDex.Common.Models.BeerModels;
using ZalroDex.Common.Models.CiderModels;
using ZalroDex.Common.Models.WineModels;
using ZalroDex.Common.Models.MeadModels;
using ZalroDex.Common.Models.HardSeltzerModels;
using ZalroDex.Common.Models.SoftDrinkModels;
using ZalroDex.Common.Models.CBDBeverageModels;
using ZalroDex.Common.Models.KombuchaModels;
using ZalroDex.Common.Models.OliveOilModels;
using ZalroDex.Common.Models.BalsamicVinegarModels;
using ZalroDex.Common.Models.SakeModels;
using ZalroDex.Common.Models.CoffeeModels;
using CoffeeModels = ZalroDex.Common.Models.CoffeeModels;
using ZalroDex.Operation.LocalState;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using ZalroDex.Operation.Utilities;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace ZalroDex.Operation.ViewModels
{
    [ExportViewModel("AddOrderPlaceholderViewModel")]
    public class AddOrderPlaceholderViewModel : NotifyPropertyChangedBase
    {
        #region Fields
        
        /// <summary>
        /// Used only by SavePlaceholder's catch block to record failures while updating the order
        /// item.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(AddOrderPlaceholderViewModel));
        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
        /// <summary>
        /// SelectedBeverageType's setter searches this by TypeName to build the producer and
        /// product-name label text.
        /// </summary>
        private readonly BeverageTypes _beverageTypes = new BeverageTypes();
        /// <summary>
        /// Holds the editor window last opened by NewBeverageProducer or EditBeverageProducer, so
        /// SetBeverageProducers can close it once a refreshed producer list arrives.
        /// </summary>
        private Window _beverageProducerWindow;
        private List<int> _years;
        private OrderItem _orderItem;
        private ObservableCollection<SupportedBeverageType> _supportedBeverageTypes;
        private SupportedBeverageType _selectedBeverageType;
        private OrderItemPlaceholder _orderItemPlaceholder;
        private BeverageProducer _selectedBeverageProducer;
        /// <summary>
        /// Assigned by SavePlaceholder's switch for the listed type names, then attached to the
        /// placeholder as its beverage.
        /// </summary>
        private Beverage _selectedBeverage;
        private string _producerLabel;
        private string _productNameLabel;
        private int _year;
        private bool _beverageProducerSelected;
        private bool _beverageSelected;
        private ObservableCollection<BeverageProducer> _beverageProducers;
        private bool _addMode;
        private bool _closeWindow;
        #endregion Fields

        #region Constructor

        [ImportingConstructor]
        public AddOrderPlaceholderViewModel(IMediator mediator, IDashboardService dashboardService)
        {
            // Loads the log4net configuration from the named file next to the executable each time
            // an instance is created.
            log4net.Config.XmlConfigurator.Configure(new System.IO.FileInfo("ZalroDex.Operation.exe.log4net"));

            _dashboardService = dashboardService;
            // Puts the shared dashboard service into admin mode as soon as this view model is
            // built.
            _dashboardService.IsAdminMode = true;
            _mediator = mediator;
            // Registration lets the mediator route "selectorderitem" and "updatebeverageproducer"
            // messages to the methods marked with MediatorMessageSink below.
            _mediator.Register(this);
            var objVal = CurrentLocalState.GetCurrentLocalState(); // the current state of the storelocation
            _currentLocalState = objVal;

            NewBeverageProducerCommand = new DelegateCommand(NewBeverageProducer);
            EditBeverageProducerCommand = new DelegateCommand(EditBeverageProducer);
            SaveCommand = new DelegateCommand(SavePlaceholder);

            // Holds the current year and the ten years before it, newest first. If the current
            // year is Y, the list runs Y, Y-1, down to Y-10, which is eleven entries. The current
            // year is preselected.
            Years = new List<int>();
            for (var i = 0; i <= 10; i++)
            {
                Years.Add(DateTime.Now.Year - i);
            }
            Year = DateTime.Now.Year;

            // When the store location lists no supported types, the picker falls back to a single
            // bottled "Beer" entry, so it still offers a choice.
            if (_currentLocalState.StoreLocation.SupportedBeverageTypes != null)
            {
                SupportedBeverageTypes = new ObservableCollection<SupportedBeverageType>(_currentLocalState.StoreLocation.SupportedBeverageTypes);
            }
            else
            {
                SupportedBeverageTypes = new ObservableCollection<SupportedBeverageType>
                {
                    new SupportedBeverageType { BeverageType = "Beer", InBottles = true}
                };
            }
        }
        #endregion Constructor

        #region Properties
        public DelegateCommand NewBeverageProducerCommand { get; set; }

        public DelegateCommand EditBeverageProducerCommand { get; set; }

        public DelegateCommand SaveCommand { get; set; }      

        public OrderItem OrderItem
        {
            get { return _orderItem; }
            set
            {
                _orderItem = value;
                OnPropertyChanged(() => OrderItem);
            }
        }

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

                // Labels come from the matching type entry. For a hypothetical entry with
                // ProducerName "Brewery" and TypeName "Beer", they read "Brewery:" and "Beer
                // Name:". When nothing matches, the labels keep their previous text.
                if (_beverageTypes != null && _selectedBeverageType != null)
                {
                    var beverageType = _beverageTypes.FirstOrDefault(b => b.TypeName == _selectedBeverageType.BeverageType);
                    if (beverageType != null)
                    {
                        ProducerLabel = beverageType.ProducerName + ":";
                        ProductNameLabel = beverageType.TypeName + " Name:";
                    }
                }

                // Any type change, including a change to null, drops the producer selection and
                // list, because producers belong to one type.
                SelectedBeverageProducer = null;
                BeverageProducers = null;
                BeverageProducerSelected = false;

                // Fetches without reselecting, since any earlier producer belonged to the previous
                // type.
                if (_selectedBeverageType != null)
                {
                    GetBeverageProducers(false);
                }
            }
        }

        public OrderItemPlaceholder OrderItemPlaceholder
        {
            get { return _orderItemPlaceholder; }
            set
            {
                _orderItemPlaceholder = value;
                OnPropertyChanged(() => OrderItemPlaceholder);
            }
        }

        public BeverageProducer SelectedBeverageProducer
        {
            get { return _selectedBeverageProducer; }
            set
            {
                _selectedBeverageProducer = value;
                OnPropertyChanged(() => SelectedBeverageProducer);
                // Producer editing is enabled only for a chosen producer that is not locked for
                // editing.
                BeverageProducerSelected = _selectedBeverageProducer != null && !_selectedBeverageProducer.LockedForEditing;
            }
        }

        public string ProducerLabel
        {
            get { return _producerLabel; }
            set
            {
                _producerLabel = value;
                OnPropertyChanged(() => ProducerLabel);
            }
        }

        public string ProductNameLabel
        {
            get { return _productNameLabel; }
            set
            {
                _productNameLabel = value;
                OnPropertyChanged(() => ProductNameLabel);
            }
        }

        public int Year
        {
            get { return _year; }
            set
            {
                _year = value;
                OnPropertyChanged(() => Year);
            }
        }

        public bool BeverageProducerSelected
        {
            get { return _beverageProducerSelected; }
            set
            {
                _beverageProducerSelected = value;
                OnPropertyChanged(() => BeverageProducerSelected);
            }
        }

        public bool BeverageSelected
        {
            get { return _beverageSelected; }
            set
            {
                _beverageSelected = value;
                OnPropertyChanged(() => BeverageSelected);
            }
        }

        public ObservableCollection<BeverageProducer> BeverageProducers
        {
            get { return _beverageProducers; }
            set
            {
                _beverageProducers = value;
                OnPropertyChanged(() => BeverageProducers);
            }
        }

        public List<int> Years
        {
            get { return _years; }
            set
            {
                _years = value;
                OnPropertyChanged(() => Years);
            }
        }

        public bool AddMode
        {
            get { return _addMode; }
            set
            {
                _addMode = value;
                OnPropertyChanged(() => AddMode);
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
        #endregion Properties

        #region Methods

        /// <summary>
        /// The type must be set before the producer, because the type setter clears the producer
        /// and starts a fetch. The producer assigned afterwards survives, because a fetch called
        /// with false does not touch the selection. A type missing from SupportedBeverageTypes
        /// selects null, yet the producer is still set.
        /// </summary>
        private void GotoPlaceholder(OrderItemPlaceholder orderItemPlaceholder)
        {
            OrderItemPlaceholder = orderItemPlaceholder;
            // A placeholder with no beverage yet keeps whatever type is currently selected and
            // only clears the producer.
            if (OrderItemPlaceholder.Beverage != null)
            {
                SelectedBeverageType = SupportedBeverageTypes.FirstOrDefault(sbt => sbt.BeverageType == OrderItemPlaceholder.BeverageType);
                SelectedBeverageProducer = OrderItemPlaceholder.Beverage.BeverageProducer;
            }
            else
            {
                SelectedBeverageProducer = null;
            }
        }

        /// <summary>
        /// Handles "selectorderitem". Items whose detail is not a placeholder are ignored, so
        /// OrderItem keeps its earlier value.
        /// </summary>
        [MediatorMessageSink("selectorderitem", ParameterType = typeof(OrderItem))]
        public void GotoOrderItem(OrderItem orderItem)
        {
            if (orderItem.MenuItemProductDetail is OrderItemPlaceholder)
            {
                OrderItem = orderItem;
                OrderItemPlaceholder = (OrderItemPlaceholder)orderItem.MenuItemProductDetail;
                GotoPlaceholder(OrderItemPlaceholder);
            }
        }

        private void GetBeverageProducers(bool updateBeverageProducer)
        {
            // SelectedBeverageType must be non-null. A type with no producer list starts no fetch,
            // so BeverageProducers stays null.
            BeverageProducerFactory.GetBeverageProducers(_dashboardService, SelectedBeverageType.BeverageType,
                beverageProducers => SetBeverageProducers(beverageProducers, updateBeverageProducer));
        }

        /// <summary>
        /// Receives the fetched producers. When updateBeverageProducer is set, it restores the
        /// producer stored by BeverageProducerUpdated. A producer with an Id is kept as the same
        /// object, and setting it again recomputes BeverageProducerSelected. A producer without an
        /// Id is matched by name in the new list. If no name matches, the field keeps the passed
        /// object without a change notification.
        /// </summary>
        private void SetBeverageProducers(IEnumerable<BeverageProducer> beverageProducers, bool updateBeverageProducer)
        {
            // OrderBy is stable, so producers with equal names keep their fetched order.
            // LastOrDefault below then takes the last fetched producer among those equal names.
            BeverageProducers = new ObservableCollection<BeverageProducer>(beverageProducers.OrderBy(b => b.ProducerName));
            if (updateBeverageProducer && _selectedBeverageProducer != null)
            {
                if (_selectedBeverageProducer.Id != null)
                {
                    SelectedBeverageProducer = _selectedBeverageProducer;
                }
                else
                {
                    var s = BeverageProducers.LastOrDefault(x => x.ProducerName == _selectedBeverageProducer.ProducerName);
                    if (s != null)
                    {
                        SelectedBeverageProducer = s;
                    }
                }
            }
            // Closing here ends the editor's dialog once the refreshed list is in place after a
            // producer update.
            if (_beverageProducerWindow != null && _beverageProducerWindow.IsVisible)
            {
                _beverageProducerWindow.Close();
            }
        }

        /// <summary>
        /// Returns early with no type selected. Otherwise OrderItemPlaceholder must be non-null,
        /// since it is written to directly. Each case casts SelectedBeverageProducer to that type's
        /// producer class, so the producer must belong to that class. A null producer becomes a new
        /// one named "Unknown".
        /// </summary>
        public void SavePlaceholder()
        {
            if (SelectedBeverageType == null)
            {
                return;
            }
            OrderItemPlaceholder.BeverageType = SelectedBeverageType.BeverageType;
            // Case labels must equal the BeverageType strings exactly, spaces included, for
            // example "Hard Seltzer" and "Balsamic Vinegar".
            switch (SelectedBeverageType.BeverageType)
            {
                case "Beer":
                    _selectedBeverage = new Beer
                    {
                        Brewery = (Brewery)SelectedBeverageProducer ?? new Brewery { BreweryName = "Unknown" },
                        BeerName = OrderItemPlaceholder.Description
                    };
                    break;
                case "Cider":
                    _selectedBeverage = new Cider
                    {
                        Cidery = (Cidery)SelectedBeverageProducer ?? new Cidery { CideryName = "Unknown" },
                        CiderName = OrderItemPlaceholder.Description
                    };
                    break;
                case "Mead":
                    _selectedBeverage = new Mead
                    {
                        Meadery = (Meadery)SelectedBeverageProducer ?? new Meadery { MeaderyName = "Unknown" },
                        MeadName = OrderItemPlaceholder.Description
                    };
                    break;
                case "Hard Seltzer":
                    _selectedBeverage = new HardSeltzer
                    {
                        HardSeltzerMaker = (HardSeltzerMaker)SelectedBeverageProducer ?? new HardSeltzerMaker { HardSeltzerMakerName = "Unknown" },
                        HardSeltzerName = OrderItemPlaceholder.Description
                    };
                    break;
                case "Soft Drink":
                    _selectedBeverage = new SoftDrink
                    {
                        SoftDrinkMaker = (SoftDrinkMaker)SelectedBeverageProducer ?? new SoftDrinkMaker { SoftDrinkMakerName = "Unknown" },
                        SoftDrinkName = OrderItemPlaceholder.Description
                    };
                    break;
                case "CBD Beverage":
                    _selectedBeverage = new CBDBeverage
                    {
                        CBDBeverageMaker = (CBDBeverageMaker)SelectedBeverageProducer ?? new CBDBeverageMaker { CBDBeverageMakerName = "Unknown" },
                        CBDBeverageName = OrderItemPlaceholder.Description
                    };
                    break;
                case "Wine":
                    _selectedBeverage = new Wine
                    {
                        Winery = (Winery)SelectedBeverageProducer ?? new Winery { WineryName = "Unknown" },
                        WineName = OrderItemPlaceholder.Description
                    };
                    break;
                case "Kombucha":
                    _selectedBeverage = new Kombucha
                    {
                        KombuchaMaker = (KombuchaMaker)SelectedBeverageProducer ?? new KombuchaMaker { KombuchaMakerName = "Unknown" },
                        KombuchaName = OrderItemPlaceholder.Description
                    };
                    break;
                case "Sake":
                    _selectedBeverage = new Sake
                    {
                        Kura = (Kura)SelectedBeverageProducer ?? new Kura { KuraName = "Unknown" },
                        SakeName = OrderItemPlaceholder.Description
                    };
                    break;
                case "Coffee":
                    _selectedBeverage = new Coffee
                    {
                        CoffeeProducer = (CoffeeModels.CoffeeProducer)SelectedBeverageProducer ?? new CoffeeModels.CoffeeProducer { CoffeeProducerName = "Unknown" },
                        CoffeeName = OrderItemPlaceholder.Description
                    };
                    break;
                case "Olive Oil":
                    _selectedBeverage = new OliveOil
                    {
                        OliveOilMaker = (OliveOilMaker)SelectedBeverageProducer ?? new OliveOilMaker { OliveOilMakerName = "Unknown" },
                        OliveOilName = OrderItemPlaceholder.Description
                    };
                    break;
                case "Balsamic Vinegar":
                    _selectedBeverage = new BalsamicVinegar
                    {
                        BalsamicVinegarMaker = (BalsamicVinegarMaker)SelectedBeverageProducer ?? new BalsamicVinegarMaker { BalsamicVinegarMakerName = "Unknown" },
                        BalsamicVinegarName = OrderItemPlaceholder.Description
                    };
                    break;
            }

            // The beverage's names read BeverageProducer, which the editors' new beverages carry
            // beside their type's own producer property.
            if (_selectedBeverage != null)
            {
                // With no producer chosen, a new factory producer for the type is placed on
                // BeverageProducer, while the type's own producer property holds the "Unknown" one
                // built above.
                _selectedBeverage.BeverageProducer = SelectedBeverageProducer ?? BeverageProducerFactory.BeverageProducer(SelectedBeverageType.BeverageType);
            }
            OrderItemPlaceholder.Beverage = _selectedBeverage;
            // The order's Item column shows the placeholder under this name.
            OrderItemPlaceholder.FullBeverageName = OrderItemPlaceholder.Description;

            // The placeholder is stamped with the selected year.
            OrderItemPlaceholder.Year = Year;
            // Without an order item, the placeholder is still updated, but nothing is sent and the
            // window stays open.
            if (OrderItem != null)
            {
                try
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    // A missing price or deposit becomes zero on the order item. For example, a
                    // null Price with a Deposit of 0.10 gives a Price of 0 and a Deposit of 0.10.
                    OrderItem.Price = OrderItemPlaceholder.Price ?? 0;
                    OrderItem.Deposit = OrderItemPlaceholder.Deposit ?? 0;
                    _mediator.NotifyColleagues("updateorderitem", OrderItem);
                    // Setting the flag true and then false at once raises two change
                    // notifications. A binding that reacts to true can close the window, and the
                    // flag is back to false for the next save.
                    CloseWindow = true;
                    CloseWindow = false;
                }
                catch (Exception exception)
                {
                    Log.Error("Error Adding Placeholder to Order", exception);
                    MessageBox.Show("Error Adding Placeholder to Order: " + exception.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                finally
                {
                    Mouse.OverrideCursor = null;
                }
            }
        }

        /// <summary>
        /// Requires a loaded producer list and a selected type. It creates a producer stamped with
        /// the current user and the current time. The list is sent first, then the producer on a
        /// type-specific channel such as "selectbeverageproducerBeer". ShowDialog comes last and
        /// blocks until the window closes.
        /// </summary>
        public void NewBeverageProducer()
        {
            if (_beverageProducers == null)
            {
                return;
            }
            // Types with no producer editor ("Custom", "Olive Oil", "Balsamic Vinegar") open nothing.
            _beverageProducerWindow = EditWindowFactory.BeverageProducerEditWindow(SelectedBeverageType.BeverageType);
            if (_beverageProducerWindow == null) return;
            var beverageProducer = BeverageProducerFactory.BeverageProducer(SelectedBeverageType.BeverageType);
            beverageProducer.AddedBy = _currentLocalState.CurrentUser.DisplayName;
            beverageProducer.AddedById = _currentLocalState.CurrentUser.Id;
            beverageProducer.DateAdded = DateTime.Now;
            // This sends a copy of the current producer list. The list must already be loaded,
            // otherwise nothing is opened.
            _mediator.NotifyColleagues("selectbeverageproducerlist", _beverageProducers.ToList());
            _mediator.NotifyColleagues("selectbeverageproducer" + SelectedBeverageType.BeverageType, beverageProducer);
            _beverageProducerWindow.ShowDialog();
        }

        /// <summary>
        /// Follows the same order as NewBeverageProducer but sends the selected producer, which may
        /// be null when none is chosen.
        /// </summary>
        public void EditBeverageProducer()
        {
            if (_beverageProducers == null)
            {
                return;
            }
            _beverageProducerWindow = EditWindowFactory.BeverageProducerEditWindow(SelectedBeverageType.BeverageType);
            if (_beverageProducerWindow == null) return;
            _mediator.NotifyColleagues("selectbeverageproducerlist", _beverageProducers.ToList());
            _mediator.NotifyColleagues("selectbeverageproducer" + SelectedBeverageType.BeverageType, SelectedBeverageProducer);

            _beverageProducerWindow.ShowDialog();
        }

        /// <summary>
        /// Handles "updatebeverageproducer". Writing the field directly skips the setter, so no
        /// notification fires and BeverageProducerSelected keeps its old value until
        /// SetBeverageProducers reselects. A type must be selected, because GetBeverageProducers
        /// reads it.
        /// </summary>
        [MediatorMessageSink("updatebeverageproducer", ParameterType = typeof(BeverageProducer))]
        public void BeverageProducerUpdated(BeverageProducer beverageProducer)
        {
            _selectedBeverageProducer = beverageProducer;
            GetBeverageProducers(true);
        }
        #endregion Methods
    }
}
