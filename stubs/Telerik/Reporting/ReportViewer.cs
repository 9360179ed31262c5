// Stand-in for the vendor's WPF report viewer (Telerik.ReportViewer.Wpf.ReportViewer). A report
// renderer is not rebuilt: the viewer keeps the ReportSource it is handed and draws nothing.
using System.Windows;
using System.Windows.Controls;
using Telerik.Reporting;

namespace Telerik.ReportViewer.Wpf
{
    public class ReportViewer : Control
    {
        public static readonly DependencyProperty ReportSourceProperty = DependencyProperty.Register(
            "ReportSource", typeof(ReportSource), typeof(ReportViewer), new PropertyMetadata(null));

        /// <summary>
        /// The report to show.
        /// </summary>
        public ReportSource ReportSource
        {
            get { return (ReportSource)GetValue(ReportSourceProperty); }
            set { SetValue(ReportSourceProperty, value); }
        }
    }
}
