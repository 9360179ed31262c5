/*
 * Edits one grape varietal that arrives over the mediator and saves it through the dashboard
 * service. A "selectbeveragestyle" message hands the varietal to GotoStyle and enables saving.
 * SaveGrapeVarietal then stamps it with the current user and time, posts it, broadcasts
 * "updatebeveragestyle" to other registered colleagues and pulses CloseWindow so the bound view
 * can close.
 */
using ZalroDex.Common;
using ZalroDex.Common.Models.WineModels;
using ZalroDex.Operation.LocalState;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using log4net.Config;
using System;
using System.ComponentModel.Composition;
using System.IO;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels.WineViewModels
{
    [ExportViewModel("GrapeVarietalViewModel")]
    public class GrapeVarietalViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(GrapeVarietalViewModel));

        private readonly IDashboardService _dashboardService;
        private readonly CurrentLocalState _currentLocalState;
        private readonly IMediator _mediator;
        private GrapeVarietal _grapeVarietal;
        private bool _canSave;
        private bool _closeWindow;

        public DelegateCommand SaveCommand { get; set; }

        [ImportingConstructor]
        public GrapeVarietalViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            // Loads the log4net settings from a file resolved against the working directory, on
            // every construction of this view model.
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));

            SaveCommand = new DelegateCommand(SaveGrapeVarietal);
            _dashboardService = dashboardService;

            _mediator = mediator;
            // Registration lets the mediator route "selectbeveragestyle" messages to GotoStyle.
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();
        }

        public GrapeVarietal GrapeVarietal
        {
            get
            {
                return _grapeVarietal;
            }
            set
            {
                _grapeVarietal = value;
                OnPropertyChanged(() => GrapeVarietal);
            }
        }

        public bool CanSave
        {
            get
            {
                return _canSave;
            }
            set
            {
                _canSave = value;
                OnPropertyChanged(() => CanSave);
            }
        }

        public bool CloseWindow
        {
            get
            {
                return _closeWindow;
            }
            set
            {
                _closeWindow = value;
                OnPropertyChanged(() => CloseWindow);
            }
        }

        public void SaveGrapeVarietal()
        {
            // GotoStyle must have set GrapeVarietal before this runs. A null, empty or
            // whitespace-only name skips the whole save without any message.
            if (!string.IsNullOrWhiteSpace(GrapeVarietal.Name))
            {
                // Turning CanSave off before the post keeps a repeated click from saving twice.
                CanSave = false;
                GrapeVarietal.Name = GrapeVarietal.Name.Trim();
                GrapeVarietal.UpdatedBy = _currentLocalState.CurrentUser.DisplayName;
                GrapeVarietal.DateUpdated = DateTime.Now;

                _dashboardService.CallDashboardPostMethodSync("GrapeVarietal", GrapeVarietal);

                OnPropertyChanged(() => GrapeVarietal);

                _mediator.NotifyColleagues("updatebeveragestyle", GrapeVarietal);

                // Setting true and then false raises two change notifications, so a bound view
                // closes while the flag is reset for the next use.
                CloseWindow = true;
                CloseWindow = false;
            }
        }

        [MediatorMessageSink("selectbeveragestyle", ParameterType = typeof(GrapeVarietal))]
        public void GotoStyle(GrapeVarietal grapeVarietal)
        {
            GrapeVarietal = grapeVarietal;
            // Saving stays disabled until a varietal has arrived.
            CanSave = true;
        }

    }
}
