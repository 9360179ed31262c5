/*
 * Shows the "What's New" text for the user. When a "selectstore" message arrives with a
 * StoreLocation, GetIssueDetails records the location. It then copies the current user and role
 * from the shared CurrentLocalState and asks the dashboard service for the text. The callback
 * stores the text in WhatsNewText, whose setter raises the change notification the view binds to.
 */
#region Using Directives

using ZalroDex.Common.Models;
using ZalroDex.Operation.LocalState;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using log4net.Config;
using System.ComponentModel.Composition;
using System.IO;
using System.Windows;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.ViewModelLocator;

using System.Windows.Controls;
using System.Web.UI.WebControls;

#endregion

namespace ZalroDex.Operation.ViewModels
{
	#region Using Directives

	#endregion

	[ExportViewModel("WhatsNewViewModel")]
	public class WhatsNewViewModel : NotifyPropertyChangedBase
	{
		#region Declarations

		private readonly IDashboardService _dashboardService;
		private readonly IMediator _mediator;
		private readonly CurrentLocalState _currentLocalState;
		private StoreLocation _storeLocation;
		private User _currentUser;
		private UserRole _currentUserRole;
		private string _whatsNewText;
		private static readonly ILog Log = LogManager.GetLogger(typeof(WhatsNewViewModel));

		#endregion
		#region Constructors
		/// <summary>
		/// This is auto injected so we can get some services.
		/// </summary>
		/// <param name="dashboardService"></param>
		/// <param name="mediator"></param>
		[ImportingConstructor]
		public WhatsNewViewModel(IDashboardService dashboardService, IMediator mediator)
		{
			XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
			_dashboardService = dashboardService;
			_mediator = mediator;
			// Registration is what routes "selectstore" messages to GetIssueDetails.
			_mediator.Register(this);

			_currentLocalState = CurrentLocalState.GetCurrentLocalState(); // Instantiate the current local state class here so we can use its properties
		}
		#endregion

		#region Commands
		public DelegateCommand ReadNoticeCommand { get; set; }
		#endregion

		#region Properties
		public User CurrentUser {
			get { return _currentUser; }
			set {
				_currentUser = value;
				OnPropertyChanged(() => CurrentUser);
			}
		}

		public UserRole CurrentUserRole {
			get { return _currentUserRole; }
			set {
				_currentUserRole = value;
				OnPropertyChanged(() => CurrentUserRole);
			}
		}

		public string WhatsNewText {
			get { return _whatsNewText; }
			set
			{
				_whatsNewText = value;
				OnPropertyChanged(() => WhatsNewText);
			}
		}
		#endregion

		#region Event Handlers
		#endregion

		#region Public Methods
		[MediatorMessageSink("selectstore", ParameterType = typeof(StoreLocation))]
		public void GetIssueDetails(StoreLocation storeLocation)
		{
			_storeLocation = storeLocation;

			// The user and role come from the shared local state, not from the message, so they
			// reflect whoever is logged in when the store is selected.
			CurrentUser = _currentLocalState.CurrentUser;
			CurrentUserRole = _currentLocalState.CurrentUserRole;

			// The "WhatsNew" route has no store or user part, so the same text is requested for
			// any store. The callback casts the result object to string.
			_dashboardService.CallDashboardGetMethodSync("WhatsNew", typeof(string),
				o => SetWhatsNew((string)o));
		}
		#endregion

		#region Helper Methods
		private void SetWhatsNew(string whatsNewText)
		{
			// Going through the property setter is what raises the change notification; writing
			// the field directly would leave the view unchanged.
			WhatsNewText = whatsNewText;
		}
		#endregion
	}
}
