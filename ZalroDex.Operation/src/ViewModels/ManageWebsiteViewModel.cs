/*
 * Lists the website pages of the current company and location and runs the create, edit, delete,
 * copy and template actions on them. A "getwebsitepagelist" message loads the list through the
 * dashboard service, and the callback sorts it by SiteName. Create and edit build a
 * DesignWebsitePageWindow and send the page out as a "selectwebitepage" message. If the modal
 * dialog returns true, they reload the list and reselect the page by id. Copy and template
 * selection post a page with a null Id and then reload. The template window sends its choice back
 * as a "selectwebsitepagetemplate" message, which SelectWebsitePageTemplate receives.
 */
#region Using Directives

using ZalroDex.Common.Models;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Views;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using log4net.Config;
using System;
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

#endregion

namespace ZalroDex.Operation.ViewModels
{
	[ExportViewModel("ManageWebsiteViewModel")]
	public class ManageWebsiteViewModel : NotifyPropertyChangedBase
	{
		#region Declarations

		private readonly IDashboardService _dashboardService;
		private readonly IMediator _mediator;
		private readonly CurrentLocalState _currentLocalState;
		private string _companyId;
		private string _locationId;
		private string _storeName;
		private string _storeTimeZone;
		private WebSite _currentWebsitePage;
		private ObservableCollection<WebSite> _websitePages;
		private static readonly ILog Log = LogManager.GetLogger(typeof(ManageWebsiteViewModel));
		private bool _isLoadingWebsitePages;
		#endregion
		#region Constructors
		/// <summary>
		/// This is auto injected so we can get some services.
		/// </summary>
		/// <param name="dashboardService"></param>
		/// <param name="mediator"></param>
		[ImportingConstructor]
		public ManageWebsiteViewModel(IDashboardService dashboardService, IMediator mediator)
		{
			XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
			_dashboardService = dashboardService;
			_mediator = mediator;
			_mediator.Register(this);

			_currentLocalState = CurrentLocalState.GetCurrentLocalState(); // Instantiate the current local state class here so we can use its properties

			// The commands are created once here, so every command is ready as soon as the view
			// model exists.
			NewWebsitePageCommand = new DelegateCommand(NewWebsitePage);
			WebsitePageDetailCommand = new DelegateCommand(EditWebsitePage);
			DeleteWebsitePageCommand = new DelegateCommand(DeleteWebsitePage);
			CopyWebsitePageCommand = new DelegateCommand(CopyWebsitePage);
			WebsitePageTemplatesCommand = new DelegateCommand(WebsitePageTemplates);
		}
		#endregion

		#region Commands

		public DelegateCommand NewWebsitePageCommand { get; set; }
		public DelegateCommand DeleteWebsitePageCommand { get; set; }
		public DelegateCommand CopyWebsitePageCommand { get; set; }
		public DelegateCommand WebsitePageDetailCommand { get; set; }
		public DelegateCommand WebsitePageTemplatesCommand { get; set; }

		#endregion
		#region Properties

		public WebSite CurrentWebsitePage {
			get { return _currentWebsitePage; }
			set {
				_currentWebsitePage = value;
				OnPropertyChanged(() => CurrentWebsitePage);
			}
		}

		public ObservableCollection<WebSite> WebsitePages {
			get { return _websitePages; }
			set {
				_websitePages = value;
				OnPropertyChanged(() => WebsitePages);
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
		[MediatorMessageSink("getwebsitepagelist")]
		public void GetWebsitePages()
		{
			// Only SetWebsitePages clears this flag, so it stays true until the data callback
			// runs.
			IsLoadingWebsitePages = true;

			// The ids are cached in fields because NewWebsitePage and SelectWebsitePageTemplate
			// stamp them onto pages they build later.
			_companyId = _currentLocalState.StoreLocation.CompanyId;
			_locationId = _currentLocalState.StoreLocation.LocationId;
			_storeName = _currentLocalState.StoreLocation.StoreName;
			_storeTimeZone = _currentLocalState.StoreLocation.TimeZone;

			// With company "c1" and location "l2", the route is "Website/c1/l2". The callback
			// casts the result object to IEnumerable<WebSite> before passing it on.
			_dashboardService.CallDashboardGetMethodSync($"Website/{_companyId}/{_locationId}", typeof(IEnumerable<WebSite>),
				o => SetWebsitePages((IEnumerable<WebSite>)o));
		}
		#endregion

		#region Public Methods

		private void SetWebsitePages(IEnumerable<WebSite> websitePages)
		{
			// Replaces the whole collection, so the setter raises a change notification. Pages
			// named "Home" and "About" end up in the order "About", "Home". A null argument makes
			// OrderBy throw.
			WebsitePages = new ObservableCollection<WebSite>(websitePages.OrderBy(pm=>pm.SiteName));
			IsLoadingWebsitePages = false;
		}
		

		private void NewWebsitePage()
		{
			// The page has no Id yet, and its ids come from the most recent GetWebsitePages call.
			var newWebsitePage = new WebSite
			{
				CompanyId = _companyId,
				LocationId = _locationId,
				SiteName = "(New Site Page)",
				IsTemplate = false
			};

			var WebsitePageWindow = new DesignWebsitePageWindow();
			// The page reaches the dialog through the mediator, not through the window object,
			// before the modal loop starts.
			_mediator.NotifyColleagues("selectwebitepage", newWebsitePage);
			if (WebsitePageWindow.ShowDialog() == true)
			{
				// The lookup on the next line sees the reloaded list only if the service callback
				// has run before this call returns.
				GetWebsitePages();
				// SingleOrDefault gives null when no page has the returned id and throws if more
				// than one page does.
				CurrentWebsitePage = WebsitePages.SingleOrDefault(e => e.Id == WebsitePageWindow.NewWebsitePage.EntityId);
			}
		}

		private void EditWebsitePage()
		{
			if (CurrentWebsitePage != null)
			{
				var WebsitePageWindow = new DesignWebsitePageWindow();
				_mediator.NotifyColleagues<WebSite>("selectwebitepage", CurrentWebsitePage);
				if (WebsitePageWindow.ShowDialog() == true)
				{
					GetWebsitePages();
					CurrentWebsitePage = WebsitePages.SingleOrDefault(u => u.Id == WebsitePageWindow.NewWebsitePage.EntityId);
				}
			}
		}

		private void DeleteWebsitePage()
		{
			// Because of short-circuit evaluation, the confirmation box appears only when a page
			// is selected.
			if (CurrentWebsitePage != null && MessageBox.Show("Are you sure you want to delete this Web Site Page? ", "Delete Website Page", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
			{
				// A page without an Id is removed from the list only; no delete request is sent
				// for it.
				if (!string.IsNullOrEmpty(CurrentWebsitePage.Id))
				{
					_dashboardService.CallDashboardDeleteMethod($"Website/{CurrentWebsitePage.Id}");
				}

				// The selection is not cleared here, so CurrentWebsitePage still refers to the
				// removed page.
				WebsitePages.Remove(CurrentWebsitePage);
			}
		}
		private void CopyWebsitePage()
		{
			if (CurrentWebsitePage != null && !string.IsNullOrEmpty(CurrentWebsitePage.Id))
			{
				// The selected object itself is changed: "Home" becomes "Home (Copy)" with a null
				// Id, and it stays that way until the reload replaces the list.
				CurrentWebsitePage.Id = null;
				CurrentWebsitePage.SiteName += " (Copy)";
				_dashboardService.CallDashboardPostMethodSync("Website", CurrentWebsitePage);
				GetWebsitePages();
			}
		}

		private void WebsitePageTemplates()
		{
			// The window is created first, then the message loads the template list, then
			// ShowDialog blocks until the window closes.
			var WebsitePageTemplate = new WebsitePageTemplateListWindow();
			_mediator.NotifyColleagues("getwebsitepagetemplatelist");
			WebsitePageTemplate.ShowDialog();
		}

		[MediatorMessageSink("selectwebsitepagetemplate", ParameterType = typeof(WebSite))]
		public void SelectWebsitePageTemplate(WebSite websitePageTemplate)
		{
			CurrentWebsitePage = websitePageTemplate;
			// The received template object itself is changed and posted as a new page. A null
			// argument throws here.
			CurrentWebsitePage.Id = null;
			CurrentWebsitePage.IsTemplate = false;
			CurrentWebsitePage.CompanyId = _companyId;
			CurrentWebsitePage.LocationId = _locationId;
			_dashboardService.CallDashboardPostMethodSync("Website", CurrentWebsitePage);
			GetWebsitePages();
		}

		#endregion

		#region Helper Methods

		#endregion
	}
}
