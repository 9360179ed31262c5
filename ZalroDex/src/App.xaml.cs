/*
 * Sets the working directory to the executable's folder, then, when the settings hold a non-empty
 * culture name, applies it to both the current and UI culture of the starting thread.
 */
using System.IO;
using System.Globalization;


namespace ZalroDex {
    /// <summary>
    /// Interaction logic for App
    /// </summary>
    public partial class App {
        public App() {
            string dir = Directory.GetParent(System.Reflection.Assembly.GetExecutingAssembly().Location).FullName;
            // Relative paths resolve against this folder from here on, such as the log4net config
            // file the dashboard window loads.
            Directory.SetCurrentDirectory(dir);
            var cultureOverride = ZalroDex.Properties.Settings.Default.DefaultCultureOverride;
            if (!string.IsNullOrEmpty(cultureOverride)) {
                System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo(cultureOverride);
                System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(cultureOverride);
            }
        }
    }
}
