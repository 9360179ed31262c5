/*
 * Lists printed-menu templates and passes the chosen one back over the mediator. The
 * "getprintedmenutemplatelist" message starts a dashboard get of PrintedMenuTemplates, whose
 * callback sorts and publishes the result. OKCommand then sends CurrentPrintedMenuTemplate as
 * "selectprintedmenutemplate" for a registered view model to turn into a menu. Unlike the menu
 * list, it loads nothing on construction and sends no company or location in its request.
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

	[ExportViewModel("PrintedMenuTemplateListViewModel")]
	public class PrintedMenuTemplateListViewModel : NotifyPropertyChangedBase
	{
		#region Class Variables

		private static readonly ILog Log = LogManager.GetLogger(typeof(PrintedMenuTemplateListViewModel));
		private readonly IDashboardService _dashboardService;
		private readonly IMediator _mediator;
		private readonly CurrentLocalState _currentLocalState;
		private string _companyId;
		private string _locationId;
		private string _storeName;
		private string _storeTimeZone;
		private PrintedMenu _currentPrintedMenuTemplate;
		private ObservableCollection<PrintedMenu> _printedMenuTemplates;
		private bool _isLoadingPrintedMenus;

		#endregion Class Variables

		[ImportingConstructor]
		public PrintedMenuTemplateListViewModel(IDashboardService dashboardService, IMediator mediator)
		{
			log4net.Config.XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));

			_dashboardService = dashboardService;
			_mediator = mediator;
			// Registration connects GetPrintedMenuTemplates to its message; without it the
			// template list never loads.
			_mediator.Register(this);

			_currentLocalState = CurrentLocalState.GetCurrentLocalState();

			OKCommand = new DelegateCommand(SelectTemplate);
		}

		public DelegateCommand OKCommand { get; set; }
		public PrintedMenu CurrentPrintedMenuTemplate
		{
			get { return _currentPrintedMenuTemplate; }
			set
			{
				_currentPrintedMenuTemplate = value;
				OnPropertyChanged(() => CurrentPrintedMenuTemplate);
			}
		}

		public ObservableCollection<PrintedMenu> PrintedMenuTemplates
		{
			get { return _printedMenuTemplates; }
			set
			{
				_printedMenuTemplates = value;
				OnPropertyChanged(() => PrintedMenuTemplates);
			}
		}

		public bool IsLoadingPrintedMenus
		{
			get { return _isLoadingPrintedMenus; }
			set
			{
				_isLoadingPrintedMenus = value;
				OnPropertyChanged(() => IsLoadingPrintedMenus);
			}
		}

		#region Public methods

		[MediatorMessageSink("getprintedmenutemplatelist")]
		public void GetPrintedMenuTemplates()
		{
			IsLoadingPrintedMenus = true;
			// The request path carries no company or location ids. The dynamic cast binds
			// SetPrintedMenus at run time, so a result of another type throws and
			// IsLoadingPrintedMenus stays true.
			_dashboardService.CallDashboardGetMethod("PrintedMenuTemplates", typeof(IEnumerable<PrintedMenu>), o => SetPrintedMenus((dynamic)o));
		}

		#endregion

		#region Method Implementations

		private void SetPrintedMenus(IEnumerable<PrintedMenu> printedMenus)
		{
			// Ordered by PrintedMenuName ascending and published as a new collection, after which
			// the loading flag is cleared.
			PrintedMenuTemplates = new ObservableCollection<PrintedMenu>(printedMenus.OrderBy(pm => pm.PrintedMenuName));
			IsLoadingPrintedMenus = false;
		}

		private void SelectTemplate()
		{
			// Sends whatever is selected, which is null when no row is; SelectPrintedMenuTemplate
			// dereferences what it receives.
			_mediator.NotifyColleagues("selectprintedmenutemplate", CurrentPrintedMenuTemplate);
		}

		#endregion Method Implementations

	}

	#endregion Class Definition
}
