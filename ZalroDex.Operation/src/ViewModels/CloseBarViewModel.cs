/*
 * Records a last-call announcement for the current store location. It fetches the location's open
 * log and fills in who announced last call, when, and how many minutes remain. The log is then
 * posted back. If no log exists yet, a new one is started with its open time set to now. On
 * success the close flag is pulsed; any exception is logged and shown.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using ZalroDex.Common.Models;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels
{
    /// <summary>
    /// Announces last call: the store's open log gets the announcement time and the minutes left,
    /// which the menus count down ("Closing in N Minutes").
    /// </summary>
    [ExportViewModel("CloseBarViewModel")]
    public class CloseBarViewModel : BarScreenViewModel
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(CloseBarViewModel));

        private int _minutesToClose;

        [ImportingConstructor]
        public CloseBarViewModel(IDashboardService dashboardService, IMediator mediator)
            : base(dashboardService, mediator)
        {
            // Thirty minutes is the preset the user sees and can change before confirming.
            MinutesToClose = 30;
            OKCommand = new DelegateCommand(CloseBar);
        }

        public DelegateCommand OKCommand { get; set; }

        public int MinutesToClose
        {
            get { return _minutesToClose; }
            set
            {
                _minutesToClose = value;
                OnPropertyChanged(() => MinutesToClose);
            }
        }

        private void CloseBar()
        {
            // Company and location ids are captured before the call, so the fallback log below
            // uses the same values as the request path.
            var companyId = _currentLocalState.StoreLocation.CompanyId;
            var locationId = _currentLocalState.StoreLocation.LocationId;
            try
            {
                _dashboardService.CallDashboardGetMethodSync($"StoreLocationLogs/{companyId}/{locationId}", typeof(StoreLocationLog), o =>
                {
                    // A null result means no log exists yet; the new one is opened now, in UTC
                    // like the last-call time set below.
                    var storeLocationLog = (StoreLocationLog)o ?? new StoreLocationLog { CompanyId = companyId, LocationId = locationId, TimeOpened = DateTime.UtcNow };
                    storeLocationLog.LastCallAnnounced = DateTime.UtcNow;
                    storeLocationLog.LastCallInMinutes = MinutesToClose;
                    storeLocationLog.LastCalledBy = _currentLocalState.CurrentUser.DisplayName;
                    storeLocationLog.LastCalledById = _currentLocalState.CurrentUser.Id;
                    _dashboardService.CallDashboardPostMethodSync("StoreLocationLog", storeLocationLog);
                });
                CloseWindow = true;
                CloseWindow = false;
            }
            catch (Exception ex)
            {
                Log.Error("Error Closing Bar", ex);
                MessageBox.Show("Error Closing Bar: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
    }
}
