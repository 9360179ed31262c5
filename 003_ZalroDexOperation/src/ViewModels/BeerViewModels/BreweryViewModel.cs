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
    /// Edits one brewery chosen elsewhere: the producer arrives through
    /// "selectbeverageproducerBeer" and the list for the duplicate-name check through
    /// "selectbeverageproducerlist". A save is announced through "updatebeverageproducer".
    /// </summary>
    [ExportViewModel("BreweryViewModel")]
    public class BreweryViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(BreweryViewModel));

        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
        private List<BeverageProducer> _producers;
        private Brewery _brewery;
        private bool _canSave;

        [ImportingConstructor]
        public BreweryViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));

            _dashboardService = dashboardService;
            _dashboardService.IsAdminMode = true;
            _mediator = mediator;
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            SaveBreweryCommand = new DelegateCommand(SaveBrewery);
        }

        public DelegateCommand SaveBreweryCommand { get; set; }

        public Brewery Brewery
        {
            get { return _brewery; }
            set
            {
                _brewery = value;
                OnPropertyChanged(() => Brewery);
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
        public void GotoBrewery(Brewery producer)
        {
            Brewery = producer;
            CanSave = true;
        }

        [MediatorMessageSink("selectbeverageproducerlist", ParameterType = typeof(List<BeverageProducer>))]
        public void SetBreweryList(List<BeverageProducer> beverageProducers)
        {
            _producers = beverageProducers;
        }

        public void SaveBrewery()
        {
            if (_producers == null) return;

            if (string.IsNullOrEmpty(Brewery.Id) && !string.IsNullOrWhiteSpace(Brewery.BreweryName) &&
                _producers.Any(p => p.ProducerName != null && p.ProducerName.ToLowerInvariant() == Brewery.BreweryName.ToLowerInvariant().Trim()))
            {
                MessageBox.Show("A Brewery with that name already exists", "Brewery", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            if (!string.IsNullOrWhiteSpace(Brewery.BreweryName))
            {
                CanSave = false;

                if (!string.IsNullOrEmpty(Brewery.TwitterName) && !Brewery.TwitterName.StartsWith("@"))
                    Brewery.TwitterName = "@" + Brewery.TwitterName;

                Brewery.BreweryName = Brewery.BreweryName.Trim();
                Brewery.UpdatedBy = _currentLocalState.CurrentUser.DisplayName;
                Brewery.UpdatedById = _currentLocalState.CurrentUser.Id;
                Brewery.DateUpdated = DateTime.Now;

                _dashboardService.CallDashboardPostMethodSync("Brewery", Brewery);
                OnPropertyChanged(() => Brewery);
                _mediator.NotifyColleagues("updatebeverageproducer", Brewery);
            }
        }
    }
}
