/*
 * User control code-behind that builds its visual tree from XAML and adds no behaviour.
 */
namespace ZalroDex.Operation.Views.CBDBeverageViews
{
    using System.Windows.Controls;

    public partial class CBDBeverageStyleView : UserControl
    {
        public CBDBeverageStyleView()
        {
            this.InitializeComponent();
        }
    }
}
