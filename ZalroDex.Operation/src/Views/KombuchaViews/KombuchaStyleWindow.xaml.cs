/*
 * Window defined in XAML; its constructor loads the markup, and the class adds no further
 * behavior.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalroDex.Operation.Views.KombuchaViews
{
    /// <summary>
    /// Interaction logic for KombuchaStyleWindow.xaml
    /// </summary>
    public partial class KombuchaStyleWindow : Window
    {
        public KombuchaStyleWindow()
        {
            InitializeComponent();
        }
    }
}
