using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using log4net;
using log4net.Config;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using ZalroDex.Common.Models;
using ZalroDex.Operation.LocalState;
using ZalroDex.Services.ServiceInterfaces;

namespace ZalroDex.Operation.ViewModels
{
    /// <summary>
    /// What the beer, hard seltzer, CBD beverage, sake and custom beverage editors share. A subclass
    /// names the beverage's property and sinks its own "selectbeverageproducer..." and
    /// "selectbeverage..." messages into Open and Edit; the producer's other beverages
    /// ("selectbeveragelist") keep new names unique, and a save is announced through "updatebeverage".
    /// </summary>
    public abstract class BeverageEditorViewModel<TBeverage> : NotifyPropertyChangedBase where TBeverage : Beverage
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(BeverageEditorViewModel<TBeverage>));

        protected readonly IDashboardService _dashboardService;
        protected readonly IMediator _mediator;
        protected readonly CurrentLocalState _currentLocalState;
        private readonly string _propertyName;
        private readonly string _caption;
        private List<Beverage> _producerBeverages;
        private TBeverage _beverage;
        private bool _closeWindow;
        private bool _canSave;

        /// <param name="propertyName">The subclass's property for the beverage, also the save route.</param>
        /// <param name="caption">The beverage type as the messages show it.</param>
        protected BeverageEditorViewModel(IDashboardService dashboardService, IMediator mediator, string propertyName, string caption)
        {
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));

            _dashboardService = dashboardService;
            _dashboardService.IsAdminMode = true;
            _mediator = mediator;
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();
            _propertyName = propertyName;
            _caption = caption;

            SaveCommand = new DelegateCommand(Save);
        }

        public DelegateCommand SaveCommand { get; set; }

        /// <summary>
        /// The beverage edited, shown as the subclass's property.
        /// </summary>
        protected TBeverage Edited
        {
            get { return _beverage; }
            set
            {
                _beverage = value;
                OnPropertyChanged(_propertyName);
            }
        }

        /// <summary>
        /// The type's own name field of the beverage.
        /// </summary>
        protected abstract string Name { get; set; }

        /// <summary>
        /// False where the type needs a style and the beverage has none.
        /// </summary>
        protected virtual bool HasStyle => true;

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

        [MediatorMessageSink("selectbeveragelist", ParameterType = typeof(List<Beverage>))]
        public void SetProducerBeverages(List<Beverage> producerBeverages)
        {
            _producerBeverages = producerBeverages;
        }

        /// <summary>
        /// Starts a new beverage, added by the current user now.
        /// </summary>
        protected void Open(TBeverage beverage)
        {
            beverage.AddedBy = _currentLocalState.CurrentUser.DisplayName;
            beverage.AddedById = _currentLocalState.CurrentUser.Id;
            beverage.DateAdded = DateTime.Now;
            Edit(beverage);
        }

        protected void Edit(TBeverage beverage)
        {
            Edited = beverage;
            Selected();
            CanSave = true;
        }

        /// <summary>
        /// Called once a beverage is in the editor.
        /// </summary>
        protected virtual void Selected()
        {
        }

        /// <summary>
        /// Called on a save, after the name is trimmed.
        /// </summary>
        protected virtual void Saving()
        {
        }

        private void Save()
        {
            if (string.IsNullOrWhiteSpace(Name))
            {
                MessageBox.Show($"A {_caption} must have a name", _caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else if (string.IsNullOrEmpty(Edited.Id) && _producerBeverages != null &&
                     _producerBeverages.Any(b => b.BeverageName != null && b.BeverageName.ToLowerInvariant() == Name.ToLowerInvariant().Trim()))
            {
                MessageBox.Show($"A {_caption} with that name already exists", _caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else if (!HasStyle)
            {
                MessageBox.Show($"A {_caption} must have a style specified", _caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else
            {
                Name = Name.Trim();
                Saving();
                Edited.UpdatedBy = _currentLocalState.CurrentUser.DisplayName;
                Edited.UpdatedById = _currentLocalState.CurrentUser.Id;
                Edited.DateUpdated = DateTime.Now;

                // A new beverage gets its Id, in the backend's form, before it is posted, so the program knows it.
                if (string.IsNullOrEmpty(Edited.Id)) Edited.Id = MongoDB.Bson.ObjectId.GenerateNewId().ToString();
                // A failed save is shown, and the window stays open.
                if (!_dashboardService.CallDashboardPostMethodSync(_propertyName, Edited))
                {
                    MessageBox.Show($"Error Saving {_caption}", _caption, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                OnPropertyChanged(_propertyName);
                _mediator.NotifyColleagues("updatebeverage", Edited);

                CloseWindow = true;
                CloseWindow = false;
            }
        }
    }
}
