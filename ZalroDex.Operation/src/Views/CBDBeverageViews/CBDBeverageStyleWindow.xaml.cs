/*
 * Window code-behind with no logic beyond loading its XAML-declared layout at construction.
 */
namespace ZalroDex.Operation.Views.CBDBeverageViews
{
    using System.Windows;

    public partial class CBDBeverageStyleWindow : Window
    {
        public CBDBeverageStyleWindow()
        {
            this.InitializeComponent();
        }
    }
}
