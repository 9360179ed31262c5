/*
 * Window whose constructor just loads the XAML layout; the class defines no handlers, fields or
 * other members.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalroDex.Operation.Views.SoftDrinkViews
{
    /// <summary>
    /// Interaction logic for SoftDrinkStyleWindow.xaml
    /// </summary>
    public partial class SoftDrinkStyleWindow : Window
    {
        public SoftDrinkStyleWindow()
        {
            InitializeComponent();
        }
    }
}
