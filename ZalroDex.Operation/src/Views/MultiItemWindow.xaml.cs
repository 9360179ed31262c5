using System.Windows;
using System.Windows.Controls;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Edits one multi item (several taps or items sold as one).
    /// </summary>
    public partial class MultiItemWindow : Window
    {
        public MultiItemWindow()
        {
            InitializeComponent();
        }

        private void CloseWindowTextChanged(object sender, TextChangedEventArgs e)
        {
            // Setting DialogResult closes the dialog; its opener reloads its list on true.
            if (txtCloseWindow.Text == "True" && !DialogResult.HasValue)
                DialogResult = true;
        }
    }
}
