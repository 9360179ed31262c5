/*
 * Code-behind for a user control whose layout and behavior live in its XAML; the constructor only
 * loads that markup.
 */
using System.Windows;
using System.Windows.Controls;
using ZalroDex.Common.Models;
using ZalroDex.Operation.LocalState;

namespace ZalroDex.Operation.Views.HardSeltzerViews
{
    /// <summary>
    ///     Interaction logic for HardSeltzerMakerView.xaml
    /// </summary>
    public partial class HardSeltzerMakerView : UserControl
    {
        public HardSeltzerMakerView()
        {
            InitializeComponent();
        }
    }
}
