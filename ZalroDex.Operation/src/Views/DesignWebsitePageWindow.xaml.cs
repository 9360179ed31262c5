using System.Windows;
using System.Windows.Controls;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Edits one website page; the opener reads NewWebsitePage.EntityId after it closes.
    /// </summary>
    public partial class DesignWebsitePageWindow : Window
    {
        public DesignWebsitePageWindow()
        {
            InitializeComponent();
        }

        private void CloseWindowTextChanged(object sender, TextChangedEventArgs e)
        {
            // Setting DialogResult closes the dialog; its openers reload their lists on true.
            if (txtCloseWindow.Text == "True" && !DialogResult.HasValue)
                DialogResult = true;
        }
    }
}
