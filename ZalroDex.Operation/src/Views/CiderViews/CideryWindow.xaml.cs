using System.Windows;
using System.Windows.Controls;

namespace ZalroDex.Operation.Views.CiderViews
{
    /// <summary>
    /// Interaction logic for CideryWindow.xaml
    /// </summary>
    public partial class CideryWindow : Window
    {
        /// <summary>
        /// All behaviour comes from the XAML that InitializeComponent loads.
        /// </summary>
        public CideryWindow()
        {
            InitializeComponent();
        }
    }
}
