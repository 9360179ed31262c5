using System.Windows;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Event Pricing Templates: the list, and New, Edit and Delete.
    /// </summary>
    public partial class EventPricingTemplatesListWindow : Window
    {
        public EventPricingTemplatesListWindow()
        {
            InitializeComponent();
        }
    }
}
