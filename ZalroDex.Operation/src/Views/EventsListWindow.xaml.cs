using System.Windows;
using System.Windows.Controls;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Interaction logic for EventsListWindow.xaml
    /// </summary>
    public partial class EventsListWindow
    {
        /// <summary>
        /// Only loads the XAML; there is no other code-behind logic.
        /// </summary>
        public EventsListWindow()
        {
            InitializeComponent();
        }
    }
}
