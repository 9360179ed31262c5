using System.Windows;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Interaction logic for EventInstanceWindow.
    /// </summary>
    public partial class EventInstanceWindow : Window
    {
        public EventInstanceWindow()
        {
            // The named elements are assigned by this call and are null before it returns.
            InitializeComponent();
        }
    }
}
