/*
 * Lets the user pick one of several optional prices for a pour. A "selectoptionalrpices" message
 * supplies the list, the view binds the chosen entry to CurrentItemPrice, and
 * SelectOptionalPriceCommand broadcasts that entry as "updateoptionalprice".
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using ZalroDex.Common.Models;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;
using log4net;
using System.Collections.ObjectModel;
using System.IO;

namespace ZalroDex.Operation.ViewModels
{
    [ExportViewModel("OptionalPricesViewModel")]
    public class OptionalPricesViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(OptionalPricesViewModel));

        private readonly IMediator _mediator;
        private ObservableCollection<ItemPrice> _optionalPricesForPour;
        private ItemPrice _currentItemPrice;

        [ImportingConstructor]
        public OptionalPricesViewModel(IMediator mediator)
        {
            log4net.Config.XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
            _mediator = mediator;
            // Registration is required for GetPriceOptions to receive its message.
            _mediator.Register(this);
            SelectOptionalPriceCommand = new DelegateCommand(SelectOptionalPrice);
        }

        #region Notify Properties

        public ObservableCollection<ItemPrice> OptionalPricesForPour
        {
            get { return _optionalPricesForPour; }
            set {
                _optionalPricesForPour = value;
                OnPropertyChanged(()=>OptionalPricesForPour);
            }
        }

        public ItemPrice CurrentItemPrice
        {
            get { return _currentItemPrice; }
            set
            {
                _currentItemPrice = value;
                OnPropertyChanged(()=>CurrentItemPrice);
            }
        }

        #endregion

        #region Mediator Subscribers

        [MediatorMessageSink("selectoptionalrpices", ParameterType = typeof(List<ItemPrice>))]
        public void GetPriceOptions(List<ItemPrice> optionalPrices)
        {
            // The received list is copied into a new collection, so later changes to the sender's
            // list are not seen here; a null list makes the constructor throw
            // ArgumentNullException.
            OptionalPricesForPour = new ObservableCollection<ItemPrice>(optionalPrices);
        }
        #endregion

        #region Command Properties

        public DelegateCommand SelectOptionalPriceCommand { get; set; }
        #endregion

        #region Command Methods
        public void SelectOptionalPrice()
        {
            // Sends CurrentItemPrice as it stands, which is null if nothing has been selected.
            _mediator.NotifyColleagues("updateoptionalprice", CurrentItemPrice);
        }
        #endregion
    }
}
