/*
 * Code-behind for a report window whose content is defined in XAML; the constructor only loads
 * that markup.
 */
using System.Windows;

namespace ZalroDex.Operation.Views.Reports
{
    /// <summary>
    ///     Interaction logic for MenuItemHistoryReportWindow.xaml
    /// </summary>
    public partial class MenuItemHistoryReportWindow : Window
    {
        public MenuItemHistoryReportWindow()
        {
            InitializeComponent();
        }
    }
}
