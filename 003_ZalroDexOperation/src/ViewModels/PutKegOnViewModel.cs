using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Newtonsoft.Json;
using ZalroDex.Common.Models;
using ZalroDex.Operation.Controls;
using ZalroDex.Operation.LocalState;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
using log4net.Config;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;
using MenuItem = ZalroDex.Common.Models.MenuItem;

namespace ZalroDex.Operation.ViewModels
{
    /// <summary>
    /// Puts a keg from the on-deck queue on a tap. The keg already on that tap, if any, is pulled
    /// off first. A tap row sent with "selectmenuitem" preselects its tap.
    /// </summary>
    [ExportViewModel("PutKegOnViewModel")]
    public class PutKegOnViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(PutKegOnViewModel));

        private readonly IDashboardService _dashboardService;
        private readonly IMediator _mediator;
        private readonly CurrentLocalState _currentLocalState;
        private ObservableCollection<Tap> _taps;
        private ObservableCollection<MenuItem> _beveragesInKegQueue;
        private Tap _selectedTap;
        private MenuItem _selectedKeg;
        private bool _closeWindow;

        [ImportingConstructor]
        public PutKegOnViewModel(IDashboardService dashboardService, IMediator mediator)
        {
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
            _dashboardService = dashboardService;
            _mediator = mediator;
            _mediator.Register(this);
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            Taps = new ObservableCollection<Tap>((_currentLocalState.Taps ?? Enumerable.Empty<Tap>()).Where(t => !t.NotInUse).OrderBy(t => t.DisplayOrder));
            BeveragesInKegQueue = new ObservableCollection<MenuItem>(_currentLocalState.BeveragesInKegQueue ?? Enumerable.Empty<MenuItem>());
            PutKegOnCommand = new DelegateCommand(PutKegOn);
        }

        public DelegateCommand PutKegOnCommand { get; set; }

        public ObservableCollection<Tap> Taps
        {
            get { return _taps; }
            set
            {
                _taps = value;
                OnPropertyChanged(() => Taps);
            }
        }

        public ObservableCollection<MenuItem> BeveragesInKegQueue
        {
            get { return _beveragesInKegQueue; }
            set
            {
                _beveragesInKegQueue = value;
                OnPropertyChanged(() => BeveragesInKegQueue);
            }
        }

        public Tap SelectedTap
        {
            get { return _selectedTap; }
            set
            {
                _selectedTap = value;
                OnPropertyChanged(() => SelectedTap);
            }
        }

        public MenuItem SelectedKeg
        {
            get { return _selectedKeg; }
            set
            {
                _selectedKeg = value;
                OnPropertyChanged(() => SelectedKeg);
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

        [MediatorMessageSink("selectmenuitem", ParameterType = typeof(MenuItem))]
        public void GotoMenuItem(MenuItem menuItem)
        {
            if (menuItem.MenuItemDisplayDetail is Tap)
            {
                SelectedTap = Taps.FirstOrDefault(t => t.Id == menuItem.MenuItemDisplayDetail.Id);
            }
        }

        private void PutKegOn()
        {
            if (SelectedTap == null || SelectedKeg == null)
            {
                MessageBox.Show("Choose a tap and a keg from the queue", "Put Keg On", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            var kegOnTap = _currentLocalState.CurrentKegs?.FirstOrDefault(k => k.MenuItemDisplayDetail?.Id == SelectedTap.Id);
            if (kegOnTap != null && ShowPullOffReminder())
            {
                new PullOfKegReminderWindow().ShowDialog();
            }

            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                if (kegOnTap != null)
                {
                    kegOnTap.DatePulledOff = DateTime.UtcNow;
                    kegOnTap.PulledOffBy = _currentLocalState.CurrentUser.DisplayName;
                    kegOnTap.PulledOffById = _currentLocalState.CurrentUser.Id;
                    kegOnTap.Active = false;
                    _dashboardService.CallDashboardPostMethodSync("MenuItem", kegOnTap);
                }

                SelectedKeg.MenuItemDisplayDetail = SelectedTap;
                SelectedKeg.DatePutOn = DateTime.UtcNow;
                SelectedKeg.PutOnBy = _currentLocalState.CurrentUser.DisplayName;
                SelectedKeg.PutOnById = _currentLocalState.CurrentUser.Id;
                SelectedKeg.LastUpdate = DateTime.UtcNow;
                SelectedKeg.Active = true;
                _dashboardService.CallDashboardPostMethodSync("MenuItem", SelectedKeg);

                _dashboardService.CallDashboardPostMethod("ActivityHistory", new ActivityEntry
                {
                    CompanyId = _currentLocalState.StoreLocation.CompanyId,
                    CompanyName = _currentLocalState.StoreLocation.CompanyName,
                    LocationId = _currentLocalState.StoreLocation.LocationId,
                    LocationName = _currentLocalState.StoreLocation.StoreName,
                    ProgramUsed = "Operations",
                    ActivityDateTime = DateTime.UtcNow,
                    PerformedBy = _currentLocalState.CurrentUser.DisplayName,
                    PerformedById = _currentLocalState.CurrentUser.Id,
                    NewItem = SelectedKeg.MenuItemProductDetail.FullBeverageName,
                    NewItemProductId = SelectedKeg.MenuItemProductDetail.Id,
                    Action = "Put On " + SelectedTap.DisplayName
                });

                CloseWindow = true;
                CloseWindow = false;
            }
            catch (Exception ex)
            {
                Log.Error("Error Putting Keg On", ex);
                MessageBox.Show("Error Putting Keg On: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }

            _currentLocalState.TapQueueInitalized = false;
            _mediator.NotifyColleagues("updatetapstatus", true);
        }

        /// <summary>
        /// The reminder shows until its "do not show" box was checked (saved by the reminder window).
        /// </summary>
        private static bool ShowPullOffReminder()
        {
            try
            {
                var messagePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "SelnoNia", "Operations", "PullOffKegReminder");
                return !File.Exists(messagePath) || JsonConvert.DeserializeObject<bool?>(File.ReadAllText(messagePath)) != true;
            }
            catch (Exception ex)
            {
                Log.Error("Error Reading Take Off Keg Reminder Message display status", ex);
                return true;
            }
        }
    }
}
