/*
 * Code-behind for a window defined in XAML, which also declares its base class; the constructor
 * only loads the markup.
 */
using System.Windows;
using System.Windows.Controls;
using ZalroDex.Common.Models;


namespace ZalroDex.Operation.Views.HardSeltzerViews
{
    /// <summary>
    ///     Interaction logic for HardSeltzerStyleWindow.xaml
    /// </summary>
    public partial class HardSeltzerStyleWindow
    {

        public HardSeltzerStyleWindow()
        {
            InitializeComponent();
        }
    }
}
