/*
 * Loads POS API call statistics for the current store location and exposes them for binding. When
 * the mediator delivers "getapiusage", GetPosApiUsage raises the loading flag and reads company
 * and location from the shared local state. It also sets the technical-settings permission and
 * requests PosApiUsage/{company}/{location} from the dashboard service. The service's callback
 * hands the result to SetPosUsageStats, which sorts and publishes it and then clears the flag.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;

using System.Collections.ObjectModel;
using ZalroDex.Common.Models;
using ZalroDex.Operation.LocalState;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels
{
	#region Class Definition

	[ExportViewModel("PosApiUsageViewModel")]
	public class PosApiUsageViewModel : NotifyPropertyChangedBase
	{
		#region Class Variables

		private static readonly ILog Log = LogManager.GetLogger(typeof(PosApiUsageViewModel));
		private readonly IDashboardService _dashboardService;
		private readonly IMediator _mediator;
		private readonly CurrentLocalState _currentLocalState;
		private string _companyId;
		private string _locationId;
		private ObservableCollection<PosApiCallStat> _posApiUsage;
		private bool _isLoadingLogs;
		private bool _canAccessTechnicalSettings;

		#endregion Class Variables

		[ImportingConstructor]
		public PosApiUsageViewModel(IDashboardService dashboardService, IMediator mediator)
		{
			// Reads log4net settings from this file name, resolved against the process's current
			// directory.
			log4net.Config.XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));

			_dashboardService = dashboardService;
			_mediator = mediator;
			// Registering lets the mediator route "getapiusage" to GetPosApiUsage, so PosApiUsage
			// stays null until that message arrives.
			_mediator.Register(this);

			_currentLocalState = CurrentLocalState.GetCurrentLocalState();
		}

		public ObservableCollection<PosApiCallStat> PosApiUsage
		{
			get { return _posApiUsage; }
			set
			{
				_posApiUsage = value;
				OnPropertyChanged(() => PosApiUsage);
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

		[MediatorMessageSink("getapiusage")]
		public void GetPosApiUsage()
		{
			IsLoadingLogs = true;
			_companyId = _currentLocalState.StoreLocation.CompanyId;
			_locationId = _currentLocalState.StoreLocation.LocationId;
            // True when the current user is a super user or AreTechSavvy; it is recomputed on each
            // load, so a change of user only shows after the next "getapiusage".
            CanAccessTechnicalSettings = _currentLocalState.CurrentUser.IsSuperUser || _currentLocalState.CurrentUser.AreTechSavvy;

            // The (dynamic) cast binds to SetPosUsageStats at run time; a result that is not an
            // IEnumerable<PosApiCallStat> throws a binder exception and leaves IsLoadingLogs true.
            _dashboardService.CallDashboardGetMethod($"PosApiUsage/{_companyId}/{_locationId}", typeof(IEnumerable<PosApiCallStat>), o => SetPosUsageStats((dynamic)o));
		}

		

		private void SetPosUsageStats(IEnumerable<PosApiCallStat> posApiCallStats)
		{
			// Newest first: CallDate descending, then CallHour descending, so two entries on one
			// date at hours 9 and 14 list hour 14 first. A new collection replaces the old one
			// rather than being refilled.
			PosApiUsage = new ObservableCollection<PosApiCallStat>(posApiCallStats.OrderByDescending(ael => ael.CallDate).ThenByDescending(pos => pos.CallHour));
			IsLoadingLogs = false;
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
	}

	#endregion Class Definition
}
