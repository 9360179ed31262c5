/*
 * Backs a window for editing one website page record. The "selectwebitepage" mediator message
 * supplies the record, and the handler reads company, location, user and permission flags from
 * local state and builds the page's URL from the company, location and record ids. Save stamps who
 * added or updated the record, posts it synchronously and pulses CloseWindow on success, while
 * Copy puts the URL on the clipboard. GotoWebsitePage must run before these commands, since they
 * use the record and URL it sets.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.Reporting;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Utilities;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using log4net.Config;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels
{
    [ExportViewModel("DesignWebsitePageViewModel")]
    public class DesignWebsitePageViewModel : NotifyPropertyChangedBase
    {

        private static readonly ILog Log = LogManager.GetLogger(typeof (DesignWebsitePageViewModel));

        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;

        /// <summary>
        /// These three fields are set only by GotoWebsitePage; _userName is used for the AddedBy
        /// and UpdatedBy stamps.
        /// </summary>
        private string _companyId;
        private string _locationId;
        private string _userName;
        private WebSite _currentWebsitePage;
        private bool _hasBottles;
        private ItemTypes _itemType;
        private string _websiteUrl;
        private bool _closeWindow;
        private bool _canAccessTechnicalSettings;


        [ImportingConstructor]
        public DesignWebsitePageViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            // The log4net file name is relative, so it resolves against the current directory at
            // the time this view model is constructed.
            XmlConfigurator.Configure(new System.IO.FileInfo("ZalroDex.Operation.exe.log4net"));
            _dashboardService = dashboardService;
            _mediator = mediator;

            _mediator.Register(this);
            // True requests closing the window, which SaveWebsitePage does only after a successful
            // post.
            SaveCommand = new DelegateCommand(() => SaveWebsitePage(true));
            DesignWebsitePageCommand = new DelegateCommand(DesignWebsitePage);
            CopyUrlCommand = new DelegateCommand(CopyUrl);

        }

        public DelegateCommand SaveCommand { get; set; }
        public DelegateCommand DesignWebsitePageCommand { get; set; }
        public DelegateCommand CopyUrlCommand { get; set; }

        public WebSite CurrentWebsitePage
        {
            get { return _currentWebsitePage; }
            set
            {
                _currentWebsitePage = value;
                OnPropertyChanged(() => CurrentWebsitePage);
            }
        }

        public bool HasBottles
        {
            get { return _hasBottles; }
            set
            {
                _hasBottles = value;
                OnPropertyChanged(() => HasBottles);
            }
        }

        public ItemTypes ItemType
        {
            get { return _itemType; }
            set
            {
                _itemType = value;
                OnPropertyChanged(() => ItemType);
            }
        }

        public string WebsiteURL
        {
            get { return _websiteUrl; }
            set
            {
                _websiteUrl = value;
                OnPropertyChanged(()=>WebsiteURL);
            }
        }

        /// <summary>
        /// Used as a pulse: set true and then false after a successful save, so the stored value
        /// always ends up false.
        /// </summary>
        public bool CloseWindow
        {
            get { return _closeWindow; }
            set
            {
                _closeWindow = value; OnPropertyChanged(()=>CloseWindow);
            }
        }

        /// <summary>
        /// True when the current user is a super user or has AreTechSavvy set; it is recalculated
        /// each time a page is selected.
        /// </summary>
        public bool CanAccessTechnicalSettings
        {
            get { return _canAccessTechnicalSettings; }
            set
            {
                _canAccessTechnicalSettings = value;
                OnPropertyChanged(()=>CanAccessTechnicalSettings);
            }
        }

        /// <summary>
        /// The sink name must match the sender's message text exactly as spelled here, otherwise
        /// this handler is never called.
        /// </summary>
        [MediatorMessageSink("selectwebitepage", ParameterType = typeof(WebSite))]
        public void GotoWebsitePage(WebSite thisWebsitePage)
        {          
            var currentLocalstate = CurrentLocalState.GetCurrentLocalState();
            _companyId = currentLocalstate.StoreLocation.CompanyId;
            _locationId = currentLocalstate.StoreLocation.LocationId;
            _userName = currentLocalstate.CurrentUser.DisplayName;
            HasBottles = currentLocalstate.StoreLocation.HasBottles;
            CurrentWebsitePage = thisWebsitePage;
            // The query string carries the company, location and page ids; a new record whose Id
            // is null produces an empty templateID value.
            WebsiteURL = $"https://fbpage.selnonia.example/?companyID={_companyId}&locationID={_locationId}&templateID={thisWebsitePage.Id}";
            CanAccessTechnicalSettings = currentLocalstate.CurrentUser.IsSuperUser || currentLocalstate.CurrentUser.AreTechSavvy;
        }


        private void SaveWebsitePage(bool closeWindow)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                // A null Id marks a record not yet stored, so the added stamp is set only on its
                // first save.
                if (CurrentWebsitePage.Id == null)
                {
                    CurrentWebsitePage.DateAdded = DateTime.Now;
                    CurrentWebsitePage.AddedBy = _userName;
                }

                CurrentWebsitePage.DateUpdated = DateTime.Now;
                CurrentWebsitePage.UpdatedBy = _userName;
              
                // A synchronous post; a failure throws into the catch, which shows the error and
                // keeps the window open.
                _dashboardService.CallDashboardPostMethodSync("WebSite", CurrentWebsitePage);
            }
            catch (Exception ex)
            {
                Log.Error( "Error Saving Web Site Page",ex);
                MessageBox.Show("Error Saving Web Site Page: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                closeWindow = false;
            }
            finally
            {
                // Finally runs after a failed post as well, so the cursor is always restored. The
                // window is signalled to close only when closeWindow is still true after the post.
                Mouse.OverrideCursor = null;
                if (closeWindow)
                {
                    CloseWindow = true;
                    CloseWindow = false;
                }
            }
        }

        void CopyUrl()
        {
            // Copies the URL last built by GotoWebsitePage, so the copy reflects the most recently
            // selected page.
            ClipboardHelper.CopyToClipboard(WebsiteURL, WebsiteURL);
        }

        void DesignWebsitePage()
        {
        }
    }
}
