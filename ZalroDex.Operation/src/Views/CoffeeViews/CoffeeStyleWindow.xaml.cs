/*
 * Code-behind for the coffee style window; it only loads its markup and declares no handlers.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalroDex.Operation.Views.CoffeeViews
{
    /// <summary>
    /// Interaction logic for CoffeeStyleWindow.xaml
    /// </summary>
    public partial class CoffeeStyleWindow : Window
    {
        public CoffeeStyleWindow()
        {
            InitializeComponent();
        }
    }
}
