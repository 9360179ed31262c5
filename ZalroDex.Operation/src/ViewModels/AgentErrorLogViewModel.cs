/*
 * Loads agent error logs for the store location held in the local state and exposes them, newest
 * first, together with a loading flag and a technical-settings permission flag for binding. A
 * "getagenterrorlogs" mediator message runs GetAgentLogs. GetAgentLogs reads the company, location
 * and user from the shared local state, then asks the dashboard service for the
 * "AgentErrors/{company}/{location}" route with SetAgentErrorLogs as the callback. IsLoadingLogs
 * is raised before the request and cleared only in that callback.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using ZalroDex.Common.Models;
using ZalroDex.Operation.LocalState;
using ZalroDex.Services.ServiceInterfaces;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels
{
    [ExportViewModel("AgentErrorLogViewModel")]
    public class AgentErrorLogViewModel : NotifyPropertyChangedBase
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(AgentErrorLogViewModel));

        private readonly CurrentLocalState _currentLocalState;

        private readonly IDashboardService _dashboardService;

        private readonly IMediator _mediator;

        private string _companyId;

        private string _locationId;

        private AgentErrorLog _currentAgentErrorLog;

        private ObservableCollection<AgentErrorLog> _agentErrorLogs;

        private bool _isLoadingLogs;

        private bool _canAccessTechnicalSettings;

        [ImportingConstructor]
        public AgentErrorLogViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            // Configures log4net from a file path relative to the working directory; the other
            // view models in this folder make the same call.
            log4net.Config.XmlConfigurator.Configure(new System.IO.FileInfo("ZalroDex.Operation.exe.log4net"));
            _dashboardService = dashboardService;
            _mediator = mediator;
            // Registration lets the mediator route the "getagenterrorlogs" message to
            // GetAgentLogs.
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();
        }

        public AgentErrorLog CurrentAgentErrorLog
        {
            get { return _currentAgentErrorLog; }
            set
            {
                _currentAgentErrorLog = value;
                OnPropertyChanged(() => CurrentAgentErrorLog);
            }
        }

        public ObservableCollection<AgentErrorLog> AgentErrorLogs
        {
            get { return _agentErrorLogs; }
            set
            {
                _agentErrorLogs = value;
                OnPropertyChanged(() => AgentErrorLogs);
            }
        }

        public bool IsLoadingLogs
        {
            get { return _isLoadingLogs; }
            set
            {
                _isLoadingLogs = value;
                OnPropertyChanged(() => IsLoadingLogs);
            }
        }

        public bool CanAccessTechnicalSettings
        {
            get { return _canAccessTechnicalSettings; }
            set
            {
                _canAccessTechnicalSettings = value;
                OnPropertyChanged(() => CanAccessTechnicalSettings);
            }
        }

        [MediatorMessageSink("getagenterrorlogs")]
        public void GetAgentLogs()
        {
            IsLoadingLogs = true;
            // Company and location are read again on every message, so a change of store location
            // in the local state takes effect on the next request.
            _companyId = _currentLocalState.StoreLocation.CompanyId;
            _locationId = _currentLocalState.StoreLocation.LocationId;
            // Either flag grants access; for example, a user who is not a super user but is marked
            // tech-savvy gets true.
            CanAccessTechnicalSettings = _currentLocalState.CurrentUser.IsSuperUser || _currentLocalState.CurrentUser.AreTechSavvy;
            // The callback receives the result as object and casts it to the requested type; the
            // loading flag stays set until the callback runs.
            _dashboardService.CallDashboardGetMethod($"AgentErrors/{_companyId}/{_locationId}", typeof(IEnumerable<AgentErrorLog>), o => SetAgentErrorLogs((IEnumerable<AgentErrorLog>)o), "");
        }
        
        private void SetAgentErrorLogs(IEnumerable<AgentErrorLog> agentErrorLogs)
        {
            // A new collection replaces the old one rather than being filled in place, so the
            // setter raises a single change notification; sorting by ErrorDateTime descending puts
            // the latest error first.
            AgentErrorLogs = new ObservableCollection<AgentErrorLog>(agentErrorLogs.OrderByDescending(ael => ael.ErrorDateTime));
            IsLoadingLogs = false;
        }

    }
}
