/*
 * Window code-behind that loads its XAML and closes the dialog with a true result when
 * txtCloseWindow's text changes to "True".
 */
using System.Windows;
using ZalroDex.Common.Models;
using ZalroDex.Operation.Models;
using ZalroDex.Services;

namespace ZalroDex.Operation.Views.WineViews
{
    public partial class GrapeVarietalWindow : Window
    {
        public GrapeVarietalWindow()
        {
            InitializeComponent();
        }

        private void CloseWindowTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Only acts while no result is set yet; assigning DialogResult ends a dialog opened
            // with ShowDialog.
            if (txtCloseWindow.Text == "True" && DialogResult == null)
            {
                DialogResult = true;
            }
        }

    }
}
