using System.Windows;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Interaction logic for AddMoreKegsWindow.xaml
    /// </summary>
    public partial class AddMoreKegsWindow : Window
    {
        /// <summary>
        /// All content and behaviour of this window come from its XAML.
        /// </summary>
        public AddMoreKegsWindow()
        {
            InitializeComponent();
        }
    }
}
