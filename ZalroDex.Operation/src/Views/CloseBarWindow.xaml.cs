/*
 * Backs a dialog for closing a store. Its label is built from StoreDescription, and it closes with
 * a true result once txtCloseWindow reads "True".
 */
using System.Windows;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Interaction logic for CloseBarWindow.xaml
    /// </summary>
    public partial class CloseBarWindow : Window
    {
        private string _storeDescription;

        public string StoreDescription
        {
            get => _storeDescription;
            // Rewrites the label on each set; for example, "Bar" gives "Close Bar In:". The setter
            // uses txtCloseLabel, so set it after construction.
            set
            {
                _storeDescription = value;
                txtCloseLabel.Text = "Close " + _storeDescription + " In:";
            }
        }

        public CloseBarWindow()
        {
            InitializeComponent();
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
