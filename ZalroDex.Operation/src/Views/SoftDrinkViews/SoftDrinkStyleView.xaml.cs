/*
 * User control whose code-behind only calls InitializeComponent, so its content comes from the
 * XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalroDex.Operation.Views.SoftDrinkViews
{
    /// <summary>
    /// Interaction logic for SoftDrinkStyleView.xaml
    /// </summary>
    public partial class SoftDrinkStyleView : UserControl
    {
        public SoftDrinkStyleView()
        {
            InitializeComponent();
        }
    }
}
