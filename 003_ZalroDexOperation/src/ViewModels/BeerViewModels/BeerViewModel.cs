using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using log4net;
using log4net.Config;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;
using ZalroDex.Common.Models;
using ZalroDex.Operation.LocalState;
using ZalroDex.Services.ServiceInterfaces;
using ZalroDex.Common.Models.BeerModels;

namespace ZalroDex.Operation.ViewModels.BeerViewModels
{
    /// <summary>
    /// View model for the beer editor. A new beer starts from the producer sent as
    /// "selectbeverageproducerBeer", an existing one arrives as "selectbeverageBeer"; the
    /// producer's other beverages ("selectbeveragelist") keep new names unique.
    /// </summary>
    [ExportViewModel("BeerViewModel")]
    public class BeerViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(BeerViewModel));

        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
        private List<Beverage> _producerBeverages;
        private Beer _beer;
        private ObservableCollection<BeerStyle> _styles;
        private bool _closeWindow;
        private bool _canSave;

        [ImportingConstructor]
        public BeerViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));

            _dashboardService = dashboardService;
            _dashboardService.IsAdminMode = true;
            _mediator = mediator;
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            SaveCommand = new DelegateCommand(SaveBeer);
            GetStyles(null);
        }

        public DelegateCommand SaveCommand { get; set; }

        public Beer Beer
        {
            get { return _beer; }
            set
            {
                _beer = value;
                OnPropertyChanged(() => Beer);
            }
        }

        public ObservableCollection<BeerStyle> Styles
        {
            get { return _styles; }
            set
            {
                _styles = value;
                OnPropertyChanged(() => Styles);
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

        public bool CanSave
        {
            get { return _canSave; }
            set
            {
                _canSave = value;
                OnPropertyChanged(() => CanSave);
            }
        }

        [MediatorMessageSink("selectbeverageproducerBeer", ParameterType = typeof(Brewery))]
        public void GotoProducer(Brewery producer)
        {
            Beer = new Beer
            {
                Brewery = producer,
                BeverageProducer = producer,
                BeverageProducerId = producer.Id,
                BeverageType = "Beer",
                AddedBy = _currentLocalState.CurrentUser.DisplayName,
                AddedById = _currentLocalState.CurrentUser.Id,
                DateAdded = DateTime.Now
            };
            CanSave = true;
        }

        [MediatorMessageSink("selectbeveragelist", ParameterType = typeof(List<Beverage>))]
        public void SetProducerBeverages(List<Beverage> producerBeverages)
        {
            _producerBeverages = producerBeverages;
        }

        [MediatorMessageSink("selectbeverageBeer", ParameterType = typeof(Beer))]
        public void GotoBeer(Beer beverage)
        {
            Beer = beverage;
            CanSave = true;
        }

        private void SaveBeer()
        {
            if (string.IsNullOrWhiteSpace(Beer.BeerName))
            {
                MessageBox.Show("A Beer must have a name", "Beer", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else if (string.IsNullOrEmpty(Beer.Id) && _producerBeverages != null &&
                     _producerBeverages.Any(b => b.BeverageName != null && b.BeverageName.ToLowerInvariant() == Beer.BeerName.ToLowerInvariant().Trim()))
            {
                MessageBox.Show("A Beer with that name already exists", "Beer", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else if (Beer.BeerStyle == null)
            {
                MessageBox.Show("A Beer must have a style specified", "Beer", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else
            {
                Beer.BeerName = Beer.BeerName.Trim();
                Beer.UpdatedBy = _currentLocalState.CurrentUser.DisplayName;
                Beer.UpdatedById = _currentLocalState.CurrentUser.Id;
                Beer.DateUpdated = DateTime.Now;

                _dashboardService.CallDashboardPostMethodSync("Beer", Beer);
                OnPropertyChanged(() => Beer);
                _mediator.NotifyColleagues("updatebeverage", Beer);

                CloseWindow = true;
                CloseWindow = false;
            }
        }

        private void GetStyles(BeerStyle selectedStyle)
        {
            _dashboardService.CallDashboardGetMethod("BeerStyle", typeof(IEnumerable<BeerStyle>),
                o => SetStyles((IEnumerable<BeerStyle>)o, selectedStyle));
        }

        private void SetStyles(IEnumerable<BeerStyle> styles, BeerStyle selectedStyle)
        {
            Styles = new ObservableCollection<BeerStyle>(styles.OrderBy(s => s.StyleName));
        }
    }
}
