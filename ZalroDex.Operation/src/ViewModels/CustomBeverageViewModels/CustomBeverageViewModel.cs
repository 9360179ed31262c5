/*
 * Edits custom beverages through the generic beverage editor base, mapping its Name onto
 * CustomBeverageName. Mediator messages open a new beverage for a producer or load an existing one
 * for editing. A second path edits the venue's own description: the command builds a description
 * record and sends it, with the storage location names, to a description window over the mediator,
 * then shows that window modally. The "updatecustomdescription" reply copies the text and style
 * back into the beverage and closes the window if it is still open.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using log4net;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;
using ZalroDex.Common.Models;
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
    public class CustomBeverageViewModel : BeverageEditorViewModel<CustomBeverage>
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(CustomBeverageViewModel));

        private CustomBeverageDescriptionWindow _descriptionWindow;

        [ImportingConstructor]
        public CustomBeverageViewModel(IDashboardService dashboardService, IMediator mediator)
            : base(dashboardService, mediator, "CustomBeverage", "Custom Beverage")
        {
            EditCustomDescriptionCommand = new DelegateCommand(EditCustomDescription);
        }

        public CustomBeverage CustomBeverage
        {
            get { return Edited; }
            set { Edited = value; }
        }

        protected override string Name
        {
            get { return CustomBeverage.CustomBeverageName; }
            set { CustomBeverage.CustomBeverageName = value; }
        }

        [MediatorMessageSink("selectbeverageproducerCustom", ParameterType = typeof(CustomBeverageProducer))]
        public void GotoProducer(CustomBeverageProducer producer)
        {
            // The producer's Id serves as both the company id and the producer id of the new
            // beverage.
            Open(new CustomBeverage
            {
                CompanyId = producer.Id,
                CompanyName = producer.CompanyName,
                BeverageProducerId = producer.Id,
                BeverageType = "Custom"
            });
        }

        [MediatorMessageSink("selectbeverageCustom", ParameterType = typeof(CustomBeverage))]
        public void GotoCustomBeverage(CustomBeverage beverage)
        {
            Edit(beverage);
        }

        public DelegateCommand EditCustomDescriptionCommand { get; set; }

        /// <summary>
        /// Opens this venue's own description of the beverage; the storage locations are offered
        /// as alternate locations.
        /// </summary>
        private void EditCustomDescription()
        {
            // The record is keyed by the beverage Id and the current company, and starts from the
            // beverage's present description and style, stamped with the signed-in user and local
            // time.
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

            // The window is created and both messages are sent before ShowDialog, because
            // ShowDialog blocks until the window closes; its view model also gets the beverage
            // name directly.
            _descriptionWindow = new CustomBeverageDescriptionWindow();
            ((CustomBeverageDescriptionViewModel)_descriptionWindow.DataContext).BeverageName = CustomBeverage.CustomBeverageName;
            // A null storage location list is replaced by an empty one, so the message always
            // carries a sequence of names, possibly empty.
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

            // The field is null until a description window has been opened, and the window may
            // already be closed, hence both checks before closing it.
            if (_descriptionWindow != null && _descriptionWindow.IsVisible)
            {
                _descriptionWindow.Close();
            }
        }
    }
}
