/*
 * Builds the window from XAML and closes it with a true dialog result when a text box's content
 * changes to exactly True.
 */
using System.Windows;
using System.Windows.Controls;
using ZalroDex.Operation.ViewModels;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Interaction logic for TapMaintenanceWindow.xaml
    /// </summary>
    public partial class TapMaintenanceWindow : Window
    {
        public TapMaintenanceWindow()
        {
            InitializeComponent();
        }

        private void CloseWindowTextChanged(object sender, TextChangedEventArgs e)
        {
            // Case-sensitive comparison; the HasValue check skips the assignment once a result
            // exists, because setting DialogResult closes the window.
            if (txtCloseWindow.Text == "True" && !DialogResult.HasValue)
                DialogResult = true;
        }
    }
}
