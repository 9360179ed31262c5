using System.Windows;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Interaction logic for OptionalPricesWindow.xaml
    /// </summary>
    public partial class OptionalPricesWindow : Window
    {
        public OptionalPricesWindow()
        {
            // The window's layout and bindings are defined entirely in XAML.
            InitializeComponent();
        }
    }
}
