/*
 * Code-behind for the brewery window: it only loads its markup through InitializeComponent and has
 * no handlers or state of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ZalroDex.Operation.Views.BeerViews
{
    /// <summary>
    /// Interaction logic for BreweryWindow.xaml
    /// </summary>
    public partial class BreweryWindow : Window
    {
        public BreweryWindow()
        {
            InitializeComponent();
        }
    }
}
