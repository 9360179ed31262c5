/*
 * Code-behind for a reporting window; the constructor loads the XAML, and nothing else runs in
 * code.
 */
using System.Windows;
using ZalroDex.Common.Models;
using ZalroDex.Operation.ViewModels;

namespace ZalroDex.Operation.Views.RegionalReports
{
    /// <summary>
    /// Interaction logic for LocationReportingWindow.xaml
    /// </summary>
    public partial class LocationReportingWindow 
    {
        public LocationReportingWindow()
        {
            InitializeComponent();
        }
    }
}
