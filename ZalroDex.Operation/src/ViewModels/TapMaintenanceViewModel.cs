/*
 * Edits one tap maintenance record, covering which cleaner was used and which in-use taps were
 * cleaned, then posts it to the server. The record comes in through the mediator sink. The sink
 * also builds one tick box per in-use tap from the locally held tap list, ticked when the record
 * already names that tap. Save writes the ticked taps back into the record, stamps who added or
 * updated it, and posts synchronously. On success CloseWindow is pulsed; on failure the error is
 * logged and shown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using ZalroDex.Common.Models;
using ZalroDex.Operation.LocalState;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using log4net.Config;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.Operation.ViewModels
{
    /// <summary>
    /// Records one tap maintenance visit (cleaner, taps cleaned, flushes, gas bottles). The record
    /// arrives through "selectmainteancerecord", new or from the history.
    /// </summary>
    [ExportViewModel("TapMaintenanceViewModel")]
    public class TapMaintenanceViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(TapMaintenanceViewModel));

        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
        private MaintenanceRecord _maintenanceRecord;
        private ObservableCollection<TapSelection> _tapSelections;
        private bool _closeWindow;

        [ImportingConstructor]
        public TapMaintenanceViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
            _dashboardService = dashboardService;
            _mediator = mediator;
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            // The two built-in cleaners come first. A store may add one more by name, and a
            // missing store or a blank name adds nothing.
            Cleaners = new List<string> { "Alkaline", "Acid" };
            if (!string.IsNullOrEmpty(_currentLocalState.StoreLocation?.AdditionalCleanerName))
            {
                Cleaners.Add(_currentLocalState.StoreLocation.AdditionalCleanerName);
            }
            SaveCommand = new DelegateCommand(Save);
        }

        public DelegateCommand SaveCommand { get; set; }

        public List<string> Cleaners { get; private set; }

        public MaintenanceRecord MaintenanceRecord
        {
            get { return _maintenanceRecord; }
            set
            {
                _maintenanceRecord = value;
                OnPropertyChanged(() => MaintenanceRecord);
            }
        }

        public ObservableCollection<TapSelection> TapSelections
        {
            get { return _tapSelections; }
            set
            {
                _tapSelections = value;
                OnPropertyChanged(() => TapSelections);
            }
        }

        public bool CloseWindow
        {
            get { return _closeWindow; }
            set
            {
                _closeWindow = value;
                OnPropertyChanged(() => CloseWindow);
            }
        }

        [MediatorMessageSink("selectmainteancerecord", ParameterType = typeof(MaintenanceRecord))]
        public void GotoMaintenanceRecord(MaintenanceRecord maintenanceRecord)
        {
            MaintenanceRecord = maintenanceRecord;
            // Taps marked not in use are left out, and the rest follow DisplayOrder. A null tap
            // list gives no rows, and the record's TapsCleaned is read to tick each row.
            TapSelections = new ObservableCollection<TapSelection>((_currentLocalState.Taps ?? Enumerable.Empty<Tap>())
                .Where(t => !t.NotInUse).OrderBy(t => t.DisplayOrder)
                .Select(t => new TapSelection { Tap = t, Selected = maintenanceRecord.TapsCleaned.Contains(t.Id) }));
        }

        private void Save()
        {
            // Save does nothing until a record has been received.
            if (MaintenanceRecord == null)
            {
                return;
            }

            // TapsCleaned is replaced by the ticked rows only, so it holds just the ids of listed
            // taps.
            MaintenanceRecord.TapsCleaned = TapSelections.Where(ts => ts.Selected).Select(ts => ts.Tap.Id).ToList();
            // A record without an Id has not been saved yet, so it gets its added stamp here,
            // once. The updated stamp is set on every save, and both stamps use UTC.
            if (string.IsNullOrEmpty(MaintenanceRecord.Id))
            {
                MaintenanceRecord.DateAdded = DateTime.UtcNow;
                MaintenanceRecord.AddedBy = _currentLocalState.CurrentUser.DisplayName;
                MaintenanceRecord.AddedById = _currentLocalState.CurrentUser.Id;
            }
            MaintenanceRecord.DateUpdated = DateTime.UtcNow;
            MaintenanceRecord.UpdatedBy = _currentLocalState.CurrentUser.DisplayName;
            MaintenanceRecord.UpdatedById = _currentLocalState.CurrentUser.Id;

            try
            {
                _dashboardService.CallDashboardPostMethodSync("TapMaintenance", MaintenanceRecord);
                // Setting true and then false raises two change notifications. A binding sees the
                // true value, and the flag is left false for the next save.
                CloseWindow = true;
                CloseWindow = false;
            }
            catch (Exception ex)
            {
                // If the post fails, the window stays open with the record as edited, so the user
                // can try again.
                Log.Error("Error Saving Tap Maintenance", ex);
                MessageBox.Show("Error Saving Tap Maintenance: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
    }

    /// <summary>
    /// A tap and whether this visit cleaned it.
    /// </summary>
    public class TapSelection
    {
        public Tap Tap { get; set; }
        public bool Selected { get; set; }
    }
}
