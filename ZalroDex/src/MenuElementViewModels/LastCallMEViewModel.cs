/*
 * Drives the last call banner. A timer fires at once and then every 5 seconds, reads the store
 * location log from the shared local state, and updates BarClosing and Countdown. Setting
 * Countdown also raises a change for CountdownMessage, which formats the remaining minutes with
 * the store description. Ticks are observed on the synchronization context current at
 * construction, so the properties change on that context's thread.
 */
using log4net;
using log4net.Config;
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Reactive.Linq;
using System.Threading;
using ZalroDex.LocalState;
using ZalroDex.Utility;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.ViewModelLocator;

namespace ZalroDex.MenuElementViewModels
{
    [ExportViewModel("LastCallMEViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class LastCallMEViewModel : NotifyPropertyChangedBase
    {
        #region Consts
        private static readonly ILog Log = LogManager.GetLogger(typeof(LastCallMEViewModel));
        #endregion

        #region Fields
        private readonly CurrentLocalState _currentLocalState;
        private bool _barClosing;
        private double _countdown;
        #endregion

        #region Constructor
        [ImportingConstructor]
        public LastCallMEViewModel()
        {
            // The relative file name is resolved against the process's current directory.
            XmlConfigurator.Configure(new FileInfo("ZalroDex.exe.log4net")); // Contained in same directory as exe

            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            var timer = Observable.Timer(TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(5));
            // ObserveOn needs a non-null context, so the view model must be created on a thread
            // that has a synchronization context, such as the UI thread.
            timer.ObserveOn(SynchronizationContext.Current).SubscribeWeakly(this, (viewModel, i) => viewModel.UpdateLastCall());
        }
        #endregion

        #region Properties
        public bool BarClosing
        {
            get
            {
                return _barClosing;
            }
            set
            {
                _barClosing = value;
                OnPropertyChanged(() => BarClosing);
            }
        }

        public double Countdown
        {
            get
            {
                return _countdown;
            }
            set
            {
                _countdown = value;
                OnPropertyChanged(() => Countdown);
                // CountdownMessage is computed from Countdown, so it has to be announced whenever
                // Countdown changes.
                OnPropertyChanged(() => CountdownMessage);
            }
        }

        public string CountdownMessage
        {
            get
            {
                if (_currentLocalState.StoreLocation == null)
                    return string.Empty;

                // "#0" rounds the minutes, so 12.6 shows "13 Minutes"; 1.99 falls through to "1
                // Minute", and zero or less reads "closed".
                if (Countdown >= 2)
                {
                    return string.Format("{0} Closing in {1:#0} Minutes", _currentLocalState.StoreLocation.StoreDescription, Countdown);
                }

                if (Countdown > 0)
                {
                    return string.Format("{0} Closing in 1 Minute", _currentLocalState.StoreLocation.StoreDescription);
                }

                return string.Format("{0} closed", _currentLocalState.StoreLocation.StoreDescription);
            }
        }
        #endregion

        #region Private Methods

        private void UpdateLastCall()
        {
            try
            {
                if (_currentLocalState.StoreLocationLog != null && _currentLocalState.StoreLocationLog.LastCallAnnounced.HasValue)
                {
                    // The banner shows from the moment last call is announced until the log
                    // records a closing time.
                    BarClosing = !_currentLocalState.StoreLocationLog.TimeClosed.HasValue;

                    var lastCallTime = _currentLocalState.StoreLocationLog.LastCallAnnounced.Value;
                    // The announced time is shifted to local time before comparing with
                    // DateTime.Now. Example: announced 10 minutes ago with LastCallInMinutes 30
                    // gives Countdown 20.
                    lastCallTime = lastCallTime.ToLocalTime();
                    lastCallTime = lastCallTime.AddMinutes(_currentLocalState.StoreLocationLog.LastCallInMinutes);

                    Countdown = lastCallTime.Subtract(DateTime.Now).TotalMinutes;
                }
                else
                {
                    // Countdown is left at its last value here; only the banner flag is cleared.
                    BarClosing = false;
                }
            }
            catch (Exception ex)
            {
                // The exception is caught inside the tick callback, so the timer keeps firing
                // after an error.
                Log.Error("Error Updating Last Call", ex);
            }
        }

        #endregion
    }
}
