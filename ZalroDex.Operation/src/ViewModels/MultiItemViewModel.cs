/*
 * Backs the multi item editor dialog. The "selectmultiitem" message loads an item and copies its
 * tap or menu ids into an editable list of BindableString. Saving writes that list back, stamps
 * the update time and user, and posts the item to the dashboard service. A successful save signals
 * the window to close through CloseWindow, while a failed one shows an error and keeps the dialog
 * open.
 */
using ZalroDex.Common.Models;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using ZalroDex.Operation.LocalState;
using ZalroDex.Common;
using ZalroDex.Operation.Models;
using ZalroDex.Operation.Views;
using ZalroDex.Services.ServiceInterfaces;
using Newtonsoft.Json;
using System.IO;
using log4net.Config;
using log4net;
using System.Windows;
using System.Windows.Input;

namespace ZalroDex.Operation.ViewModels
{
    [ExportViewModel("MultiItemViewModel")]
    public class MultiItemViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(MultiItemViewModel));

        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;

        private readonly string _companyId;
        private readonly string _locationId;
        private readonly string _userName;

        [ImportingConstructor]
        public MultiItemViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
            _dashboardService = dashboardService;
            _mediator = mediator;
            _mediator.Register(this);

            var currentLocalState = CurrentLocalState.GetCurrentLocalState();
            _companyId = currentLocalState.StoreLocation.CompanyId;
            _locationId = currentLocalState.StoreLocation.LocationId;
            // Read once at construction into a readonly field, so UpdatedBy always records the
            // user who was current when this view model was created.
            _userName = currentLocalState.CurrentUser.DisplayName;

            SaveCommand = new DelegateCommand(() => SaveMultiItem(true));
        }

        public DelegateCommand SaveCommand { get; set; }

        private MultiItem _currentMultiItem;
        public MultiItem CurrentMultiItem
        {
            get { return _currentMultiItem; }
            set
            {
                _currentMultiItem = value;
                OnPropertyChanged(() => CurrentMultiItem);
            }
        }

        private ObservableCollection<BindableString> _tapList;
        public ObservableCollection<BindableString> TapList
        {
            get { return _tapList; }
            set
            {
                _tapList = value;
                OnPropertyChanged(() => TapList);
            }
        }

        private bool _closeWindow;
        public bool CloseWindow
        {
            get { return _closeWindow; }
            set
            {
                _closeWindow = value;
                OnPropertyChanged(() => CloseWindow);
            }
        }

        /// <summary>
        /// Needs a non-null item. A null TapOrMenuIds becomes an empty list, so the editor always
        /// has a collection to bind to.
        /// </summary>
        [MediatorMessageSink("selectmultiitem", ParameterType = typeof(MultiItem))]
        public void GotoMultiItem(MultiItem thisMultiItem)
        {
            CurrentMultiItem = thisMultiItem;
            if (CurrentMultiItem.TapOrMenuIds != null)
                TapList = new ObservableCollection<BindableString>(CurrentMultiItem.TapOrMenuIds.Select(s => new BindableString(s)));
            else
                TapList = new ObservableCollection<BindableString>();
        }

        private void SaveMultiItem(bool closeWindow)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                // The edited rows replace the item's ids wholesale and keep their order, so rows
                // "a" and "b" become ["a", "b"].
                CurrentMultiItem.TapOrMenuIds =
                            TapList.Select(sc => sc.Term).ToList();

                // Stamped with local time from DateTime.Now, not UTC.
                CurrentMultiItem.DateUpdated = DateTime.Now;
                CurrentMultiItem.UpdatedBy = _userName;

                // Any exception from the post goes to the catch below, which keeps the window
                // open.
                _dashboardService.CallDashboardPostMethodSync("MultiItem", CurrentMultiItem);
            }
            catch (Exception e)
            {
                Log.Error("Error Saving MultiItem", e);
                MessageBox.Show("Error Saving MultiItem: " + e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                closeWindow = false;
            }
            finally
            {
                Mouse.OverrideCursor = null;

                // A failed save clears closeWindow in the catch, so the window stays open with the
                // user's edits.
                if (closeWindow)
                {
                    // Setting true and then false raises two change notifications. The window can
                    // react to true, and the property is left false so the next save raises true
                    // again.
                    CloseWindow = true;
                    CloseWindow = false;
                }
            }
        }
    }
}
