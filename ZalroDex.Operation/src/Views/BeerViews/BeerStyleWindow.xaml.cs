/*
 * Window code-behind that only loads the layout declared in its XAML.
 */
namespace ZalroDex.Operation.Views.BeerViews
{
    using System.Windows;

    public partial class BeerStyleWindow : Window
    {
        public BeerStyleWindow()
        {
            this.InitializeComponent();
        }
    }
}
