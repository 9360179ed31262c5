using log4net;
using System.Windows;
using ZalroDex.Common;
using ZalroDex.Operation.Controls;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Interaction logic for PutBottleOnWindow.xaml
    /// </summary>
    public partial class PutBottleOnWindow 
    {
        public PutBottleOnWindow()
        {
            InitializeComponent();

            // Set after InitializeComponent, so it overrides any XAML value: 10 units below the
            // screen top.
            Top = 10;

        }

        private void CloseWindowTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Closes the dialog with a true result once txtCloseWindow reads "True".
            if (txtCloseWindow.Text == "True" && DialogResult == null)
            {
                DialogResult = true;
            }
        }
    }
}
