/*
 * Code-behind for a beverage description window; the constructor only loads its XAML-defined
 * content.
 */
using System.Windows;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Interaction logic for CustomBeverageDescriptionWindow.xaml
    /// </summary>
    public partial class CustomBeverageDescriptionWindow : Window
    {
        public CustomBeverageDescriptionWindow()
        {
            InitializeComponent();
        }
    }
}
