/*
 * Puts a keg from the keg queue on a tap, pulling off whatever keg the tap already holds. The taps
 * in use, in DisplayOrder, and the keg queue are read once from the shared local state when the
 * view model is built. PutKegOn needs a chosen tap and keg. It finds the current keg by matching
 * its display id to the tap's id and may show a modal reminder. Inside Run it pulls the old keg
 * off, points the new keg at the tap, puts it on and posts an activity, and TapsChanged follows. A
 * small file on disk decides whether the reminder shows.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using Newtonsoft.Json;
using ZalroDex.Common.Models;
using ZalroDex.Operation.Controls;
using ZalroDex.Services.ServiceInterfaces;
using log4net;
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
    public class PutKegOnViewModel : BarScreenViewModel
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(PutKegOnViewModel));

        private ObservableCollection<Tap> _taps;
        private ObservableCollection<MenuItem> _beveragesInKegQueue;
        private Tap _selectedTap;
        private MenuItem _selectedKeg;

        [ImportingConstructor]
        public PutKegOnViewModel(IDashboardService dashboardService, IMediator mediator)
            : base(dashboardService, mediator)
        {
            // Taps marked NotInUse are left out, so they can't be chosen or preselected.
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

        [MediatorMessageSink("selectmenuitem", ParameterType = typeof(MenuItem))]
        public void GotoMenuItem(MenuItem menuItem)
        {
            // Only items shown on a tap change the selection; a tap id not among the listed taps
            // clears it.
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

            // With no current keg list, or no keg on that tap, kegOnTap stays null and nothing is
            // pulled off.
            var kegOnTap = _currentLocalState.CurrentKegs?.FirstOrDefault(k => k.MenuItemDisplayDetail?.Id == SelectedTap.Id);
            // The reminder is modal and comes before Run, so the swap waits until it is closed.
            if (kegOnTap != null && ShowPullOffReminder())
            {
                new PullOfKegReminderWindow().ShowDialog();
            }

            Run("Putting Keg On", () =>
            {
                if (kegOnTap != null)
                {
                    // Pulled off before the new keg takes the tap.
                    PullOff(kegOnTap);
                }

                SelectedKeg.MenuItemDisplayDetail = SelectedTap;
                PutOn(SelectedKeg);
                // For a tap whose DisplayName is Tap 3, the activity reads Put On Tap 3.
                PostActivity(SelectedKeg.MenuItemProductDetail, "Put On " + SelectedTap.DisplayName);
            });

            TapsChanged();
        }

        /// <summary>
        /// The reminder shows until its "do not show" box was checked (saved by the reminder window).
        /// </summary>
        private static bool ShowPullOffReminder()
        {
            try
            {
                var messagePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "SelnoNia", "Operations", "PullOffKegReminder");
                // A missing file, or one holding false or null, shows the reminder; only a stored
                // true hides it.
                return !File.Exists(messagePath) || JsonConvert.DeserializeObject<bool?>(File.ReadAllText(messagePath)) != true;
            }
            catch (Exception ex)
            {
                Log.Error("Error Reading Take Off Keg Reminder Message display status", ex);
                // An unreadable file or bad JSON falls back to showing the reminder.
                return true;
            }
        }
    }
}
