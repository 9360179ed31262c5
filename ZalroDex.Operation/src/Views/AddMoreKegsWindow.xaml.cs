using System.Windows;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Interaction logic for AddMoreKegsWindow.xaml
    /// </summary>
    public partial class AddMoreKegsWindow : Window
    {
        /// <summary>
        /// All content and behaviour of this window come from its XAML.
        /// </summary>
        public AddMoreKegsWindow()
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
