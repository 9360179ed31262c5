/*
 * Window built from its XAML markup; the constructor loads it, and nothing else runs here.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalroDex.Operation.Views.MeadViews
{
    /// <summary>
    /// Interaction logic for MeadStyleWindow.xaml
    /// </summary>
    public partial class MeadStyleWindow : Window
    {
        public MeadStyleWindow()
        {
            InitializeComponent();
        }
    }
}
