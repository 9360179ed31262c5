/*
 * Code-behind for a report window; the constructor only loads the XAML, and no behaviour is added
 * in code.
 */
using System.Windows;
using static ZalroDex.Common.Constants;
using ZalroDex.Operation.ViewModels;

namespace ZalroDex.Operation.Views.RegionalReports
{
    /// <summary>
    /// Interaction logic for DisplayReportWindow.xaml
    /// </summary>
    public partial class DisplayReportWindow 
    {
        public DisplayReportWindow()
        {
            InitializeComponent();
        }
    }
}
