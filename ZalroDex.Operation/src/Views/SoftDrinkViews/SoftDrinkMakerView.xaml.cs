/*
 * User control made up of its XAML markup; the constructor loads that markup and adds nothing.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalroDex.Operation.Views.SoftDrinkViews
{
    /// <summary>
    /// Interaction logic for SoftDrinkMakerView.xaml
    /// </summary>
    public partial class SoftDrinkMakerView : UserControl
    {
        public SoftDrinkMakerView()
        {
            InitializeComponent();
        }
    }
}
