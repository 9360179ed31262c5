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
using ZalroDex.Common.Models.SakeModels;

namespace ZalroDex.Operation.ViewModels.SakeViewModels
{
    /// <summary>
    /// Edits one kura chosen elsewhere: the producer arrives through
    /// "selectbeverageproducerSake" and the list for the duplicate-name check through
    /// "selectbeverageproducerlist". A save is announced through "updatebeverageproducer".
    /// </summary>
    [ExportViewModel("KuraViewModel")]
    public class KuraViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(KuraViewModel));

        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
        private List<BeverageProducer> _producers;
        private Kura _kura;
        private bool _canSave;

        [ImportingConstructor]
        public KuraViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));

            _dashboardService = dashboardService;
            _dashboardService.IsAdminMode = true;
            _mediator = mediator;
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            SaveKuraCommand = new DelegateCommand(SaveKura);
        }

        public DelegateCommand SaveKuraCommand { get; set; }

        public Kura Kura
        {
            get { return _kura; }
            set
            {
                _kura = value;
                OnPropertyChanged(() => Kura);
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

        [MediatorMessageSink("selectbeverageproducerSake", ParameterType = typeof(Kura))]
        public void GotoKura(Kura producer)
        {
            Kura = producer;
            CanSave = true;
        }

        [MediatorMessageSink("selectbeverageproducerlist", ParameterType = typeof(List<BeverageProducer>))]
        public void SetKuraList(List<BeverageProducer> beverageProducers)
        {
            _producers = beverageProducers;
        }

        public void SaveKura()
        {
            if (_producers == null) return;

            if (string.IsNullOrEmpty(Kura.Id) && !string.IsNullOrWhiteSpace(Kura.KuraName) &&
                _producers.Any(p => p.ProducerName != null && p.ProducerName.ToLowerInvariant() == Kura.KuraName.ToLowerInvariant().Trim()))
            {
                MessageBox.Show("A Kura with that name already exists", "Kura", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            if (!string.IsNullOrWhiteSpace(Kura.KuraName))
            {
                CanSave = false;

                if (!string.IsNullOrEmpty(Kura.TwitterName) && !Kura.TwitterName.StartsWith("@"))
                    Kura.TwitterName = "@" + Kura.TwitterName;

                Kura.KuraName = Kura.KuraName.Trim();
                Kura.UpdatedBy = _currentLocalState.CurrentUser.DisplayName;
                Kura.UpdatedById = _currentLocalState.CurrentUser.Id;
                Kura.DateUpdated = DateTime.Now;

                _dashboardService.CallDashboardPostMethodSync("Kura", Kura);
                OnPropertyChanged(() => Kura);
                _mediator.NotifyColleagues("updatebeverageproducer", Kura);
            }
        }
    }
}
