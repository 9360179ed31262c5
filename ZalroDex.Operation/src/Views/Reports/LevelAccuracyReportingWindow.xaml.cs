/*
 * Code-behind for a report window whose content is defined in XAML; the constructor only loads
 * that markup.
 */
using System.Windows;

namespace ZalroDex.Operation.Views.Reports
{
    /// <summary>
    ///     Interaction logic for LevelAccuracyReportingWindow.xaml
    /// </summary>
    public partial class LevelAccuracyReportingWindow : Window
    {
        public LevelAccuracyReportingWindow()
        {
            InitializeComponent();
        }
    }
}
