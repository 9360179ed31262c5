/*
 * User control code-behind whose constructor only loads its XAML-defined layout.
 */
namespace ZalroDex.Operation.Views.BeerViews
{
    using System.Windows.Controls;

    public partial class BeerStyleView : UserControl
    {
        public BeerStyleView()
        {
            this.InitializeComponent();
        }
    }
}
