using System.Windows;
using System.Windows.Controls;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Edits one event pricing template; the opener reads NewEventPricingTemplate.EntityId after it closes.
    /// </summary>
    public partial class EventPricingTemplateWindow : Window
    {
        public EventPricingTemplateWindow()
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
