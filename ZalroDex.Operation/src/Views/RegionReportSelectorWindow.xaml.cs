/*
 * The constructor only builds the window from its XAML markup, and the code-behind adds no logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Interaction logic for RegionReportSelectorWindow.xaml
    /// </summary>
    public partial class RegionReportSelectorWindow : Window
    {
        public RegionReportSelectorWindow()
        {
            InitializeComponent();
        }
    }
}
