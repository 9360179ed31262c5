/*
 * Code-behind that only calls InitializeComponent, so all of the window's behaviour lives in its
 * XAML.
 */
using System.Windows;
using ZalroDex.Operation.ViewModels;

namespace ZalroDex.Operation.Views.RegionalReports
{
    /// <summary>
    /// Interaction logic for LevelAccuracyReportingWindow.xaml
    /// </summary>
    public partial class LevelAccuracyReportingWindow
    {
        public LevelAccuracyReportingWindow()
        {
            InitializeComponent();
        }
    }
}
