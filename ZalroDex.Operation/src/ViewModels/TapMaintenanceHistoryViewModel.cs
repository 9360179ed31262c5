/*
 * Loads a year of tap maintenance records for the current store location from the dashboard
 * service and turns them into one status row per tap in use, counting days since and until each
 * kind of cleaning. Loading starts when the mediator delivers "getmaintenancerecordhistory"; the
 * service callback fills the history and statuses, then clears LoadingHistory. The new and detail
 * commands hand a record to the maintenance dialog through the mediator before showing it, and
 * reload the history when the dialog returns true. Removal deletes saved records through the
 * service and drops the record from the bound list.
 */
using ZalroDex.Operation.Views;
using ZalroDex.Common.Models;
using ZalroDex.Common.netfx.System;
using ZalroDex.Operation.LocalState;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels
{
    [ExportViewModel("TapMaintenanceHistoryViewModel")]
    public class TapMaintenanceHistoryViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(TapMaintenanceHistoryViewModel));
        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        /// <summary>
        /// Obtained once in the constructor; StoreLocation supplies company, location and
        /// additional cleaner name, and Taps supplies the tap list that status rows are built from.
        /// </summary>
        private readonly CurrentLocalState _currentLocalState;

        /// <summary>
        /// Refreshed on every history load and used only to build the request path.
        /// </summary>
        private string _companyId;
        private string _locationId;
        private MaintenanceRecord _currentMaintenanceRecord;
        private ObservableCollection<MaintenanceRecord> _tapMaintenanceHistory;
        private ObservableCollection<TapMaintenanceStatus> _tapMaintenanceStatuses;
        private string _alternateTapMaintenanceView;
        private string _daysSinceAdditionalCleanerHeader;
        private string _daysToAdditionalCleanerHeader;
        private bool _closeWindow;
        /// <summary>
        /// True from the moment a load is requested until every status row has been built.
        /// </summary>
        private bool _loadingHistory;

        [ImportingConstructor]
        public TapMaintenanceHistoryViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            // The relative file name resolves against the process's current directory.
            log4net.Config.XmlConfigurator.Configure(new System.IO.FileInfo("ZalroDex.Operation.exe.log4net"));

            _dashboardService = dashboardService;
            _mediator = mediator;
            // Registering is what lets the "getmaintenancerecordhistory" message reach
            // GotoMaintenanceRecordHistory.
            _mediator.Register(this);

            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            NewTapMaintenanceCommand = new DelegateCommand(NewMaintenanceRecord);
            MaintenanceRecordDetailCommand = new DelegateCommand(MaintenanceRecordDetail);
            RemoveTapMaintenanceCommand = new DelegateCommand(RemoveMaintenanceRecord);
            SwitchTapMaintenanceViewCommand = new DelegateCommand<string>(SwitchTapMaintenanceView);

            // The view starts on "History"; the switch command later replaces this with its string
            // parameter.
            AlternateTapMaintenanceView = "History";
        }

        public DelegateCommand NewTapMaintenanceCommand { get; set; }

        public DelegateCommand RemoveTapMaintenanceCommand { get; set; }

        public DelegateCommand MaintenanceRecordDetailCommand { get; set; }

        public DelegateCommand<string> SwitchTapMaintenanceViewCommand { get; set; }

        /// <summary>
        /// The selected record; the detail and remove commands act on it and do nothing while it is
        /// null.
        /// </summary>
        public MaintenanceRecord CurrentMaintenanceRecord
        {
            get => _currentMaintenanceRecord;
            set
            {
                _currentMaintenanceRecord = value;
                OnPropertyChanged(() => CurrentMaintenanceRecord);
            }
        }

        public ObservableCollection<MaintenanceRecord> TapMaintenanceHistory
        {
            get => _tapMaintenanceHistory;
            set
            {
                _tapMaintenanceHistory = value;
                OnPropertyChanged(() => TapMaintenanceHistory);
            }
        }

        public ObservableCollection<TapMaintenanceStatus> TapMaintenanceStatuses
        {
            get => _tapMaintenanceStatuses;
            set
            {
                _tapMaintenanceStatuses = value;
                OnPropertyChanged(() => TapMaintenanceStatuses);
            }
        }

        public string AlternateTapMaintenanceView
        {
            get => _alternateTapMaintenanceView;
            set
            {
                _alternateTapMaintenanceView = value;
                OnPropertyChanged(() => AlternateTapMaintenanceView);
            }
        }

        public string DaysSinceAdditionalCleanerHeader
        {
            get => _daysSinceAdditionalCleanerHeader;
            set
            {
                _daysSinceAdditionalCleanerHeader = value;
                OnPropertyChanged(() => DaysSinceAdditionalCleanerHeader);
            }
        }

        public string DaysToAdditionalCleanerHeader
        {
            get => _daysToAdditionalCleanerHeader;
            set
            {
                _daysToAdditionalCleanerHeader = value;
                OnPropertyChanged(() => DaysToAdditionalCleanerHeader);
            }
        }

        public bool CloseWindow
        {
            get => _closeWindow;
            set
            {
                _closeWindow = value;
                OnPropertyChanged(() => CloseWindow);
            }
        }

        public bool LoadingHistory
        {
            get => _loadingHistory;
            set
            {
                _loadingHistory = value;
                OnPropertyChanged(() => LoadingHistory);
            }
        }

        [MediatorMessageSink("getmaintenancerecordhistory")]
        public void GotoMaintenanceRecordHistory()
        {
            LoadingHistory = true;
            _companyId = _currentLocalState.StoreLocation.CompanyId;
            _locationId = _currentLocalState.StoreLocation.LocationId;
            // The range runs from one year before local now to one day after it, so records
            // stamped later today still fall inside; both ends are passed as epoch values.
            var startTime = DateTime.Now.AddYears(-1).ToEpochTime();
            var endTime = DateTime.Now.AddDays(1).ToEpochTime();

            // LoadingHistory stays true until the callback has cast the result and processed it.
            _dashboardService.CallDashboardGetMethod($"TapMaintenance/{_companyId}/{_locationId}/{startTime}/{endTime}", typeof(IEnumerable<MaintenanceRecord>),
                soh => SetTapMaintenanceHistory((IEnumerable<MaintenanceRecord>)soh), "");
        }

        private void SetTapMaintenanceHistory(IEnumerable<MaintenanceRecord> tapMaintenanceHistory)
        {
            // Sorted newest first; the per-tap lookups below query this collection rather than the
            // raw result.
            TapMaintenanceHistory = new ObservableCollection<MaintenanceRecord>(tapMaintenanceHistory.OrderByDescending(mr => mr.MaintenanceDate));
            DaysSinceAdditionalCleanerHeader = "Days Since " + _currentLocalState.StoreLocation.AdditionalCleanerName;
            DaysToAdditionalCleanerHeader = "Days To " + _currentLocalState.StoreLocation.AdditionalCleanerName;

            // Rebuilt from scratch on each load; taps marked NotInUse get no row, and rows follow
            // DisplayOrder.
            TapMaintenanceStatuses = new ObservableCollection<TapMaintenanceStatus>();
            foreach (var tap in _currentLocalState.Taps.Where(t => !t.NotInUse).OrderBy(t => t.DisplayOrder))
            {
                // Finds the newest record whose CleanerUsed is exactly "Acid" and whose
                // TapsCleaned lists this tap's Id.
                var lastAcidCleaning = TapMaintenanceHistory.Where(tmh =>
                        tmh.CleanerUsed == "Acid" && tmh.TapsCleaned.Contains(tap.Id)).OrderByDescending(tmh => tmh.MaintenanceDate)
                    .FirstOrDefault();
                // If this tap has no acid cleaning in the loaded year, the oldest loaded record of
                // any kind stands in, so the count runs from the start of the history. With an
                // empty history it stays null and the acid counts keep their default of 0.
                if (lastAcidCleaning == null)
                    lastAcidCleaning = TapMaintenanceHistory.OrderBy(tm => tm.MaintenanceDate).FirstOrDefault();

                var lastAlkalineCleaning = TapMaintenanceHistory.Where(tmh =>
                        tmh.CleanerUsed == "Alkaline" && tmh.TapsCleaned.Contains(tap.Id)).OrderByDescending(tmh => tmh.MaintenanceDate)
                    .FirstOrDefault();
                // Same fallback as for acid: the oldest loaded record stands in.
                if (lastAlkalineCleaning == null)
                    lastAlkalineCleaning = TapMaintenanceHistory.OrderBy(tm => tm.MaintenanceDate).FirstOrDefault();


                // The additional cleaner is matched by the store location's configured name, not a
                // fixed string.
                var lastAdditionalCleaning = TapMaintenanceHistory.Where(tmh =>
                        tmh.CleanerUsed == _currentLocalState.StoreLocation.AdditionalCleanerName && tmh.TapsCleaned.Contains(tap.Id)).OrderByDescending(tmh => tmh.MaintenanceDate)
                    .FirstOrDefault();
                // Same fallback as for acid.
                if (lastAdditionalCleaning == null)
                    lastAdditionalCleaning = TapMaintenanceHistory.OrderBy(tm => tm.MaintenanceDate).FirstOrDefault();

                var lastFaucetCleaned =
                    TapMaintenanceHistory.Where(tmh => tmh.FaucetCleaned && tmh.TapsCleaned.Contains(tap.Id))
                        .OrderByDescending(tmh => tmh.MaintenanceDate).FirstOrDefault();
                // Same fallback as for acid; faucet and coupler cleanings are flags on a record,
                // independent of the cleaner used.
                if (lastFaucetCleaned == null)
                    lastFaucetCleaned = TapMaintenanceHistory.OrderBy(tm => tm.MaintenanceDate).FirstOrDefault();

                var lastCouplerCleaned =
                    TapMaintenanceHistory.Where(tmh => tmh.CouplerCleaned && tmh.TapsCleaned.Contains(tap.Id))
                        .OrderByDescending(tmh => tmh.MaintenanceDate).FirstOrDefault();
                // Same fallback as for acid.
                if (lastCouplerCleaned == null)
                    lastCouplerCleaned = TapMaintenanceHistory.OrderBy(tm => tm.MaintenanceDate).FirstOrDefault();

                var newTapMaintenanceStatus = new TapMaintenanceStatus
                {
                    TapName = tap.DisplayName,
                    TapOrder = tap.DisplayOrder.GetValueOrDefault()
                };
                if (lastAlkalineCleaning != null)
                {
                    // MaintenanceDate is compared against UtcNow, so it is treated as UTC; Days
                    // truncates, so 2 days 23 hours counts as 2. With a schedule of 14 and 10 days
                    // since, DaysToAlkaline is 4; at 20 days since it is -6, meaning overdue. A
                    // null schedule counts as 0, making the result minus the days since.
                    newTapMaintenanceStatus.DaysSinceAlkaline = (DateTime.UtcNow - lastAlkalineCleaning.MaintenanceDate).Days;

                    //Calculate days to alkaline cleaning
                    newTapMaintenanceStatus.DaysToAlkaline =
                        tap.AlkalineCleanSchedule.GetValueOrDefault() - newTapMaintenanceStatus.DaysSinceAlkaline;
                }
                if (lastAcidCleaning != null)
                {
                    newTapMaintenanceStatus.DaysSinceAcid = (DateTime.UtcNow - lastAcidCleaning.MaintenanceDate).Days;

                    //Calculate days to acid cleaning
                    newTapMaintenanceStatus.DaysToAcid =
                        tap.AcidCleanSchedule.GetValueOrDefault() - newTapMaintenanceStatus.DaysSinceAcid;
                }

                if (lastAdditionalCleaning != null)
                {
                    newTapMaintenanceStatus.DaysSinceAdditionalCleaner = (DateTime.UtcNow - lastAdditionalCleaning.MaintenanceDate).Days;

                    //Calculate days to additional cleaner
                    newTapMaintenanceStatus.DaysToAdditionalCleaner =
                        tap.AdditionalCleanerCleanSchedule.GetValueOrDefault() - newTapMaintenanceStatus.DaysSinceAdditionalCleaner;
                }

                // Alkaline is the default. Acid replaces it when acid is scheduled and due sooner
                // than alkaline, or alkaline's schedule is 0. The additional cleaner replaces
                // either when it is scheduled and due strictly sooner than both, each unless that
                // one's schedule is 0. Example: alkaline 5, acid 3, additional 3 gives Acid,
                // because the tie with acid keeps the earlier choice. A null schedule fails both
                // "> 0" and "== 0", so it neither enables a cleaner nor counts as unscheduled.
                newTapMaintenanceStatus.NextClean = "Alkaline";
                if (tap.AcidCleanSchedule > 0 && (newTapMaintenanceStatus.DaysToAcid < newTapMaintenanceStatus.DaysToAlkaline || tap.AlkalineCleanSchedule == 0)) newTapMaintenanceStatus.NextClean = "Acid";
                if (tap.AdditionalCleanerCleanSchedule > 0 &&
                    (newTapMaintenanceStatus.DaysToAdditionalCleaner < newTapMaintenanceStatus.DaysToAlkaline || tap.AlkalineCleanSchedule == 0) &&
                    (newTapMaintenanceStatus.DaysToAdditionalCleaner < newTapMaintenanceStatus.DaysToAcid || tap.AcidCleanSchedule == 0)) newTapMaintenanceStatus.NextClean = _currentLocalState.StoreLocation.AdditionalCleanerName;

                // Faucet and coupler have no schedule, so only the days since are counted.
                if (lastFaucetCleaned != null)
                {
                    newTapMaintenanceStatus.DaysSinceFaucetCleaned =
                        (DateTime.UtcNow - lastFaucetCleaned.MaintenanceDate).Days;
                }
                if (lastCouplerCleaned != null)
                {
                    newTapMaintenanceStatus.DaysSinceCouplerCleaned =
                        (DateTime.UtcNow - lastCouplerCleaned.MaintenanceDate).Days;
                }

                TapMaintenanceStatuses.Add(newTapMaintenanceStatus);
            }

            // Cleared only after every tap's row has been added.
            LoadingHistory = false;
        }

        /// <summary>
        /// The record is prefilled for the current store location and dated in UTC, as the day
        /// counts expect. The dialog edits it before anything is saved.
        /// </summary>
        private void NewMaintenanceRecord()
        {
            var newTapMaintenance = new MaintenanceRecord
            {
                CompanyId = _currentLocalState.StoreLocation.CompanyId,
                CompanyName = _currentLocalState.StoreLocation.CompanyName,
                LocationId = _currentLocalState.StoreLocation.LocationId,
                LocationName = _currentLocalState.StoreLocation.StoreName,
                MaintenanceDate = DateTime.UtcNow,
                CleanerUsed = "Alkaline",
                TapsCleaned = new List<string>()
            };

            var window = new TapMaintenanceWindow();

            // The record is published after the window is created and before ShowDialog, which
            // blocks until the dialog closes; the message name must match the one the receiver
            // listens for.
            _mediator.NotifyColleagues("selectmainteancerecord", newTapMaintenance);
            // ShowDialog returns a nullable bool; only true triggers a reload, while false or null
            // leaves the list unchanged.
            if (window.ShowDialog() == true)
            {
                //Reload history
                GotoMaintenanceRecordHistory();
            }
        }

        private void MaintenanceRecordDetail()
        {
            if (CurrentMaintenanceRecord != null)
            {
                var window = new TapMaintenanceWindow();

                // The selected record itself is sent, not a new one, so the dialog works on the
                // instance shown in the list.
                _mediator.NotifyColleagues("selectmainteancerecord", CurrentMaintenanceRecord);
                if (window.ShowDialog() == true)
                {
                    //Reload history
                    GotoMaintenanceRecordHistory();
                }
            }
        }

        private void RemoveMaintenanceRecord()
        {
            if (CurrentMaintenanceRecord == null)
                return;

            if (MessageBox.Show("Are you sure you want to delete this maintenance event?", "Delete Maintenance Event", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
            {
                // A record with no Id gets no delete call and is only removed from the list.
                if (!string.IsNullOrEmpty(CurrentMaintenanceRecord.Id))
                {
                    _dashboardService.CallDashboardDeleteMethod($"TapMaintenance/{CurrentMaintenanceRecord.Id}");
                }

                // Only the history list changes here; TapMaintenanceStatuses keeps its old day
                // counts until the next load.
                TapMaintenanceHistory.Remove(CurrentMaintenanceRecord);
            }
        }

        private void SwitchTapMaintenanceView(string newTapMaintenanceView)
        {
            // The value is taken as given, with no check against known view names.
            AlternateTapMaintenanceView = newTapMaintenanceView;
        }
    }
}
