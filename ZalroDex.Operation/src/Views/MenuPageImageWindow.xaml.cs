using System.Windows;
using System.Windows.Controls;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Edits one menu page image: its picture and the menus and pages it shows on.
    /// </summary>
    public partial class MenuPageImageWindow : Window
    {
        public MenuPageImageWindow()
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
