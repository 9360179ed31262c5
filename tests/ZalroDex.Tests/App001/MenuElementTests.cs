/*
 * Tests the menu display's element view models, which read their inputs from the shared local
 * state. The constructor resets that state before every test. Build installs a synchronization
 * context only while a view model is being constructed, so the timers it starts post their ticks
 * either to the thread pool or to HeldContext, which drops them. WaitFor polls for values that
 * only a tick sets, while tests that hold the ticks set the view model's values themselves and
 * check the text derived from them.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using Xunit;
using ZalroDex.Common.Models;
using ZalroDex.LocalState;
using ZalroDex.MenuElementViewModels;

namespace ZalroDex.Tests.App001
{
    /// <summary>
    /// The menu display's WPF-free menu elements, run from the first commit's sources: each view
    /// model reads the display's shared state, so these run in one collection.
    /// </summary>
    [Collection("App001 local state")]
    public class MenuElementTests
    {
        /// <summary>
        /// Fetched once for the class; each test writes its inputs here before building the view
        /// model that reads them.
        /// </summary>
        private static readonly CurrentLocalState State = CurrentLocalState.GetCurrentLocalState();

        /// <summary>
        /// xUnit makes a new instance for every test, so this undoes what an earlier test changed,
        /// such as a null StoreLocation or a Portrait orientation. It also clears the log, so no
        /// last call is announced unless a test sets one.
        /// </summary>
        public MenuElementTests()
        {
            State.MenuSettings = new MenuSettings { Id = "m1", Orientation = "Landscape" };
            State.StoreLocation = new StoreLocation { StoreDescription = "Taproom", BarLogoUrl = "https://logos.example/bar.png" };
            State.StoreLocationLog = null;
        }

        /// <summary>
        /// Polls every 20 ms for up to ten seconds; the last assert checks the condition once more,
        /// so a value that never arrives fails the test instead of hanging it.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            var until = DateTime.UtcNow.AddSeconds(10);
            while (!condition() && DateTime.UtcNow < until)
            {
                Thread.Sleep(20);
            }
            Assert.True(condition());
        }

        [Fact]
        public void LastCallCountsDownFromTheAnnouncement()
        {
            // Announced just now with 15 minutes to go and no closing time, so after a tick the
            // element should be counting down.
            State.StoreLocationLog = new StoreLocationLog { LastCallAnnounced = DateTime.UtcNow, LastCallInMinutes = 15 };

            var lastCall = Build(() => new LastCallMEViewModel());

            WaitFor(() => lastCall.BarClosing);
            Assert.Equal("Taproom Closing in 15 Minutes", lastCall.CountdownMessage);
        }

        [Fact]
        public void LastCallEndsWhenTheBarHasClosed()
        {
            // A closing time on the log keeps BarClosing false even though the announcement is
            // still within its 15 minutes.
            State.StoreLocationLog = new StoreLocationLog { LastCallAnnounced = DateTime.UtcNow, LastCallInMinutes = 15, TimeClosed = DateTime.UtcNow };

            var lastCall = Build(() => new LastCallMEViewModel());

            // Waiting for a positive countdown proves a tick has run, so the false BarClosing is
            // the tick's result rather than the initial value.
            WaitFor(() => lastCall.Countdown > 0);
            Assert.False(lastCall.BarClosing);
        }

        /// <summary>
        /// Worked rows: 12.4 minutes reads as 12 in the plural, 1.5 reads as 1 in the singular, and
        /// a negative countdown reads as closed.
        /// </summary>
        [Theory]
        [InlineData(12.4, "Taproom Closing in 12 Minutes")]
        [InlineData(1.5, "Taproom Closing in 1 Minute")]
        [InlineData(-10, "Taproom closed")]
        public void LastCallMessageFollowsTheMinutesLeft(double minutes, string message)
        {
            // The held context keeps a tick from overwriting the countdown set on the next line.
            var lastCall = Build(() => new LastCallMEViewModel(), new HeldContext());
            lastCall.Countdown = minutes;

            Assert.Equal(message, lastCall.CountdownMessage);
        }

        [Fact]
        public void NewYearCountdownRunsToTheComingFirstOfJanuary()
        {
            var countdown = Build(() => new NYECountdownMEViewModel());

            var now = DateTime.Now;
            // On the first of January the target is that day's midnight, already passed; on every
            // other day it is the next year's first of January.
            var target = new DateTime(now.Month == 1 && now.Day == 1 ? now.Year : now.Year + 1, 1, 1);
            // Only a tick sets Countdown, so the test waits until it is within two seconds of the
            // time left to the target.
            WaitFor(() => Math.Abs((target - DateTime.Now - countdown.Countdown).TotalSeconds) < 2);
        }

        /// <summary>
        /// Rows: 2:59:50 rounds up to 3 hours and 0:29:55 to 30 minutes, exactly one minute is
        /// still shown as 60 seconds, half a second reads as 1 second in the singular, and a
        /// negative span is New Year.
        /// </summary>
        [Theory]
        [InlineData(2, 59, 50, "3 hours to New Year")]
        [InlineData(0, 29, 55, "30 minutes to New Year")]
        [InlineData(0, 1, 0, "60 seconds to New Year")]
        [InlineData(0, 0, 0.5, "1 second to New Year")]
        [InlineData(0, 0, -3, "Happy New Year!")]
        public void NewYearMessageCountsTheLargestUnitUp(int hours, int minutes, double seconds, string message)
        {
            var countdown = Build(() => new NYECountdownMEViewModel(), new HeldContext());
            // The TimeSpan constructor takes whole seconds, so the fractional seconds are added
            // separately.
            countdown.Countdown = new TimeSpan(hours, minutes, 0) + TimeSpan.FromSeconds(seconds);

            Assert.Equal(message, countdown.NYEMessage);
        }

        [Fact]
        public void PageNumberShowsTheMenusPage()
        {
            State.MenuPageCount = 3;
            State.CurrentMenuPageNumber = 2;

            // The page count and number are set before Build, so the first tick copies them.
            var pageNumber = Build(() => new PageNumberMEViewModel());

            WaitFor(() => pageNumber.CurrentPageCount == 3);
            Assert.True(pageNumber.MultiplePages);
            Assert.Equal(2, pageNumber.CurrentPageNumber);
        }

        [Theory]
        [InlineData("https://logos.example/menu.png", "https://logos.example/menu.png")]
        [InlineData("", "https://logos.example/bar.png")]
        public void BarLogoPrefersTheMenusLogo(string menuLogoUrl, string shown)
        {
            // An empty menu logo falls back to the store location's bar logo.
            State.MenuSettings.MenuLogoUrl = menuLogoUrl;

            Assert.Equal(new Uri(shown), new BarLogoMEViewModel().BarLogoUri);
        }

        [Fact]
        public void BarLogoWithoutAnAddressShowsNothing()
        {
            // With neither a menu logo nor a store location, the element has no address to show.
            State.StoreLocation = null;

            Assert.Null(new BarLogoMEViewModel().BarLogoUri);
        }

        [Theory]
        [InlineData("Landscape", "", "../Assets/MenuIcons/SelnoNia logo.png")]
        [InlineData("Landscape", "Pub", "../Assets/MenuIcons/Pub SelnoNia logo.png")]
        [InlineData("Portrait", "Pub", "../Assets/MenuIcons/SelnoNia square logo.png")]
        public void SelnoNiaLogoFollowsOrientationAndStoreType(string orientation, string storeType, string logo)
        {
            // Portrait picks the square image whatever the store type; Landscape puts a non-empty
            // store type in front of the file name.
            State.MenuSettings.Orientation = orientation;
            State.StoreLocation.StoreType = storeType;

            Assert.Equal(logo, new SelnoNiaLogoMEViewModel().SelnoNiaLogoUri.OriginalString);
        }

        [Theory]
        [InlineData("Landscape")]
        [InlineData("Portrait")]
        public void SelnoNiaLogoImagesShipWithTheProgram(string orientation)
        {
            State.MenuSettings.Orientation = orientation;

            // The path is passed as the assert message, so a failure names the missing image.
            var logo = new SelnoNiaLogoMEViewModel().SelnoNiaLogoUri.OriginalString;

            // The address is relative to src/MenuElementViews, where the view is.
            Assert.True(File.Exists(Path.Combine(SourceFolder(), "MenuElementViews", logo)), logo);
        }

        /// <summary>
        /// Builds a view model whose timers hand their ticks to the given context: by default one
        /// that runs them on the thread pool.
        /// </summary>
        internal static T Build<T>(Func<T> create, SynchronizationContext context = null)
        {
            // The context is saved and put back in finally, so the test thread leaves Build with
            // its own context even if the constructor throws.
            var previous = SynchronizationContext.Current;
            // A plain SynchronizationContext's Post queues the callback on the thread pool.
            SynchronizationContext.SetSynchronizationContext(context ?? new SynchronizationContext());
            try
            {
                // Timers created here capture the installed context.
                return create();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        /// <summary>
        /// A context that drops the ticks, so that a test can set a view model's values itself.
        /// </summary>
        internal class HeldContext : SynchronizationContext
        {
            /// <summary>
            /// Posts are discarded, so no tick ever runs.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state)
            {
            }
        }

        /// <summary>
        /// A context that runs its posts one at a time, as the UI thread runs completed service
        /// calls in the programs.
        /// </summary>
        internal class OneAtATimeContext : SynchronizationContext
        {
            private readonly object _gate = new object();

            public override void Post(SendOrPostCallback d, object state)
            {
                // Each post runs on a pool thread, but the lock lets only one run at a time.
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    lock (_gate)
                    {
                        // Calls made from a post report back here too, as on the UI thread.
                        SetSynchronizationContext(this);
                        d(state);
                        // Cleared afterwards, so the pool thread does not keep this context for
                        // unrelated work.
                        SetSynchronizationContext(null);
                    }
                });
            }
        }

        /// <summary>
        /// CallerFilePath gives this file's compile-time path. Three levels up from its folder is
        /// the folder holding tests, and from there the program's src folder. This works only where
        /// the sources still sit at that path.
        /// </summary>
        private static string SourceFolder([CallerFilePath] string path = "")
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path), "..", "..", "..", "ZalroDex", "src"));
        }
    }
}
