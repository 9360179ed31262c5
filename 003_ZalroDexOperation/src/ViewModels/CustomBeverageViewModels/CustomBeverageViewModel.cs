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
using ZalroDex.Common.Models.CustomBeverageModels;
using ZalroDex.Operation.Views;

namespace ZalroDex.Operation.ViewModels.CustomBeverageViewModels
{
    /// <summary>
    /// View model for the custom beverage editor. A new custom beverage starts from the producer sent as
    /// "selectbeverageproducerCustom", an existing one arrives as "selectbeverageCustom"; the
    /// producer's other beverages ("selectbeveragelist") keep new names unique.
    /// </summary>
    [ExportViewModel("CustomBeverageViewModel")]
    public class CustomBeverageViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(CustomBeverageViewModel));

        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
        private List<Beverage> _producerBeverages;
        private CustomBeverage _customBeverage;
        private CustomBeverageDescriptionWindow _descriptionWindow;
        private bool _closeWindow;
        private bool _canSave;

        [ImportingConstructor]
        public CustomBeverageViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));

            _dashboardService = dashboardService;
            _dashboardService.IsAdminMode = true;
            _mediator = mediator;
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            SaveCommand = new DelegateCommand(SaveCustomBeverage);
            EditCustomDescriptionCommand = new DelegateCommand(EditCustomDescription);
        }

        public DelegateCommand SaveCommand { get; set; }

        public CustomBeverage CustomBeverage
        {
            get { return _customBeverage; }
            set
            {
                _customBeverage = value;
                OnPropertyChanged(() => CustomBeverage);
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

        [MediatorMessageSink("selectbeverageproducerCustom", ParameterType = typeof(CustomBeverageProducer))]
        public void GotoProducer(CustomBeverageProducer producer)
        {
            CustomBeverage = new CustomBeverage
            {
                CompanyId = producer.Id,
                CompanyName = producer.CompanyName,
                BeverageType = "Custom",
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

        [MediatorMessageSink("selectbeverageCustom", ParameterType = typeof(CustomBeverage))]
        public void GotoCustomBeverage(CustomBeverage beverage)
        {
            CustomBeverage = beverage;
            CanSave = true;
        }

        private void SaveCustomBeverage()
        {
            if (string.IsNullOrWhiteSpace(CustomBeverage.CustomBeverageName))
            {
                MessageBox.Show("A Custom Beverage must have a name", "Custom Beverage", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else if (string.IsNullOrEmpty(CustomBeverage.Id) && _producerBeverages != null &&
                     _producerBeverages.Any(b => b.BeverageName != null && b.BeverageName.ToLowerInvariant() == CustomBeverage.CustomBeverageName.ToLowerInvariant().Trim()))
            {
                MessageBox.Show("A Custom Beverage with that name already exists", "Custom Beverage", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else
            {
                CustomBeverage.CustomBeverageName = CustomBeverage.CustomBeverageName.Trim();
                CustomBeverage.UpdatedBy = _currentLocalState.CurrentUser.DisplayName;
                CustomBeverage.UpdatedById = _currentLocalState.CurrentUser.Id;
                CustomBeverage.DateUpdated = DateTime.Now;

                _dashboardService.CallDashboardPostMethodSync("CustomBeverage", CustomBeverage);
                OnPropertyChanged(() => CustomBeverage);
                _mediator.NotifyColleagues("updatebeverage", CustomBeverage);

                CloseWindow = true;
                CloseWindow = false;
            }
        }

        public DelegateCommand EditCustomDescriptionCommand { get; set; }

        /// <summary>
        /// Opens this venue's own description of the beverage; the storage locations are offered
        /// as alternate locations.
        /// </summary>
        private void EditCustomDescription()
        {
            var customDescription = new CustomBeerDescription
            {
                BeerId = CustomBeverage.Id,
                CompanyId = _currentLocalState.CurrentCompanyId,
                Description = CustomBeverage.CustomDescription,
                CustomStyle = CustomBeverage.CustomStyle,
                AddedBy = _currentLocalState.CurrentUser.DisplayName,
                AddedById = _currentLocalState.CurrentUser.Id,
                DateAdded = DateTime.Now
            };

            _descriptionWindow = new CustomBeverageDescriptionWindow();
            _mediator.NotifyColleagues("selectalternatelocation",
                (_currentLocalState.StorageLocations ?? new ObservableCollection<StorageLocation>()).Select(s => s.StorageLocationName));
            _mediator.NotifyColleagues("selectcustombeveragedescription", customDescription);
            _descriptionWindow.ShowDialog();
        }

        [MediatorMessageSink("updatecustomdescription", ParameterType = typeof(CustomBeerDescription))]
        public void CustomDescriptionUpdated(CustomBeerDescription customDescription)
        {
            CustomBeverage.CustomDescription = customDescription.Description;
            CustomBeverage.CustomStyle = customDescription.CustomStyle;
            OnPropertyChanged(() => CustomBeverage);

            if (_descriptionWindow != null && _descriptionWindow.IsVisible)
            {
                _descriptionWindow.Close();
            }
        }
    }
}
