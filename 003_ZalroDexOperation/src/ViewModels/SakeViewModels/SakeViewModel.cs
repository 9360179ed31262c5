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
using ZalroDex.Operation.Views.SakeViews;

namespace ZalroDex.Operation.ViewModels.SakeViewModels
{
    /// <summary>
    /// View model for the sake editor. A new sake starts from the producer sent as
    /// "selectbeverageproducerSake", an existing one arrives as "selectbeverageSake"; the
    /// producer's other beverages ("selectbeveragelist") keep new names unique.
    /// </summary>
    [ExportViewModel("SakeViewModel")]
    public class SakeViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SakeViewModel));

        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
        private List<Beverage> _producerBeverages;
        private Sake _sake;
        private ObservableCollection<SakeStyle> _styles;
        private SakeStyle _style;
        private SakeStyleWindow _styleWindow;
        private SakeCategoryWindow _categoryWindow;
        private bool _closeWindow;
        private bool _canSave;

        [ImportingConstructor]
        public SakeViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));

            _dashboardService = dashboardService;
            _dashboardService.IsAdminMode = true;
            _mediator = mediator;
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            SaveCommand = new DelegateCommand(SaveSake);
            NewStyleCommand = new DelegateCommand(NewStyle);
            EditStyleCommand = new DelegateCommand(EditStyle);
            GetStyles(null);
            NewCategoryCommand = new DelegateCommand(NewCategory);
            EditCategoryCommand = new DelegateCommand(EditCategory);
        }

        public DelegateCommand SaveCommand { get; set; }
        public DelegateCommand NewStyleCommand { get; set; }
        public DelegateCommand EditStyleCommand { get; set; }

        public Sake Sake
        {
            get { return _sake; }
            set
            {
                _sake = value;
                OnPropertyChanged(() => Sake);
            }
        }

        public ObservableCollection<SakeStyle> Styles
        {
            get { return _styles; }
            set
            {
                _styles = value;
                OnPropertyChanged(() => Styles);
            }
        }

        public SakeStyle Style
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

        [MediatorMessageSink("selectbeverageproducerSake", ParameterType = typeof(Kura))]
        public void GotoProducer(Kura producer)
        {
            Sake = new Sake
            {
                Kura = producer,
                BeverageProducer = producer,
                BeverageProducerId = producer.Id,
                BeverageType = "Sake",
                AddedBy = _currentLocalState.CurrentUser.DisplayName,
                AddedById = _currentLocalState.CurrentUser.Id,
                DateAdded = DateTime.Now
            };
            Style = Sake.SakeStyle;
            CanSave = true;
        }

        [MediatorMessageSink("selectbeveragelist", ParameterType = typeof(List<Beverage>))]
        public void SetProducerBeverages(List<Beverage> producerBeverages)
        {
            _producerBeverages = producerBeverages;
        }

        [MediatorMessageSink("selectbeverageSake", ParameterType = typeof(Sake))]
        public void GotoSake(Sake beverage)
        {
            Sake = beverage;
            Style = Sake.SakeStyle;
            CanSave = true;
        }

        private void SaveSake()
        {
            if (string.IsNullOrWhiteSpace(Sake.SakeName))
            {
                MessageBox.Show("A Sake must have a name", "Sake", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else if (string.IsNullOrEmpty(Sake.Id) && _producerBeverages != null &&
                     _producerBeverages.Any(b => b.BeverageName != null && b.BeverageName.ToLowerInvariant() == Sake.SakeName.ToLowerInvariant().Trim()))
            {
                MessageBox.Show("A Sake with that name already exists", "Sake", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else if (Style == null)
            {
                MessageBox.Show("A Sake must have a style specified", "Sake", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else
            {
                Sake.SakeName = Sake.SakeName.Trim();
                Sake.SakeStyle = Style;
                Sake.UpdatedBy = _currentLocalState.CurrentUser.DisplayName;
                Sake.UpdatedById = _currentLocalState.CurrentUser.Id;
                Sake.DateUpdated = DateTime.Now;

                _dashboardService.CallDashboardPostMethodSync("Sake", Sake);
                OnPropertyChanged(() => Sake);
                _mediator.NotifyColleagues("updatebeverage", Sake);

                CloseWindow = true;
                CloseWindow = false;
            }
        }

        private void GetStyles(SakeStyle selectedStyle)
        {
            _dashboardService.CallDashboardGetMethod("SakeStyle", typeof(IEnumerable<SakeStyle>),
                o => SetStyles((IEnumerable<SakeStyle>)o, selectedStyle));
        }

        private void SetStyles(IEnumerable<SakeStyle> styles, SakeStyle selectedStyle)
        {
            Styles = new ObservableCollection<SakeStyle>(styles.OrderBy(s => s.StyleName));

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
            var style = new SakeStyle
            {
                AddedBy = _currentLocalState.CurrentUser.DisplayName,
                AddedById = _currentLocalState.CurrentUser.Id,
                DateAdded = DateTime.Now
            };

            _styleWindow = new SakeStyleWindow();
            _mediator.NotifyColleagues("selectbeveragestyle", style);
            _styleWindow.ShowDialog();
        }

        private void EditStyle()
        {
            if (Style == null) return;

            _styleWindow = new SakeStyleWindow();
            _mediator.NotifyColleagues("selectbeveragestyle", Style);
            _styleWindow.ShowDialog();
        }

        [MediatorMessageSink("updatebeveragestyle", ParameterType = typeof(SakeStyle))]
        public void StyleUpdated(SakeStyle style)
        {
            GetStyles(style);
        }

        public DelegateCommand NewCategoryCommand { get; set; }
        public DelegateCommand EditCategoryCommand { get; set; }

        private void NewCategory()
        {
            var category = new SakeCategory
            {
                CategoryName = string.Empty,
                AddedBy = _currentLocalState.CurrentUser.DisplayName,
                AddedById = _currentLocalState.CurrentUser.Id,
                DateAdded = DateTime.Now
            };

            _categoryWindow = new SakeCategoryWindow();
            _mediator.NotifyColleagues("selectbeveragecategory", category);
            _categoryWindow.ShowDialog();
        }

        private void EditCategory()
        {
            if (Sake.SakeCategory == null) return;

            _categoryWindow = new SakeCategoryWindow();
            _mediator.NotifyColleagues("selectbeveragecategory", Sake.SakeCategory);
            _categoryWindow.ShowDialog();
        }

        /// <summary>
        /// The saved category becomes the sake's category; no list of categories can be loaded.
        /// </summary>
        [MediatorMessageSink("updatebeveragecategory", ParameterType = typeof(SakeCategory))]
        public void CategoryUpdated(SakeCategory category)
        {
            Sake.SakeCategory = category;
            OnPropertyChanged(() => Sake);

            if (_categoryWindow != null && _categoryWindow.IsVisible)
            {
                _categoryWindow.Close();
            }
        }
    }
}
