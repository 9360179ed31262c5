/*
 * Lists the current store's menu designs and deletes the selected one. A getmenudesignlist
 * mediator message starts a service call keyed by the store's company and location ids. The call's
 * callback sorts the results by name into MenuDesigns and clears the loading flag. Deletion asks
 * for confirmation, calls the service for designs that have an id, and removes the design from the
 * bound collection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using ZalroDex.Common;
using ZalroDex.Common.Models;
using ZalroDex.Operation.LocalState;
using ZalroDex.Services.ServiceInterfaces;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.ViewModelLocator;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using log4net;
using log4net.Config;
using MenuItem = ZalroDex.Common.Models.MenuItem;

namespace ZalroDex.Operation.ViewModels
{
    [ExportViewModel("ManageMenuDesignsViewModel")]
    public class ManageMenuDesignsViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ManageMenuDesignsViewModel));
        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;

        /// <summary>
        /// Copied from the store location on each fetch; only the company and location ids enter
        /// the request path.
        /// </summary>
        private string _companyId;
        private string _locationId;
        private string _storeName;
        private string _storeTimeZone;

        private MenuDesign _currenMenuDesign;
        private ObservableCollection<MenuDesign> _menuDesigns;
        /// <summary>
        /// Set to true at the start of GetMenuDesigns and cleared when SetMenuDesigns runs.
        /// </summary>
        private bool _isLoadingMenuDesigns;

        [ImportingConstructor]
        public ManageMenuDesignsViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
            _dashboardService = dashboardService;
            _mediator = mediator;

            // Registering routes the getmenudesignlist message to GetMenuDesigns.
            _mediator.Register(this);

            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            DeleteMenuDesignCommand = new DelegateCommand(DeleteMenuDesign);
        }

        public DelegateCommand NewWebsitePageCommand { get; set; }
        public DelegateCommand DeleteMenuDesignCommand { get; set; }
        public DelegateCommand CopyWebsitePageCommand { get; set; }
        public DelegateCommand WebsitePageDetailCommand { get; set; }
        public DelegateCommand WebsitePageTemplatesCommand { get; set; }

        /// <summary>
        /// The selection that DeleteMenuDesign acts on.
        /// </summary>
        public MenuDesign CurrentMenuDesign
        {
            get { return _currenMenuDesign; }
            set
            {
                _currenMenuDesign = value;
                OnPropertyChanged(() => CurrentMenuDesign);                
            }
        }

        public ObservableCollection<MenuDesign> MenuDesigns
        {
            get { return _menuDesigns; }
            set
            {
                _menuDesigns = value;
                OnPropertyChanged(()=>MenuDesigns);
            }
        }

        public bool IsLoadingMenuDesigns
        {
            get { return _isLoadingMenuDesigns; }
            set
            {
                _isLoadingMenuDesigns = value;
                OnPropertyChanged(() => IsLoadingMenuDesigns);
            }
        }

        /// <summary>
        /// Builds the request path MenuDesigns/{companyId}/{locationId}, for example
        /// MenuDesigns/c1/l7. The callback receives an object and casts it to dynamic, so the call
        /// to SetMenuDesigns binds against the object's runtime type.
        /// </summary>
        [MediatorMessageSink("getmenudesignlist")]
        public void GetMenuDesigns()
        {
            IsLoadingMenuDesigns = true;
            _companyId = _currentLocalState.StoreLocation.CompanyId;
            _locationId = _currentLocalState.StoreLocation.LocationId;
            _storeName = _currentLocalState.StoreLocation.StoreName;
            _storeTimeZone = _currentLocalState.StoreLocation.TimeZone;

            _dashboardService.CallDashboardGetMethod(
                                                            string.Format("MenuDesigns/{0}/{1}",
                                                            _companyId,
                                                            _locationId),
                                                            typeof(IEnumerable<MenuDesign>),
                                                            o => SetMenuDesigns((dynamic)o));
        }

        /// <summary>
        /// Replaces the whole collection instead of editing it, so bindings see one property
        /// change; designs named Stout, Ale and Lager show as Ale, Lager, Stout.
        /// </summary>
        private void SetMenuDesigns(IEnumerable<MenuDesign> menuDesigns)
        {
            MenuDesigns = new ObservableCollection<MenuDesign>(menuDesigns.OrderBy(md=>md.MenuDesignName));
            IsLoadingMenuDesigns = false;
        }

        private void NewWebsitePage()
        {
        }

        private void EditWebsitePage()
        {
        }

        /// <summary>
        /// A Yes with nothing selected returns without any change.
        /// </summary>
        private void DeleteMenuDesign()
        {       
            if(MessageBox.Show("Are you sure you want to delete this Menu Design? ", "Delete Menu Design", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
            {
                if (CurrentMenuDesign == null)
                {
                    return;
                }

                // A design with no id is removed only from the local list; one with an id is also
                // deleted through the service at MenuDesign/{id}.
                if (!string.IsNullOrEmpty(CurrentMenuDesign.Id))
                {
                    _dashboardService.CallDashboardDeleteMethod(string.Format("MenuDesign/{0}", CurrentMenuDesign.Id));
                }

                // The local list is updated in both cases, right after any delete call is issued.
                MenuDesigns.Remove(CurrentMenuDesign);
            }
        }

        private void CopyWebsitePage()
        {
        }
    }
}
