/*
 * Manages the store location's printed menus: loading, creating, editing, copying, deleting and
 * starting one from a template. GetPrintedMenus fetches PrintedMenu/{company}/{location}, and
 * SetPrintedMenus sorts and publishes the result. A load runs on construction, on each
 * ShowPreviousPrintedMenus assignment, on the "getprintedmenulist" message, and after a confirmed
 * dialog, a copy or a template use. Editing opens DesignPrintMenuWindow after the chosen menu is
 * sent through the mediator as "selectprintedmenu". Templates come back from
 * PrintedMenuTemplateListWindow as "selectprintedmenutemplate", and the company and location ids
 * cached by the last load are stamped onto new menus.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;

using System.Collections.ObjectModel;
using System.Windows;
using ZalroDex.Common.Models;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Views;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels
{
	#region Class Definition

	[ExportViewModel("PrintedMenuListViewModel")]
	public class PrintedMenuListViewModel : NotifyPropertyChangedBase
	{
		#region Class Variables

		private static readonly ILog Log = LogManager.GetLogger(typeof(PrintedMenuListViewModel));
		private readonly IDashboardService _dashboardService;
		private readonly IMediator _mediator;
		private readonly CurrentLocalState _currentLocalState;
		private string _companyId;
		private string _locationId;
		private string _storeName;
		private string _storeTimeZone;
		private PrintedMenu _currentPrintedMenu;
		private ObservableCollection<PrintedMenu> _events;
		private bool _showPreviousPrintedMenus;
		private bool _isLoadingPrintedMenus;

		#endregion Class Variables

		[ImportingConstructor]
		public PrintedMenuListViewModel(IDashboardService dashboardService, IMediator mediator)
		{
			log4net.Config.XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));

			_dashboardService = dashboardService;
			_mediator = mediator;
			_mediator.Register(this);

			// Must come before ShowPreviousPrintedMenus is set, because that setter loads the list
			// and reads StoreLocation from this state; in the other order it would dereference
			// null.
			_currentLocalState = CurrentLocalState.GetCurrentLocalState();

			// Besides setting the flag, this runs the first load, which also fills _companyId and
			// _locationId for NewPrintedMenu and SelectPrintedMenuTemplate.
			ShowPreviousPrintedMenus = true;

			NewPrintedMenuCommand = new DelegateCommand(NewPrintedMenu);
			PrintedMenuDetailCommand = new DelegateCommand(EditPrintedMenu);
			DeletePrintedMenuCommand = new DelegateCommand(DeletePrintedMenu);
			CopyPrintedMenuCommand = new DelegateCommand(CopyPrintedMenu);
			PrintedMenuTemplatesCommand = new DelegateCommand(PrintedMenuTemplates);
		}

		public DelegateCommand NewPrintedMenuCommand { get; set; }
		public DelegateCommand DeletePrintedMenuCommand { get; set; }
		public DelegateCommand CopyPrintedMenuCommand { get; set; }
		public DelegateCommand PrintedMenuDetailCommand { get; set; }
		public DelegateCommand PrintedMenuTemplatesCommand { get; set; }

		public PrintedMenu CurrentPrintedMenu
		{
			get { return _currentPrintedMenu; }
			set
			{
				_currentPrintedMenu = value;
				OnPropertyChanged(() => CurrentPrintedMenu);
			}
		}

		public ObservableCollection<PrintedMenu> PrintedMenus
		{
			get { return _events; }
			set
			{
				_events = value;
				OnPropertyChanged(() => PrintedMenus);
			}
		}

		public bool ShowPreviousPrintedMenus
		{
			get { return _showPreviousPrintedMenus; }
			set
			{
				_showPreviousPrintedMenus = value;
				OnPropertyChanged(() => ShowPreviousPrintedMenus);
				// Every assignment reloads the list, even one that keeps the same value.
				GetPrintedMenus();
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

		[MediatorMessageSink("getprintedmenulist")]
		public void GetPrintedMenus()
		{
			IsLoadingPrintedMenus = true;
			_companyId = _currentLocalState.StoreLocation.CompanyId;

			_locationId = _currentLocalState.StoreLocation.LocationId;

			_storeName = _currentLocalState.StoreLocation.StoreName;

			_storeTimeZone = _currentLocalState.StoreLocation.TimeZone;


			// The result is routed through a dynamic cast to SetPrintedMenus, so a response of any
			// other type raises a binder exception and leaves IsLoadingPrintedMenus true.
			_dashboardService.CallDashboardGetMethodSync($"PrintedMenu/{_companyId}/{_locationId}", typeof(IEnumerable<PrintedMenu>), o => SetPrintedMenus((dynamic)o));
		}

		#endregion

		#region Method Implementations

		private void SetPrintedMenus(IEnumerable<PrintedMenu> printedMenus)
		{
			// Sorted by PrintedMenuName ascending, so menus named "Bottles" and "Ales" come out as
			// "Ales", "Bottles".
			PrintedMenus = new ObservableCollection<PrintedMenu>(printedMenus.OrderBy(pm => pm.PrintedMenuName));
			IsLoadingPrintedMenus = false;
		}

		private void NewPrintedMenu()
		{
			// Defaults for a new menu: Id left unset, Alphabetical order and Keg containers, with
			// company and location taken from the last load.
			var newPrintedMenu = new PrintedMenu
			{
				CompanyId = _companyId,
				LocationId = _locationId,
				PrintedMenuName = "(New Printed Menu)",
				IsTemplate = false,
				SortOrder = "Alphabetical",
				ContainerType = "Keg",
				SupportedBeverageTypes = new List<SupportedBeverageType>()
			};

			// Only beverage types the store offers on tap or in bottles are copied, and only their
			// BeverageType is carried; a type offered neither way is left out.
			foreach (var supportedBeverageType in _currentLocalState.StoreLocation.SupportedBeverageTypes)
			{
				if (supportedBeverageType.OnTap || supportedBeverageType.InBottles)
					newPrintedMenu.SupportedBeverageTypes.Add(new SupportedBeverageType()
					{
						BeverageType = supportedBeverageType.BeverageType
					});
			}

			var printedMenuWindow = new DesignPrintMenuWindow();
			// The new menu travels by mediator message after the window is constructed and before
			// it is shown modally.
			_mediator.NotifyColleagues("selectprintedmenu", newPrintedMenu);

			var dialogResult = printedMenuWindow.ShowDialog();

			// ShowDialog returns bool?, so false and null both count as cancel and leave the list
			// alone. On OK the list is reloaded and the menu whose Id matches the window's
			// NewPrintedMenu.EntityId is selected; SingleOrDefault gives null when none matches
			// and throws if more than one does.
			if (dialogResult == true)
			{
				// Refresh the list
				GetPrintedMenus();

				// Select the new Printed Menu
				CurrentPrintedMenu = PrintedMenus.SingleOrDefault(e => e.Id == printedMenuWindow.NewPrintedMenu.EntityId);
			}
		}

		private void EditPrintedMenu()
		{
			// With no selection nothing happens; otherwise it follows NewPrintedMenu's dialog
			// flow, with the selected menu as the message payload.
			if (CurrentPrintedMenu != null)
			{
				var printedMenuWindow = new DesignPrintMenuWindow();

				_mediator.NotifyColleagues("selectprintedmenu", CurrentPrintedMenu);

				var dialogResult = printedMenuWindow.ShowDialog();

				if (dialogResult == true)
				{
					// Refresh the list
					GetPrintedMenus();

					// Select the new Printed Menu
					CurrentPrintedMenu = PrintedMenus.SingleOrDefault(u => u.Id == printedMenuWindow.NewPrintedMenu.EntityId);
				}
			}
		}

		private void DeletePrintedMenu()
		{
			// The confirmation box appears only when a menu is selected, because && stops at the
			// null check.
			if (CurrentPrintedMenu != null && MessageBox.Show("Are you sure you want to delete this menu? ", "Delete PrintedMenu", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) ==
			MessageBoxResult.Yes)
			{
				// A menu with an empty Id gets no delete call; in both cases it is removed from
				// the local list.
				if(!string.IsNullOrEmpty(CurrentPrintedMenu.Id))
				{
					_dashboardService.CallDashboardDeleteMethod($"PrintedMenu/{CurrentPrintedMenu.Id}");
				}
				PrintedMenus.Remove(CurrentPrintedMenu);
			}
		}

		private void CopyPrintedMenu()
		{
			// Copies only a menu that has an Id. It changes the selected object in place: the Id
			// is cleared and " (Copy)" is appended, so "Lager Board" is posted as "Lager Board
			// (Copy)" before the list reloads.
			if (CurrentPrintedMenu != null && !string.IsNullOrEmpty(CurrentPrintedMenu.Id))
			{
				CurrentPrintedMenu.Id = null;
				CurrentPrintedMenu.PrintedMenuName += " (Copy)";
				_dashboardService.CallDashboardPostMethodSync("PrintedMenu", CurrentPrintedMenu);
				GetPrintedMenus();
			}
		}

		private void PrintedMenuTemplates()
		{
			var window = new PrintedMenuTemplateListWindow();
			// The template list loads on this message, sent before the modal window opens; a
			// chosen template comes back through "selectprintedmenutemplate".
			_mediator.NotifyColleagues("getprintedmenutemplatelist");

			window.ShowDialog();
		}

		[MediatorMessageSink("selectprintedmenutemplate", ParameterType = typeof(PrintedMenu))]
		public void SelectPrintedMenuTemplate(PrintedMenu printedMenuTemplate)
		{
			CurrentPrintedMenu = printedMenuTemplate;
			CurrentPrintedMenu.Id = null;
			CurrentPrintedMenu.IsTemplate = false;
			CurrentPrintedMenu.CompanyId = _companyId;
			CurrentPrintedMenu.LocationId = _locationId;

			_dashboardService.CallDashboardPostMethodSync("PrintedMenu", CurrentPrintedMenu);
			GetPrintedMenus();
		}


		#endregion Method Implementations

	}

	#endregion Class Definition
}
