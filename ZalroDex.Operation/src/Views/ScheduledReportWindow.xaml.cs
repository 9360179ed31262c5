using System.Windows;
using System.Windows.Controls;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Edits one report schedule.
    /// </summary>
    public partial class ScheduledReportWindow : Window
    {
        public ScheduledReportWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The view model sets CloseWindow after saving; the dialog then closes with a true result.
        /// </summary>
        private void CloseWindowTextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtCloseWindow.Text == "True" && DialogResult == null)
            {
                DialogResult = true;
            }
        }
    }
}
