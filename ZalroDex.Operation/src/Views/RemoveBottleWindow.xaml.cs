using System.Windows;
using System.Xml.Serialization;
using ZalroDex.Common;
using log4net;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Interaction logic for RemoveBottleWindow.xaml
    /// </summary>
    public partial class RemoveBottleWindow
    {
        public RemoveBottleWindow()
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
