/*
 * User control whose layout lives in its XAML; the code-behind just loads it in the constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalroDex.Operation.Views.MeadViews
{
    /// <summary>
    /// Interaction logic for MeadStyleView.xaml
    /// </summary>
    public partial class MeadStyleView : UserControl
    {
        public MeadStyleView()
        {
            InitializeComponent();
        }
    }
}
