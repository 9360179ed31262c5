/*
 * User control with no code of its own beyond loading the layout its XAML declares.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalroDex.Operation.Views.MeadViews
{
    /// <summary>
    /// Interaction logic for MeaderyView.xaml
    /// </summary>
    public partial class MeaderyView : UserControl
    {
        public MeaderyView()
        {
            InitializeComponent();
        }
    }
}
