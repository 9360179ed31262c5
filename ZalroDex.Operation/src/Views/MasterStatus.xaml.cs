using System.Windows;
using System.Windows.Controls;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Interaction logic for MasterStatus.
    /// </summary>
    public partial class MasterStatus : Window
    {

        public MasterStatus()
        {
            InitializeComponent();
            // Placed near the top-left corner of the screen, overriding any XAML position.
            Top = 10;
            Left = 5;
        }

        /// <summary>
        /// Closes the window once the close-window text box holds "True".
        /// </summary>
        private void CloseWindowTextChanged(object sender, TextChangedEventArgs e)
        {
            // The comparison is exact and case-sensitive: "true" or " True" leaves the window
            // open.
            if (txtCloseWindow.Text == "True")
            {
                Close(); 
            }
        }

        private void MasterStatus_OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }
    }
}
