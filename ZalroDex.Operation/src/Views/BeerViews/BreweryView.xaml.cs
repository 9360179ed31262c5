/*
 * User control code-behind; its constructor only builds the control from XAML markup.
 */
namespace ZalroDex.Operation.Views.BeerViews
{
    using System.Windows.Controls;

    public partial class BreweryView : UserControl
    {
        public BreweryView()
        {
            this.InitializeComponent();
        }
    }
}
