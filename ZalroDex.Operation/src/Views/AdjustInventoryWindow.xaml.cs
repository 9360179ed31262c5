using System.Windows;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Interaction logic for AdjustInventoryWindow.xaml
    /// </summary>
    public partial class AdjustInventoryWindow : Window
    {
        /// <summary>
        /// All content and behaviour of this window come from its XAML.
        /// </summary>
        public AdjustInventoryWindow()
        {
            InitializeComponent();
        }
    }
}
