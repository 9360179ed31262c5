/*
 * Code-behind for a user control; its content comes from its XAML, and the code only loads that
 * markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalroDex.Operation.Views.KombuchaViews
{
    /// <summary>
    /// Interaction logic for KombuchaMakerView.xaml
    /// </summary>
    public partial class KombuchaMakerView : UserControl
    {
        public KombuchaMakerView()
        {
            InitializeComponent();
        }
    }
}
