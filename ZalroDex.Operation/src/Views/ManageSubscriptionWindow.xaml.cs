using System.Windows;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// The venue's subscription and payment card.
    /// </summary>
    public partial class ManageSubscriptionWindow : Window
    {
        public ManageSubscriptionWindow()
        {
            InitializeComponent();
        }
    }
}
