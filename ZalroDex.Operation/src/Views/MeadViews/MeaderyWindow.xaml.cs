/*
 * Window whose code-behind only loads the layout declared in its XAML and adds no event handling.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalroDex.Operation.Views.MeadViews
{
    /// <summary>
    /// Interaction logic for MeaderyWindow.xaml
    /// </summary>
    public partial class MeaderyWindow : Window
    {
        public MeaderyWindow()
        {
            InitializeComponent();
        }
    }
}
