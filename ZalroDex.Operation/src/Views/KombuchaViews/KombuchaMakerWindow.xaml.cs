/*
 * Code-behind for a window that holds no logic of its own; InitializeComponent just builds it from
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalroDex.Operation.Views.KombuchaViews
{
    /// <summary>
    /// Interaction logic for KombuchaMakerWindow.xaml
    /// </summary>
    public partial class KombuchaMakerWindow : Window
    {
        public KombuchaMakerWindow()
        {
            InitializeComponent();
        }
    }
}
