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
    /// View model for the hard seltzer editor. A new hard seltzer starts from the producer sent as
    /// "selectbeverageproducerHard Seltzer", an existing one arrives as "selectbeverageHard Seltzer"; the
    /// producer's other beverages ("selectbeveragelist") keep new names unique.
    /// </summary>
    [ExportViewModel("HardSeltzerViewModel")]
    public class HardSeltzerViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(HardSeltzerViewModel));

        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
        private List<Beverage> _producerBeverages;
        private HardSeltzer _hardSeltzer;
        private ObservableCollection<HardSeltzerStyle> _styles;
        private bool _closeWindow;
        private bool _canSave;

        [ImportingConstructor]
        public HardSeltzerViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));

            _dashboardService = dashboardService;
            _dashboardService.IsAdminMode = true;
            _mediator = mediator;
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            SaveCommand = new DelegateCommand(SaveHardSeltzer);
            GetStyles(null);
        }

        public DelegateCommand SaveCommand { get; set; }

        public HardSeltzer HardSeltzer
        {
            get { return _hardSeltzer; }
            set
            {
                _hardSeltzer = value;
                OnPropertyChanged(() => HardSeltzer);
            }
        }

        public ObservableCollection<HardSeltzerStyle> Styles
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

        [MediatorMessageSink("selectbeverageproducerHard Seltzer", ParameterType = typeof(HardSeltzerMaker))]
        public void GotoProducer(HardSeltzerMaker producer)
        {
            HardSeltzer = new HardSeltzer
            {
                HardSeltzerMaker = producer,
                BeverageProducer = producer,
                BeverageProducerId = producer.Id,
                BeverageType = "Hard Seltzer",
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

        [MediatorMessageSink("selectbeverageHard Seltzer", ParameterType = typeof(HardSeltzer))]
        public void GotoHardSeltzer(HardSeltzer beverage)
        {
            HardSeltzer = beverage;
            CanSave = true;
        }

        private void SaveHardSeltzer()
        {
            if (string.IsNullOrWhiteSpace(HardSeltzer.HardSeltzerName))
            {
                MessageBox.Show("A Hard Seltzer must have a name", "Hard Seltzer", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else if (string.IsNullOrEmpty(HardSeltzer.Id) && _producerBeverages != null &&
                     _producerBeverages.Any(b => b.BeverageName != null && b.BeverageName.ToLowerInvariant() == HardSeltzer.HardSeltzerName.ToLowerInvariant().Trim()))
            {
                MessageBox.Show("A Hard Seltzer with that name already exists", "Hard Seltzer", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else if (HardSeltzer.HardSeltzerStyle == null)
            {
                MessageBox.Show("A Hard Seltzer must have a style specified", "Hard Seltzer", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else
            {
                HardSeltzer.HardSeltzerName = HardSeltzer.HardSeltzerName.Trim();
                HardSeltzer.UpdatedBy = _currentLocalState.CurrentUser.DisplayName;
                HardSeltzer.UpdatedById = _currentLocalState.CurrentUser.Id;
                HardSeltzer.DateUpdated = DateTime.Now;

                _dashboardService.CallDashboardPostMethodSync("HardSeltzer", HardSeltzer);
                OnPropertyChanged(() => HardSeltzer);
                _mediator.NotifyColleagues("updatebeverage", HardSeltzer);

                CloseWindow = true;
                CloseWindow = false;
            }
        }

        private void GetStyles(HardSeltzerStyle selectedStyle)
        {
            _dashboardService.CallDashboardGetMethod("HardSeltzerStyle", typeof(IEnumerable<HardSeltzerStyle>),
                o => SetStyles((IEnumerable<HardSeltzerStyle>)o, selectedStyle));
        }

        private void SetStyles(IEnumerable<HardSeltzerStyle> styles, HardSeltzerStyle selectedStyle)
        {
            Styles = new ObservableCollection<HardSeltzerStyle>(styles.OrderBy(s => s.StyleName));
        }
    }
}
