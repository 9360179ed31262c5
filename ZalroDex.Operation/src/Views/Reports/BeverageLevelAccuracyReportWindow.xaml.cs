/*
 * Report window code-behind that only loads its XAML-declared layout in the constructor.
 */
namespace ZalroDex.Operation.Views.Reports
{
    using ZalroDex.Operation.Models;

    using ExportUIElement;

    using System.Windows;

    using Telerik.Charting;
    using Telerik.Windows.Controls.ChartView;

    public partial class BeverageLevelAccuracyReportWindow
    {
        #region Initialization

        public BeverageLevelAccuracyReportWindow()
        {
            this.InitializeComponent();
        }

        #endregion Initialization
    }
}
