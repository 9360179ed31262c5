/*
 * Code-behind for the coffee producer window; it only loads its markup and declares no handlers.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalroDex.Operation.Views.CoffeeViews
{
    /// <summary>
    /// Interaction logic for CoffeeProducerWindow.xaml
    /// </summary>
    public partial class CoffeeProducerWindow : Window
    {
        public CoffeeProducerWindow()
        {
            InitializeComponent();
        }
    }
}
