/*
 * Edits one sake category. The mediator delivers the category to edit, and the save command posts
 * it synchronously through the dashboard service and then broadcasts an update so other view
 * models can refresh. It starts with an empty category and saving disabled. Each selection message
 * enables one save, after which CanSave stays false until the next selection.
 */
using System;
using System.IO;
using System.ComponentModel.Composition;
using System.Windows;
using ZalroDex.Common;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.SakeModels;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Utilities;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using log4net.Config;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels.SakeViewModels
{
	[ExportViewModel("SakeCategoryViewModel")]
	public class SakeCategoryViewModel : NotifyPropertyChangedBase
	{
		private static readonly ILog Log = LogManager.GetLogger(typeof(SakeCategoryViewModel));

		private readonly IDashboardService _dashboardService;
		private readonly IMediator _mediator;
		private readonly CurrentLocalState _currentLocalState;
		private SakeCategory _sakeCategory;
		private bool _canSave;
		
		[ImportingConstructor]
		public SakeCategoryViewModel(IDashboardService dashboardService, IMediator mediator)
		{
			XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
			SaveCommand = new DelegateCommand(SaveCategory);
			_dashboardService = dashboardService;
			_mediator = mediator;
			// Registration lets GotoCategory receive the selection message.
			_mediator.Register(this);
			_currentLocalState = CurrentLocalState.GetCurrentLocalState();
			Category = new SakeCategory();
		}

		public DelegateCommand SaveCommand { get; set; }
		public SakeCategory Category
		{
			get { return _sakeCategory; }
			set
			{
				_sakeCategory = value;
				OnPropertyChanged(() => Category);
			}
		}

		public bool CanSave
		{
			get { return _canSave; }
			set
			{
				_canSave = value;
				OnPropertyChanged(() => CanSave);
			}
		}

		/// <summary>
		/// The name is trimmed only for the emptiness check, so "  Junmai " is saved with its
		/// spaces. A whitespace-only name saves nothing.
		/// </summary>
		public void SaveCategory()
		{
			if (!string.IsNullOrEmpty(Category.CategoryName.Trim()))
			{
				CanSave = false;
				Category.UpdatedBy = _currentLocalState.CurrentUser.DisplayName;
				Category.UpdatedById = _currentLocalState.CurrentUser.Id;
				Category.DateUpdated = DateTime.Now;
				// The post is synchronous, so the update broadcast runs only after it returns.
				_dashboardService.CallDashboardPostMethodSync("SakeCategory", Category);
				OnPropertyChanged(() => Category);
				_mediator.NotifyColleagues("updatebeveragecategory", Category);
			}
		}
		/// <summary>
		/// Runs when a category is selected. It is the only place CanSave becomes true.
		/// </summary>
		[MediatorMessageSink("selectbeveragecategory", ParameterType = typeof(SakeCategory))]
		public void GotoCategory(SakeCategory sakeCategory)
		{
			Category = sakeCategory;
			CanSave = true;
		}

		public class StyleListItem
		{
			public string StyleId { get; set; }
		}

	}
}
