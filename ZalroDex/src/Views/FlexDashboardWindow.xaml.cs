/*
 * Keeps a borderless dashboard window covering exactly one display, picked by a screen number from
 * the bound ScreenNumber text or changed with the arrow keys. Activation, deactivation, moves,
 * screen-number edits, every key press and a 60-second timer all call SetWindowPosition, which
 * re-reads the screen list and applies the chosen screen's bounds. Cached images are deleted from
 * a fixed folder at start and again when Escape shuts the program down.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ZalroDex.Common;
using ZalroDex.Utility;
using log4net;
using System.Reactive.Linq;
using System.Windows.Media.Animation;
using Key = System.Windows.Input.Key;
using ILog = log4net.ILog;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;

namespace ZalroDex.Views
{
    /// <summary>
    /// Interaction logic for FlexDashboardWindow.xaml
    /// </summary>
    public partial class FlexDashboardWindow : MenuWindow
    {
        /// <summary>
        /// Refreshed on every positioning; caps the Up key.
        /// </summary>
        private int _screenCount = 0;
        /// <summary>
        /// Screen number in use, counted from 1 (Down stops at 1 and the fallback subtracts 1); it
        /// starts at 0, which the fallback clamps to the first screen.
        /// </summary>
        private int _actualScreenNumber;
        /// <summary>
        /// Number from the ScreenNumber text; Enter returns to it after Up or Down.
        /// </summary>
        private int _preferredScreenNumber;

        static readonly ILog Log = LogManager.GetLogger(typeof(FlexDashboardWindow));
        readonly DirectoryInfo _imageCacheFolder = new DirectoryInfo("C:\\temp");

        public FlexDashboardWindow()
        {
            // Relative path, so it is found in the executable's folder that App sets as the
            // working directory.
            FileInfo fileInfo = new FileInfo("ZalroDex.exe.log4net");
            log4net.Config.XmlConfigurator.Configure(fileInfo);
            
            // Initialize all XAML elements that is specified in the FlexDashboardWindow.xaml
            InitializeComponent();

            // Clean out the temp folder
            CleanOutImageCache();

            // Position window properly
            SetWindowPosition();

            // Wire up event handlers
            this.KeyDown += this.MainWindowKeyDown;
            this.MouseRightButtonDown += FlexDashboardWindow_OnMouseRightButtonDown;
            this.Activated += this.PlaceWindowOnProperScreen;
            this.Deactivated += this.PlaceWindowOnProperScreen;
            // A manual move calls SetWindowPosition, which puts Left and Top back on the chosen
            // screen.
            this.LocationChanged += this.MainWindow_LocationChanged;
            this.ScreenNumber.TextChanged += this.ScreenNumberTextChanged;
            

            var screenCheckTimer = Observable.Interval(TimeSpan.FromSeconds(60));
            // Ticks are posted to the synchronization context that is current while the window is
            // built, so the timer's repositioning runs there and picks up displays added or
            // removed meanwhile.
            var screenCheck = screenCheckTimer.ObserveOn(SynchronizationContext.Current).Subscribe(CheckScreens);
            // A window replaced on a menu reload is closed; its check ends then, so it and its menu
            // elements can be collected.
            this.Closed += (sender, args) => screenCheck.Dispose();
        }

        private void CheckScreens(long ticks)
        {
            SetWindowPosition();
        }

        private void MainWindow_LocationChanged(object sender, EventArgs e)
        {
            SetWindowPosition();
        }

        private void ScreenNumberTextChanged(object sender, TextChangedEventArgs e)
        {
            this._preferredScreenNumber = Convert.ToInt32(this.ScreenNumber.Text);
            // A new number also discards any Up/Down choice.
            this._actualScreenNumber = _preferredScreenNumber;
            SetWindowPosition();
        }

        private void PlaceWindowOnProperScreen(object sender, EventArgs e)
        {
            SetWindowPosition();
        }

        private void SetWindowPosition() {
            try {

                // Get screen count
                this._screenCount = Screen.AllScreens.Length;
                // A non-empty name selects the first screen, in AllScreens order, whose device
                // name starts with it, or index 0 if none does.
                string deviceName = DisplayConfiguration.GetDeviceName(this._actualScreenNumber);

                int preferredScreen = 0;
                if (!string.IsNullOrEmpty(deviceName)) {
                    for (int i = 0; i < Screen.AllScreens.Length; i++) {
                        if (Screen.AllScreens[i].DeviceName.Trim().StartsWith(deviceName)) {
                            preferredScreen = i;
                            break;
                        }
                    }
                } else {
                    // Turns the 1-based number into a valid index: number 3 with two screens gives
                    // min(2, 1) = 1; number 0 gives max(-1, 0) = 0.
                    preferredScreen = Math.Max(Math.Min(this._actualScreenNumber - 1, Screen.AllScreens.Length - 1), 0);
                }

                // Bounds is the whole display area, taskbar included.
                this.Left = Screen.AllScreens[preferredScreen].Bounds.X;
                this.Top = Screen.AllScreens[preferredScreen].Bounds.Y;
                this.Width = Screen.AllScreens[preferredScreen].Bounds.Width;
                this.Height = Screen.AllScreens[preferredScreen].Bounds.Height;
            }
            catch (Exception ex)
            {
                // Errors are only logged, so the window keeps its last position.
                Log.Error("Error during setting Window Position", ex);
            }
        }

        private void MainWindowKeyDown(object sender, KeyEventArgs e) {
            // Keys not listed still reach the repositioning below.
            switch (e.Key) {
                case Key.Escape:
                    ShutDown();
                    break;
                case Key.R:
                    // The commands bound to these buttons are run with a null parameter.
                    this.ReloadItemsButton.Command.Execute(null);
                    break;
                case Key.S:
                    this.ShowSetupButton.Command.Execute(null);
                    break;
                case Key.C:
                    Render();
                    break;
                case Key.O:
                    break;
                case Key.U:
                    this.CheckUpdateButton.Command.Execute(null);
                    break;
                case Key.Up:
                    // Up and Down step through screens in the range 1 to the screen count;
                    // positioning follows right after the switch.
                    this._actualScreenNumber = Math.Min(_actualScreenNumber + 1, this._screenCount);
                    break;
                case Key.Down:
                    this._actualScreenNumber =  Math.Max(_actualScreenNumber - 1, 1);
                    break;
                case Key.Enter:
                    this._actualScreenNumber = this._preferredScreenNumber;
                    break;
            }

            SetWindowPosition();
        }

        private void MediaElement_OnMediaEnded(object sender, RoutedEventArgs e) {
            ((MediaElement)sender).Position = new TimeSpan(0, 0, 0);
        }

        private void ShutDown() {
            this.CleanOutImageCache();

            Process currentProcess = Process.GetCurrentProcess();
            // Ordinal name match with the current process, skipping its own Id.
            foreach (var process in Process.GetProcesses().Where(process => 
                     process.Id != currentProcess.Id && process.ProcessName.Equals(
                             currentProcess.ProcessName, StringComparison.Ordinal)))
            {
                process.Kill();
            }
            // Runs after the cache is cleared and the other same-named processes are killed.
            App.Current.Shutdown();
        }

        private void ElementReceiver_OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e1) {
            if (ElementReceiver.Tag != null) {
                // Only a change to enabled adds the Tag, cast to UIElement, to MenuGrid.
                if ((bool) e1.NewValue) {
                    this.MenuGrid.Children.Add((UIElement) ElementReceiver.Tag);
                }
            }
        }

        private void CleanOutImageCache()
        {
            // Only these four patterns are deleted; other files in the folder stay.
            string[] allowedFilters = new string[] { "*.png", "*.bmp", "*.jpg", "*.jpeg" };
            // The cached images and videos are written here, so the folder is made when missing.
            this._imageCacheFolder.Create();
            foreach (string filter in allowedFilters)
            {
                // Only per-file delete failures are caught below.
                FileInfo[] images = this._imageCacheFolder.GetFiles(filter); //Getting all images with the filter pattern.
                foreach (FileInfo img in images)     
                {
                    try
                    {
                        File.Delete(img.FullName);
                    }
                    catch (Exception eX)
                    {
                        // A failed delete is printed, and the loop goes on with the next file.
                        Console.WriteLine(eX.Message);
                    }
                }
            }
            
        }

        private void FlexDashboardWindow_OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Right-click acts like the U key.
            this.CheckUpdateButton.Command.Execute(null);
        }

        private async void Render()
        {
            // Draws the window into a 1920×1080 bitmap at 90 DPI with premultiplied BGRA pixels.
            var render = new RenderTargetBitmap(1920, 1080, 90, 90, PixelFormats.Pbgra32);
            render.Render(this);
        }
    }
}
