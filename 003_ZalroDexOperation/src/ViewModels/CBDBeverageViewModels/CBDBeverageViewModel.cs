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
using ZalroDex.Common.Models.CBDBeverageModels;
using ZalroDex.Operation.Views.CBDBeverageViews;

namespace ZalroDex.Operation.ViewModels.CBDBeverageViewModels
{
    /// <summary>
    /// View model for the cbd beverage editor. A new cbd beverage starts from the producer sent as
    /// "selectbeverageproducerCBD Beverage", an existing one arrives as "selectbeverageCBD Beverage"; the
    /// producer's other beverages ("selectbeveragelist") keep new names unique.
    /// </summary>
    [ExportViewModel("CBDBeverageViewModel")]
    public class CBDBeverageViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(CBDBeverageViewModel));

        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
        private List<Beverage> _producerBeverages;
        private CBDBeverage _cBDBeverage;
        private ObservableCollection<CBDBeverageStyle> _styles;
        private CBDBeverageStyle _style;
        private CBDBeverageStyleWindow _styleWindow;
        private bool _closeWindow;
        private bool _canSave;

        [ImportingConstructor]
        public CBDBeverageViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));

            _dashboardService = dashboardService;
            _dashboardService.IsAdminMode = true;
            _mediator = mediator;
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            SaveCommand = new DelegateCommand(SaveCBDBeverage);
            NewStyleCommand = new DelegateCommand(NewStyle);
            EditStyleCommand = new DelegateCommand(EditStyle);
            GetStyles(null);
        }

        public DelegateCommand SaveCommand { get; set; }
        public DelegateCommand NewStyleCommand { get; set; }
        public DelegateCommand EditStyleCommand { get; set; }

        public CBDBeverage CBDBeverage
        {
            get { return _cBDBeverage; }
            set
            {
                _cBDBeverage = value;
                OnPropertyChanged(() => CBDBeverage);
            }
        }

        public ObservableCollection<CBDBeverageStyle> Styles
        {
            get { return _styles; }
            set
            {
                _styles = value;
                OnPropertyChanged(() => Styles);
            }
        }

        public CBDBeverageStyle Style
        {
            get { return _style; }
            set
            {
                _style = value;
                OnPropertyChanged(() => Style);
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

        [MediatorMessageSink("selectbeverageproducerCBD Beverage", ParameterType = typeof(CBDBeverageMaker))]
        public void GotoProducer(CBDBeverageMaker producer)
        {
            CBDBeverage = new CBDBeverage
            {
                CBDBeverageMaker = producer,
                BeverageProducer = producer,
                BeverageProducerId = producer.Id,
                BeverageType = "CBD Beverage",
                AddedBy = _currentLocalState.CurrentUser.DisplayName,
                AddedById = _currentLocalState.CurrentUser.Id,
                DateAdded = DateTime.Now
            };
            Style = CBDBeverage.CBDBeverageStyle;
            CanSave = true;
        }

        [MediatorMessageSink("selectbeveragelist", ParameterType = typeof(List<Beverage>))]
        public void SetProducerBeverages(List<Beverage> producerBeverages)
        {
            _producerBeverages = producerBeverages;
        }

        [MediatorMessageSink("selectbeverageCBD Beverage", ParameterType = typeof(CBDBeverage))]
        public void GotoCBDBeverage(CBDBeverage beverage)
        {
            CBDBeverage = beverage;
            Style = CBDBeverage.CBDBeverageStyle;
            CanSave = true;
        }

        private void SaveCBDBeverage()
        {
            if (string.IsNullOrWhiteSpace(CBDBeverage.CBDBeverageName))
            {
                MessageBox.Show("A CBD Beverage must have a name", "CBD Beverage", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else if (string.IsNullOrEmpty(CBDBeverage.Id) && _producerBeverages != null &&
                     _producerBeverages.Any(b => b.BeverageName != null && b.BeverageName.ToLowerInvariant() == CBDBeverage.CBDBeverageName.ToLowerInvariant().Trim()))
            {
                MessageBox.Show("A CBD Beverage with that name already exists", "CBD Beverage", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else if (Style == null)
            {
                MessageBox.Show("A CBD Beverage must have a style specified", "CBD Beverage", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else
            {
                CBDBeverage.CBDBeverageName = CBDBeverage.CBDBeverageName.Trim();
                CBDBeverage.CBDBeverageStyle = Style;
                CBDBeverage.UpdatedBy = _currentLocalState.CurrentUser.DisplayName;
                CBDBeverage.UpdatedById = _currentLocalState.CurrentUser.Id;
                CBDBeverage.DateUpdated = DateTime.Now;

                _dashboardService.CallDashboardPostMethodSync("CBDBeverage", CBDBeverage);
                OnPropertyChanged(() => CBDBeverage);
                _mediator.NotifyColleagues("updatebeverage", CBDBeverage);

                CloseWindow = true;
                CloseWindow = false;
            }
        }

        private void GetStyles(CBDBeverageStyle selectedStyle)
        {
            _dashboardService.CallDashboardGetMethod("CBDBeverageStyle", typeof(IEnumerable<CBDBeverageStyle>),
                o => SetStyles((IEnumerable<CBDBeverageStyle>)o, selectedStyle));
        }

        private void SetStyles(IEnumerable<CBDBeverageStyle> styles, CBDBeverageStyle selectedStyle)
        {
            Styles = new ObservableCollection<CBDBeverageStyle>(styles.OrderBy(s => s.StyleName));

            // A saved style is selected again from the reloaded list, by Id or, when new, by name.
            if (selectedStyle != null)
            {
                Style = selectedStyle.Id != null
                    ? Styles.FirstOrDefault(s => s.Id == selectedStyle.Id)
                    : Styles.LastOrDefault(s => s.StyleName == selectedStyle.StyleName);
            }

            if (_styleWindow != null && _styleWindow.IsVisible)
            {
                _styleWindow.Close();
            }
        }

        private void NewStyle()
        {
            var style = new CBDBeverageStyle
            {
                AddedBy = _currentLocalState.CurrentUser.DisplayName,
                AddedById = _currentLocalState.CurrentUser.Id,
                DateAdded = DateTime.Now
            };

            _styleWindow = new CBDBeverageStyleWindow();
            _mediator.NotifyColleagues("selectbeveragestyle", style);
            _styleWindow.ShowDialog();
        }

        private void EditStyle()
        {
            if (Style == null) return;

            _styleWindow = new CBDBeverageStyleWindow();
            _mediator.NotifyColleagues("selectbeveragestyle", Style);
            _styleWindow.ShowDialog();
        }

        [MediatorMessageSink("updatebeveragestyle", ParameterType = typeof(CBDBeverageStyle))]
        public void StyleUpdated(CBDBeverageStyle style)
        {
            GetStyles(style);
        }
    }
}
