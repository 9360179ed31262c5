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
using ZalroDex.Common.Models.HardSeltzerModels;

namespace ZalroDex.Operation.ViewModels.HardSeltzerViewModels
{
    /// <summary>
    /// Edits one hard seltzer maker chosen elsewhere: the producer arrives through
    /// "selectbeverageproducerHard Seltzer" and the list for the duplicate-name check through
    /// "selectbeverageproducerlist". A save is announced through "updatebeverageproducer".
    /// </summary>
    [ExportViewModel("HardSeltzerMakerViewModel")]
    public class HardSeltzerMakerViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(HardSeltzerMakerViewModel));

        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
        private List<BeverageProducer> _producers;
        private HardSeltzerMaker _hardSeltzerMaker;
        private bool _canSave;

        [ImportingConstructor]
        public HardSeltzerMakerViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));

            _dashboardService = dashboardService;
            _dashboardService.IsAdminMode = true;
            _mediator = mediator;
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            SaveHardSeltzerMakerCommand = new DelegateCommand(SaveHardSeltzerMaker);
        }

        public DelegateCommand SaveHardSeltzerMakerCommand { get; set; }

        public HardSeltzerMaker HardSeltzerMaker
        {
            get { return _hardSeltzerMaker; }
            set
            {
                _hardSeltzerMaker = value;
                OnPropertyChanged(() => HardSeltzerMaker);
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

        [MediatorMessageSink("selectbeverageproducerHard Seltzer", ParameterType = typeof(HardSeltzerMaker))]
        public void GotoHardSeltzerMaker(HardSeltzerMaker producer)
        {
            HardSeltzerMaker = producer;
            CanSave = true;
        }

        [MediatorMessageSink("selectbeverageproducerlist", ParameterType = typeof(List<BeverageProducer>))]
        public void SetHardSeltzerMakerList(List<BeverageProducer> beverageProducers)
        {
            _producers = beverageProducers;
        }

        public void SaveHardSeltzerMaker()
        {
            if (_producers == null) return;

            if (string.IsNullOrEmpty(HardSeltzerMaker.Id) && !string.IsNullOrWhiteSpace(HardSeltzerMaker.HardSeltzerMakerName) &&
                _producers.Any(p => p.ProducerName != null && p.ProducerName.ToLowerInvariant() == HardSeltzerMaker.HardSeltzerMakerName.ToLowerInvariant().Trim()))
            {
                MessageBox.Show("A Hard Seltzer Maker with that name already exists", "Hard Seltzer Maker", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            if (!string.IsNullOrWhiteSpace(HardSeltzerMaker.HardSeltzerMakerName))
            {
                CanSave = false;

                if (!string.IsNullOrEmpty(HardSeltzerMaker.TwitterName) && !HardSeltzerMaker.TwitterName.StartsWith("@"))
                    HardSeltzerMaker.TwitterName = "@" + HardSeltzerMaker.TwitterName;

                HardSeltzerMaker.HardSeltzerMakerName = HardSeltzerMaker.HardSeltzerMakerName.Trim();
                HardSeltzerMaker.UpdatedBy = _currentLocalState.CurrentUser.DisplayName;
                HardSeltzerMaker.UpdatedById = _currentLocalState.CurrentUser.Id;
                HardSeltzerMaker.DateUpdated = DateTime.Now;

                _dashboardService.CallDashboardPostMethodSync("HardSeltzerMaker", HardSeltzerMaker);
                OnPropertyChanged(() => HardSeltzerMaker);
                _mediator.NotifyColleagues("updatebeverageproducer", HardSeltzerMaker);
            }
        }
    }
}
