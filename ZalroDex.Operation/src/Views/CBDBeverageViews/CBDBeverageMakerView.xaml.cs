/*
 * User control code-behind whose sole work is loading its XAML-declared content in the
 * constructor.
 */
namespace ZalroDex.Operation.Views.CBDBeverageViews
{
    using System.Windows.Controls;

    public partial class CBDBeverageMakerView : UserControl
    {
        public CBDBeverageMakerView()
        {
            this.InitializeComponent();
        }
    }
}
