/*
 * Reminder dialog whose button stores the state of its "do not show" checkbox as JSON in a file
 * under the common application data folder. Failures while writing are logged and do not reach the
 * user.
 */
using log4net;
using log4net.Config;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Windows;

namespace ZalroDex.Operation.Controls
{
    /// <summary>
    /// Interaction logic for PullOfKegReminderWindow.xaml
    /// </summary>
    public partial class PullOfKegReminderWindow : Window
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(PullOfKegReminderWindow));
        public PullOfKegReminderWindow()
        {
            // Loads the log4net settings from a file resolved against the working directory, each
            // time the window is created.
            XmlConfigurator.Configure(new FileInfo("ZalroDex.Operation.exe.log4net"));
            this.InitializeComponent();
        }

        /// <summary>
        /// Writes true, false or null, since IsChecked is nullable, and overwrites any earlier
        /// file. If the folder does not exist, StreamWriter throws, and the catch block logs the
        /// error. The handler does not close the window.
        /// </summary>
        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var commonApplicationData =
                        Path.Combine(
                            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                            "SelnoNia", "Operations");

                var messagePath = Path.Combine(commonApplicationData, "PullOffKegReminder");
                var serializer = JsonSerializer.Create();


                using (TextWriter writer = new StreamWriter(messagePath))
                {
                    serializer.Serialize(writer, chkDoNotShow.IsChecked);
                }
            }
            catch (Exception ex)
            {

                Log.Error("Error Writing Take Off Keg Reminder Message display status", ex);

            }
        }
    }
}
