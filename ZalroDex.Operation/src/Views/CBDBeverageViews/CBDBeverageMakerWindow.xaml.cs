/*
 * Window code-behind; construction just calls InitializeComponent to build the XAML-defined
 * window.
 */
namespace ZalroDex.Operation.Views.CBDBeverageViews
{
    using System.Windows;

    public partial class CBDBeverageMakerWindow : Window
    {
        public CBDBeverageMakerWindow()
        {
            this.InitializeComponent();
        }
    }
}
