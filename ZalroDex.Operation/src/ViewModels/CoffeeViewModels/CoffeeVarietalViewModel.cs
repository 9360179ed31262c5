/*
 * Edits one coffee varietal record handed in through the mediator and posts it back to the
 * dashboard service. A "selectbeveragestyle" message supplies the record and enables saving.
 * SaveCommand then trims and stamps the record, posts it synchronously, announces it as
 * "updatebeveragestyle" and pulses CloseWindow. CurrentLocalState supplies the user name for the
 * stamp.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.ViewModelLocator;
using ZalroDex.Common.Models.CoffeeModels;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using ZalroDex.Operation.LocalState;

namespace ZalroDex.Operation.ViewModels.CoffeeViewModels {

    [ExportViewModel("CoffeeVarietalViewModel")]
    public class CoffeeVarietalViewModel : NotifyPropertyChangedBase {

        #region Fields
        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
        private CoffeeVarietal _coffeeVarietal; 

        private bool _canSave;
        private bool _closeWindow;
        #endregion

        #region construction
        [ImportingConstructor]
        public CoffeeVarietalViewModel(IDashboardService dashboardService, IMediator mediator) {

            // Runs on every construction, reading log4net settings from a file path resolved
            // against the current working directory.
            log4net.Config.XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));

            SaveCommand = new DelegateCommand(SaveCoffeeVarietal);

            _dashboardService = dashboardService;
            _mediator = mediator;
            // Registering this instance lets the mediator deliver messages to the
            // MediatorMessageSink method below.
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();
        }

        #endregion
        #region public properties
        public DelegateCommand SaveCommand { get; set; }
        #endregion
        #region public properties

        public CoffeeVarietal CoffeeVarietal {
            get { return _coffeeVarietal; }
            set {
                _coffeeVarietal = value;
                OnPropertyChanged(() => CoffeeVarietal);
            }
        }

        public bool CanSave {
            get { return _canSave; }
            set {
                _canSave = value;
                OnPropertyChanged(() => CanSave);
            }
        }

        public bool CloseWindow {
            get { return _closeWindow; }
            set {
                _closeWindow = value;
                OnPropertyChanged(() => CloseWindow);
            }
        }
        #endregion

        #region public methods

        /// <summary>
        /// CoffeeVarietal must already be set, normally by GotoStyle, because its Name is read
        /// first. A blank or whitespace-only name makes the whole save a no-op and leaves CanSave
        /// unchanged.
        /// </summary>
        public void SaveCoffeeVarietal() {

            if (!string.IsNullOrWhiteSpace(CoffeeVarietal.Name)) {
                CanSave = false;
                // For example, "  Bourbon " is stored and posted as "Bourbon".
                CoffeeVarietal.Name = CoffeeVarietal.Name.Trim();
                CoffeeVarietal.UpdatedBy = _currentLocalState.CurrentUser.DisplayName;
                CoffeeVarietal.DateUpdated = DateTime.Now;
 
                _dashboardService.CallDashboardPostMethodSync("CoffeeVarietal", CoffeeVarietal);
                // The record was changed in place, so the reference did not change and the
                // notification has to be raised by hand.
                OnPropertyChanged(() => CoffeeVarietal);
                _mediator.NotifyColleagues("updatebeveragestyle", CoffeeVarietal);
                CloseWindow = true;
                // Setting true and then false raises two notifications, so a bound view sees the
                // close signal and the next save can signal again.
                CloseWindow = false;
            }

        }
        #endregion
        #region call from mediator
        [MediatorMessageSink("selectbeveragestyle", ParameterType = typeof(CoffeeVarietal))]
        public void GotoStyle(CoffeeVarietal coffeeVarietal) {
            // Keeps the object it receives rather than a copy, so edits change the sender's
            // instance.
            CoffeeVarietal = coffeeVarietal;
            CanSave = true;
        }

        #endregion

        #region declarations
        private static readonly ILog Log = LogManager.GetLogger(typeof(CoffeeVarietalViewModel)); 
        #endregion
    }
}
