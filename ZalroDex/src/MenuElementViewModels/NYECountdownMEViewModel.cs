/*
 * Shows a countdown to New Year: a half-second timer calls UpdateCountdown, which recomputes the
 * time to the next local midnight of 1 January and decides whether the countdown is visible.
 * Setting Countdown also raises NYEMessage, which turns the remaining time into one rounded-up
 * unit of hours, minutes or seconds.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Reactive.Linq;
using System.Threading;
using ZalroDex.LocalState;
using ZalroDex.Utility;
using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;
using log4net;
using log4net.Config;

namespace ZalroDex.MenuElementViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("NYECountdownMEViewModel")]
    public class NYECountdownMEViewModel : NotifyPropertyChangedBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(NYECountdownMEViewModel));

        private readonly CurrentLocalState _currentLocalState;
        private bool _showCountDown;
        private TimeSpan _countdown;

        [ImportingConstructor]
        public NYECountdownMEViewModel()
        {
            XmlConfigurator.Configure(new FileInfo(@"ZalroDex.exe.log4net"));
            _currentLocalState = CurrentLocalState.GetCurrentLocalState();

            var period = Observable.Timer( // convert subscription to observable sequence
                TimeSpan.FromSeconds(0), // don't delay
                TimeSpan.FromMilliseconds(500)); // sample every half second   
            // Hold this instance weakly so the timer ends once the view model is no longer in use.
            period
                .ObserveOn(SynchronizationContext.Current)
                .SubscribeWeakly(this, (viewModel, i) => viewModel.UpdateCountdown());
        }

        public bool ShowCountdown
        {
            get { return _showCountDown; }
            set
            {
                _showCountDown = value;
                OnPropertyChanged(() => ShowCountdown);
            }
        }

        public TimeSpan Countdown
        {
            get { return _countdown; }
            set
            {
                _countdown = value;
                OnPropertyChanged(() => Countdown);
                // NYEMessage is computed only from Countdown, so it is announced again whenever
                // Countdown changes.
                OnPropertyChanged(() => NYEMessage);
            }
        }

        public string NYEMessage
        {
            get
            {
                // Each branch shows only one unit, counted up, for example 2h 15m left gives "3
                // hours to New Year", not the minutes, and 23:59:00 gives "60 seconds".
                if (Countdown.TotalHours > 1)
                {
                    return Math.Ceiling(Countdown.TotalHours) + " hours to New Year";
                }
                // Exactly one hour left fails the hours test, so it reads "60 minutes".
                if (Countdown.TotalMinutes > 1)
                {
                    return Math.Ceiling(Countdown.TotalMinutes) + " minutes to New Year";
                }
                if (Countdown.TotalSeconds > 1)
                {
                    return Math.Ceiling(Countdown.TotalSeconds) + " seconds to New Year";
                }
                // Only a remaining time between 0 and 1 second reaches this branch. Zero or
                // negative time, as throughout 1 January, gives the greeting.
                if ( Countdown.TotalSeconds > 0 )
                {
                    return "1 second to New Year";
                }
                return "Happy New Year!";
            }
        }

        private void UpdateCountdown()
        {
            var now = DateTime.Now;
            // On 1 January the target is that day's own midnight, already past, so Countdown is
            // zero or negative all day. On any other day the target is the next 1 January.
            Countdown = new DateTime(now.Month == 1 && now.Day == 1 ? now.Year : now.Year + 1, 1, 1) - now;

            // Outside 31 December and 1 January the countdown is hidden, though Countdown is still
            // recomputed on every tick.
            if (!(now.Month == 12 && now.Day == 31) && !(now.Month == 1 && now.Day == 1))
            {
                ShowCountdown = false;
                return;
            }

            // Day 31 can only be 31 December at this point, and hours 21 to 23 qualify.
            if (now.Day == 31 && now.Hour > 20)
            {
                // At 21:00 and 22:00 it shows for the first 31 seconds, seconds 0 to 30.
                if (now.Hour < 23 && now.Minute == 0 && now.Second <= 30)
                {
                    ShowCountdown = true;
                    return;
                }

                // From 23:00 to 23:58 it shows for the first 11 seconds of each minute.
                if (now.Hour == 23 && now.Minute < 59 && now.Second <= 10)
                {
                    ShowCountdown = true;
                    return;
                }

                // The last minute before midnight shows continuously.
                if (now.Hour == 23 && now.Minute == 59)
                {
                    ShowCountdown = true;
                    return;
                }
            }

            // It stays up through the first minute of 1 January, when NYEMessage reads "Happy New
            // Year!".
            if (now.Day == 1 && now.Hour == 0 && now.Minute == 0)
            {
                ShowCountdown = true;
            }
            else
                ShowCountdown = false;
        }
    }
}
