using System.Windows;
using System.Windows.Controls;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Edits one menu design schedule: the menus and designs, the times and the recurrence.
    /// </summary>
    public partial class MenuDesignScheduleWindow : Window
    {
        public MenuDesignScheduleWindow()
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
