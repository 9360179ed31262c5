/*
 * Supplies the template list for the website-page template window. A "getwebsitepagetemplatelist"
 * message, sent by ManageWebsiteViewModel just before it opens the window, makes
 * GetWebsitePageTemplates request the templates from the dashboard service. The callback sorts the
 * result by SiteName and clears the loading flag. OKCommand sends the selected template back as a
 * "selectwebsitepagetemplate" message, which ManageWebsiteViewModel turns into a new page for the
 * current store.
 */
#region Using Directives

using ZalroDex.Common.Models;
using ZalroDex.Operation.LocalState;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using log4net.Config;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.ViewModelLocator;

using Microsoft.Win32;

#endregion

namespace ZalroDex.Operation.ViewModels
{
	#region Using Directives

	#endregion

	[ExportViewModel("WebsitePageTemplateListViewModel")]
	public class WebsitePageTemplateListViewModel : NotifyPropertyChangedBase
	{
		#region Declarations

		private readonly IDashboardService _dashboardService;
		private readonly IMediator _mediator;
		private readonly CurrentLocalState _currentLocalState;
		private string _companyId;
		private string _locationId;
		private string _storeName;
		private string _storeTimeZone;
		private WebSite _currentWebsitePageTemplate;
		private ObservableCollection<WebSite> _websitePageTemplates;
		private static readonly ILog Log = LogManager.GetLogger(typeof(WebsitePageTemplateListViewModel));
		private bool _isLoadingWebsitePages;
		#endregion
		#region Constructors
		/// <summary>
		/// This is auto injected so we can get some services.
		/// </summary>
		/// <param name="dashboardService"></param>
		/// <param name="mediator"></param>
		[ImportingConstructor]
		public WebsitePageTemplateListViewModel(IDashboardService dashboardService, IMediator mediator)
		{
			XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));

			_dashboardService = dashboardService;
			_mediator = mediator;
			// Registration is what lets the "getwebsitepagetemplatelist" message reach
			// GetWebsitePageTemplates.
			_mediator.Register(this);

			_currentLocalState = CurrentLocalState.GetCurrentLocalState(); // Instantiate the current local state class here so we can use its properties

			// OK does not close the window itself; it only sends the selection out through the
			// mediator.
			OKCommand = new DelegateCommand(SelectTemplate);
		}
		#endregion

		#region Commands

		public DelegateCommand OKCommand { get; set; }
		#endregion

		#region Properties
		public WebSite CurrentWebsitePageTemplate {
			get { return _currentWebsitePageTemplate; }
			set {
				_currentWebsitePageTemplate = value;
				OnPropertyChanged(() => CurrentWebsitePageTemplate);
			}
		}

		/// <summary>
		/// The setter replaces the collection as a whole, and a new collection is built on every
		/// load.
		/// </summary>
		public ObservableCollection<WebSite> WebsitePageTemplates {
			get { return _websitePageTemplates; }
			set
			{
				_websitePageTemplates = value;
				OnPropertyChanged(() => WebsitePageTemplates);
			}
		}

		public bool IsLoadingWebsitePages {
			get { return _isLoadingWebsitePages; }
			set {
				_isLoadingWebsitePages = value;
				OnPropertyChanged(() => IsLoadingWebsitePages);
			}
		}
		#endregion

		#region Event Handlers
		[MediatorMessageSink("getwebsitepagetemplatelist")]
		public void GetWebsitePageTemplates()
		{
			// The flag is set before the request and cleared only in SetWebsiteTemplates, so it
			// stays true if no callback arrives.
			IsLoadingWebsitePages = true;			
			
			// The route has no company or location part, so the same template list is requested
			// for every store. The callback casts the result object to IEnumerable<WebSite>.
			_dashboardService.CallDashboardGetMethod($"WebsiteTemplates", typeof(IEnumerable<WebSite>),
				o => SetWebsiteTemplates((IEnumerable<WebSite>)o), "");
		}
		#endregion

		#region Public Methods


		#endregion

		#region Helper Methods

		private void SetWebsiteTemplates(IEnumerable<WebSite> WebsitePages)
		{
			// The list is sorted by SiteName, so "Menu" comes after "Contact". A null argument
			// makes OrderBy throw.
			WebsitePageTemplates = new ObservableCollection<WebSite>(WebsitePages.OrderBy(pm=>pm.SiteName));
			IsLoadingWebsitePages = false;
		}

		private void SelectTemplate()
		{
			// CurrentWebsitePageTemplate is sent as is, including null when no row is selected.
			// The receiver changes and posts the object it gets.
			_mediator.NotifyColleagues<WebSite>("selectwebsitepagetemplate", CurrentWebsitePageTemplate);
		}
		#endregion


	}
}
