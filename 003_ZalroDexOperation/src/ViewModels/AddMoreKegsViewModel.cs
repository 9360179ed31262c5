using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Windows;
using System.Windows.Input;
using ZalroDex.Common.Models;
using ZalroDex.Operation.LocalState;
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
    /// Adds more kegs of an on-deck beverage to the queue. The queued keg arrives through the
    /// "selectmenuitem" message; OK posts NumberToAdd copies of it as new queue entries.
    /// </summary>
    [ExportViewModel("AddMoreKegsViewModel")]
    public class AddMoreKegsViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(AddMoreKegsViewModel));

        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
        private int _numberToAdd;
        private MenuItem _menuItem;
        private bool _closeWindow;

        [ImportingConstructor]
        public AddMoreKegsViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
            _dashboardService = dashboardService;
            _mediator = mediator;
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            NumberToAdd = 1;
            OKCommand = new DelegateCommand(AddKegs);
        }

        public DelegateCommand OKCommand { get; set; }

        public int NumberToAdd
        {
            get { return _numberToAdd; }
            set
            {
                _numberToAdd = value;
                OnPropertyChanged(() => NumberToAdd);
            }
        }

        public MenuItem MenuItem
        {
            get { return _menuItem; }
            set
            {
                _menuItem = value;
                OnPropertyChanged(() => MenuItem);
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

        [MediatorMessageSink("selectmenuitem", ParameterType = typeof(MenuItem))]
        public void GotoMenuItem(MenuItem menuItem)
        {
            if (menuItem.MenuItemProductDetail is Keg)
            {
                MenuItem = menuItem;
            }
        }

        public void AddKegs()
        {
            if (MenuItem == null || NumberToAdd < 1)
            {
                return;
            }

            var id = MenuItem.Id;
            var productId = MenuItem.MenuItemProductDetail.Id;
            var datePutOn = MenuItem.DatePutOn;
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                _dashboardService.CallDashboardPostMethod("ActivityHistory", new ActivityEntry
                {
                    CompanyId = _currentLocalState.StoreLocation.CompanyId,
                    CompanyName = _currentLocalState.StoreLocation.CompanyName,
                    LocationId = _currentLocalState.StoreLocation.LocationId,
                    LocationName = _currentLocalState.StoreLocation.StoreName,
                    ProgramUsed = "Operations",
                    ActivityDateTime = DateTime.UtcNow,
                    PerformedBy = _currentLocalState.CurrentUser.DisplayName,
                    PerformedById = _currentLocalState.CurrentUser.Id,
                    NewItem = MenuItem.MenuItemProductDetail.FullBeverageName,
                    NewItemProductId = MenuItem.MenuItemProductDetail.Id,
                    Action = string.Format("Add {0} {1} To On Deck", NumberToAdd, "Keg" + ((NumberToAdd > 1) ? "s" : ""))
                });

                // Each copy is the queued keg posted as a new record: no Id and a product id of its own.
                for (var i = 0; i < NumberToAdd; i++)
                {
                    MenuItem.Id = null;
                    MenuItem.MenuItemProductDetail.Id = Guid.NewGuid();
                    MenuItem.DatePutOn = DateTime.UtcNow;
                    _dashboardService.CallDashboardPostMethodSync("MenuItem", MenuItem);
                }

                CloseWindow = true;
                CloseWindow = false;
            }
            catch (Exception ex)
            {
                Log.Error("Error Adding Kegs to On Deck", ex);
                MessageBox.Show("Error Adding Kegs to On Deck: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            finally
            {
                MenuItem.Id = id;
                MenuItem.MenuItemProductDetail.Id = productId;
                MenuItem.DatePutOn = datePutOn;
                Mouse.OverrideCursor = null;
            }

            _currentLocalState.TapQueueInitalized = false;
            _mediator.NotifyColleagues("updatetapstatus", true);
        }
    }
}
