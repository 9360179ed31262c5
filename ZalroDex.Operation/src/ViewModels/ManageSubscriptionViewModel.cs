/*
 * Holds subscription data for the current store location. The view model is built through its
 * importing constructor and registers with the mediator, so GoToSubscriptionInfo runs whenever a
 * "selectsubscriptioninfo" message is sent. That handler reads the company and location ids from
 * the shared CurrentLocalState and creates VerifyCardCommand. The constructor also sets up
 * log4net, switches the dashboard service into admin mode and sets the Stripe key, all before any
 * message arrives.
 */
#region Using Directives

using ZalroDex.Common.Models;
using ZalroDex.Operation.LocalState;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using log4net.Config;
using Stripe;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Windows;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.ViewModelLocator;

#endregion

namespace ZalroDex.Operation.ViewModels
{
	[ExportViewModel("ManageSubscriptionViewModel")]
	public class ManageSubscriptionViewModel : NotifyPropertyChangedBase
	{
		#region Declarations

		private readonly IDashboardService _dashboardService;
		private readonly IMediator _mediator;
		private readonly CurrentLocalState _currentLocalState;
		private string _companyId;
		private string _locationId;
		private StoreLocation _storeLocation;
		private SourceCard _sourceCard;
		private bool _cardVerified;
		private List<int> _futureYears;
		#endregion
		#region Constructors
		/// <summary>
		/// This is auto injected so we can get some services.
		/// </summary>
		/// <param name="dashboardService"></param>
		/// <param name="mediator"></param>
		[ImportingConstructor]
		public ManageSubscriptionViewModel(IDashboardService dashboardService, IMediator mediator)
		{
			// The relative file name resolves against the process working directory, and the
			// log4net setup is repeated each time this view model is built.
			XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
			_dashboardService = dashboardService;
			// Admin mode is set on the injected service instance when the view model is built, not
			// when a message is handled.
			_dashboardService.IsAdminMode = true;
			_mediator = mediator;
			_mediator.Register(this);

			// The handler below reads StoreLocation from this object, so the local state must have
			// a store location by the time the message is sent.
			_currentLocalState = CurrentLocalState.GetCurrentLocalState(); // Instantiate the current local state class here so we can use its properties
			// Stripe.net keeps this key in static configuration, so it applies to every Stripe
			// call in the process, not just to this view model.
			StripeConfiguration.SetApiKey("YOUR_STRIPE_SECRET_KEY");		
		}
		#endregion

		#region Commands

		public DelegateCommand NewCustomerCommand { get; set; }
		/// <summary>
		/// Stays null until the "selectsubscriptioninfo" handler assigns it; as an auto-property it
		/// raises no change notification when set.
		/// </summary>
		public DelegateCommand VerifyCardCommand { get; set; }

		#endregion

		#region Properties

		public StoreLocation StoreLocation {
			get { return _storeLocation; }
			set {
				_storeLocation = value;
				OnPropertyChanged(() => StoreLocation);
			}
		}

		public SourceCard SourceCard {
			get { return _sourceCard; }
			set {
				_sourceCard = value;
				OnPropertyChanged(() => SourceCard);
			}
		}

		public bool CardVerified {
			get { return _cardVerified; }
			set {
				_cardVerified = value;
				OnPropertyChanged(() => CardVerified);
			}
		}

		public List<int> FutureYears {
			get { return _futureYears; }
			set {
				_futureYears = value;
				OnPropertyChanged(() => FutureYears);
			}
		}
		#endregion

		#region Event Handlers
		[MediatorMessageSink("selectsubscriptioninfo")]
		public void GoToSubscriptionInfo()
		{
			// Throws NullReferenceException if the local state has no StoreLocation yet.
			_companyId = _currentLocalState.StoreLocation.CompanyId;
			_locationId = _currentLocalState.StoreLocation.LocationId;

			VerifyCardCommand = new DelegateCommand(VerifyCard);
		}
		#endregion

		#region Public Methods
		public void VerifyCard()
		{
		}
		#endregion
	}
}
