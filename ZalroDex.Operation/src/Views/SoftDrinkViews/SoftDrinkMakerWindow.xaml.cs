/*
 * Window code-behind with no logic: the constructor only builds the window from its XAML
 * declaration.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalroDex.Operation.Views.SoftDrinkViews
{
    /// <summary>
    /// Interaction logic for SoftDrinkMakerWindow.xaml
    /// </summary>
    public partial class SoftDrinkMakerWindow : Window
    {
        public SoftDrinkMakerWindow()
        {
            InitializeComponent();
        }
    }
}
