using System.Windows.Forms;
using log4net;
using Microsoft.Win32;

namespace ZalroDex.Utility
{
    /// <summary>
    /// Screen count and display scaling of the machine that shows the menu.
    /// </summary>
    public static class DpiManagement
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(DpiManagement));

        /// <summary>
        /// The number of screens attached to the desktop.
        /// </summary>
        public static int GetScreenCount()
        {
            return Screen.AllScreens.Length;
        }

        /// <summary>
        /// On a machine dedicated to the menu, sets the Windows display scaling (the user's
        /// LogPixels) to the menu's MonitorDPI, 96 (100 %) when none is set, so that the menu's
        /// layout keeps its size in pixels. Windows keeps one scaling for the desktop, so the
        /// monitor, resolution and orientation don't change the value; a changed value applies
        /// from the next sign-in. Other machines are left as they are.
        /// </summary>
        public static void FixDPI(bool runsOnDedicatedMachine, int preferredMonitor, bool is4K, bool landscape, int? monitorDpi)
        {
            if (!runsOnDedicatedMachine)
            {
                return;
            }

            var wantedDpi = monitorDpi ?? 96;
            using (var desktop = Registry.CurrentUser.OpenSubKey(@"Control Panel\Desktop", true))
            {
                if (desktop == null || (desktop.GetValue("LogPixels") as int? ?? 96) == wantedDpi)
                {
                    return;
                }

                desktop.SetValue("LogPixels", wantedDpi, RegistryValueKind.DWord);
                desktop.SetValue("Win8DpiScaling", 1, RegistryValueKind.DWord);
                Log.Info("Display scaling set to " + wantedDpi + " DPI for monitor " + preferredMonitor + "; it applies from the next sign-in");
            }
        }
    }
}
