/*
 * User control defined by its XAML; the constructor only loads that markup and adds no behavior.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalroDex.Operation.Views.KombuchaViews
{
    /// <summary>
    /// Interaction logic for KombuchaStyleView.xaml
    /// </summary>
    public partial class KombuchaStyleView : UserControl
    {
        public KombuchaStyleView()
        {
            InitializeComponent();
        }
    }
}
