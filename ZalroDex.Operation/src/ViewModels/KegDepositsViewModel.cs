/*
 * Lists the kegs whose shells are waiting to go back to distributors, with their deposit total,
 * and marks a chosen keg as returned. A "selectreturnkeglist" mediator message starts an
 * asynchronous dashboard request for this store's kegs to return, and the callback fills
 * KegsToReturn and the total. ReturnItem posts the updated keg, adjusts the matching distributor's
 * shell and deposit counters in CurrentLocalState, then removes the keg from the list. The return
 * action needs GotoKegReturns to have filled the list and set CurrentKeg.
 */
using ZalroDex.Common.Models;
using ZalroDex.Operation.Models;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using log4net.Config;
using log4net.Repository.Hierarchy;
using System.ComponentModel.Composition;
using System.Windows;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System;
using System.Windows.Input;
using System.Xml.Linq;
using WPF.MVVMFramework.Common;
using ZalroDex.Operation.LocalState;
using System.Windows.Media.Animation;
using WPF.MVVMFramework.Services.Contracts;
using NotifyPropertyChangedBase = WPF.MVVMFramework.Common.NotifyPropertyChangedBase;
using WPF.MVVMFramework.ViewModelLocator;
using WPF.MVVMFramework.Services.CommonServices;

namespace ZalroDex.Operation.ViewModels
{
    [ExportViewModel("KegDepositsViewModel")]
    public class KegDepositsViewModel : NotifyPropertyChangedBase
    {

        #region Readonly Properties

        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
        /// <summary>
        /// Company and location ids are captured from the store location each time the return list
        /// is requested.
        /// </summary>
        private string _companyId;
        private string _locationId;
        private static readonly ILog Log = LogManager.GetLogger(typeof(KegDepositsViewModel));

        #endregion

        #region Constructor

        [ImportingConstructor]
        public KegDepositsViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            XmlConfigurator.Configure(new System.IO.FileInfo("ZalroDex.Operation.exe.log4net"));
            _dashboardService = dashboardService;
            _mediator = mediator;
            // Registration lets the mediator deliver "selectreturnkeglist" to GotoKegReturns.
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();
            ReturnItemCommand = new DelegateCommand(ReturnItem);

            Stuff = new ObservableCollection<BindableString>
            {
                new BindableString("bob"),
                new BindableString("fred"),
            };
        }

        #endregion

        #region Commands

        public DelegateCommand ReturnItemCommand { get; set; }

        #endregion

        #region Properties

        private MenuItem _currentKeg;
        public MenuItem CurrentKeg
        {
            get
            {
                return _currentKeg;
            }
            set
            {
                _currentKeg = value;
                OnPropertyChanged(() => CurrentKeg);
            }
        }

        private ObservableCollection<MenuItem> _kegsToReturn;
        public ObservableCollection<MenuItem> KegsToReturn
        {
            get
            {
                return _kegsToReturn;
            }
            set
            {
                _kegsToReturn = value;
                OnPropertyChanged(() => KegsToReturn);
            }
        }

        public ObservableCollection<BindableString> Stuff { get; set; }

        private double _kegDepositTotal;
        public double KegDepositTotal
        {
            get
            {
                return _kegDepositTotal;
            }
            set
            {
                _kegDepositTotal = value;
                OnPropertyChanged(() => KegDepositTotal);
            }
        }

        private bool _closeWindow;
        public bool CloseWindow
        {
            get
            {
                return _closeWindow;
            }
            set
            {
                _closeWindow = value;
                OnPropertyChanged(() => CloseWindow);
            }
        }

        private bool _loadingHistory;
        public bool LoadingHistory
        {
            get
            {
                return _loadingHistory;
            }
            set
            {
                _loadingHistory = value;
                OnPropertyChanged(() => LoadingHistory);
            }
        }

        #endregion

        #region Mediator Actions

        /// <summary>
        /// Turns on LoadingHistory, then builds the request path from the store's company and
        /// location ids; SetMenuItems turns it off in the callback.
        /// </summary>
        [MediatorMessageSink("selectreturnkeglist")]
        public void GotoKegReturns()
        {
            LoadingHistory = true;
            _companyId = _currentLocalState.StoreLocation.CompanyId;
            _locationId = _currentLocalState.StoreLocation.LocationId;

            _dashboardService.CallDashboardGetMethod($"MenuItemsToReturn/{_companyId}/{_locationId}", typeof(IEnumerable<MenuItem>), (soh) => SetMenuItems(soh as dynamic), "");
        }

        /// <summary>
        /// The first keg, or null for an empty result, becomes CurrentKeg. Every item's product
        /// detail is cast to Keg, so a non-keg item throws here.
        /// </summary>
        private void SetMenuItems(IEnumerable<MenuItem> kegsToReturn)
        {
            KegsToReturn = new ObservableCollection<MenuItem>(kegsToReturn);
            CurrentKeg = KegsToReturn.FirstOrDefault();
            // A keg with no deposit adds 0. Example: deposits 30, null and 50 give 80.
            KegDepositTotal = KegsToReturn.Sum(kr => ((Keg)kr.MenuItemProductDetail).KegDeposit.GetValueOrDefault());
            LoadingHistory = false;
        }

        /// <summary>
        /// Runs only after a Yes answer and with a keg selected. A wait cursor shows while two
        /// synchronous posts run, and it is cleared after the try block whether or not an error
        /// occurred.
        /// </summary>
        private void ReturnItem()
        {
            MessageBoxResult res = MessageBox.Show("Are you sure you want to mark this keg shell as returned to distributor?", "Return Keg Shell", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (res == MessageBoxResult.Yes)
            {
                if (CurrentKeg != null)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    try
                    {
                        ((Keg)CurrentKeg.MenuItemProductDetail).ShellReturnedToDistributor = true;
                        ((Keg)CurrentKeg.MenuItemProductDetail).ShellReturnDate = DateTime.UtcNow;
                        CurrentKeg.LastUpdate = DateTime.UtcNow;
                        _dashboardService.CallDashboardPostMethodSync("MenuItem", CurrentKeg);
                        // Distributor counters are changed only for distributors other than "sd",
                        // and only when that distributor's shell list still holds this keg's
                        // instance id.
                        if (CurrentKeg.MenuItemProductDetail.FromDistributorId != "sd")
                        {
                            StoreLocationDistributor localDist = _currentLocalState.LocalDistributors.FirstOrDefault(sld => sld.Distributor.Id == CurrentKeg.MenuItemProductDetail.FromDistributorId);
                            string kegInstanceId = CurrentKeg.MenuItemProductDetail.Id.ToString();
                            if (localDist != null && localDist.KegShellsToReturnList.ContainsKey(kegInstanceId))
                            {
                                string deposit = ((Keg)CurrentKeg.MenuItemProductDetail).KegDeposit.ToString();
                                localDist.KegShellsToReturnList.Remove(kegInstanceId);
                                localDist.KegDepositsOwed -= 1;
                                // The deposit counter is keyed by the deposit amount's string
                                // form. Example: the "30" entry at 1 drops to 0 and is removed, so
                                // no zero or negative entries remain.
                                if (localDist.KegDepositsOwedList.ContainsKey(deposit))
                                {
                                    localDist.KegDepositsOwedList[deposit] -= 1;
                                    if (!(localDist.KegDepositsOwedList[deposit] > 0))
                                    {
                                        localDist.KegDepositsOwedList.Remove(deposit);
                                    }
                                }
                                _dashboardService.CallDashboardPostMethodSync("StoreLocationDistributor", localDist);
                            }
                        }
                        // Removal and the new total come last, so any exception before this line
                        // is logged and the keg stays in the list.
                        KegsToReturn.Remove(CurrentKeg);
                        KegDepositTotal = KegsToReturn.Sum(kr => ((Keg)kr.MenuItemProductDetail).KegDeposit.GetValueOrDefault());
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Error Returning Keg", ex);
                    }
                    Mouse.OverrideCursor = null;
                }
            }
        }
        #endregion
    }
}
