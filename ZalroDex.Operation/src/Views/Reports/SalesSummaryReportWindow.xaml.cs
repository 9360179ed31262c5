/*
 * Report window code-behind that records the current thread culture's currency symbol and then
 * loads its XAML layout.
 */
namespace ZalroDex.Operation.Views.Reports
{
    using ZalroDex.Operation.Models;

    using ExportUIElement;

    using System.Threading;
    using System.Windows;

    using Telerik.Windows.Controls.ChartView;

    public partial class SalesSummaryReportWindow
    {
        #region Instance Variables
        private readonly string _currencySymbol;
        #endregion Instance Variables
        #region Initialization

        public SalesSummaryReportWindow()
        {
            // Captured before InitializeComponent, so it reflects the culture active when the
            // window is created, for example "$" for en-US.
            this._currencySymbol = Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencySymbol;
            this.InitializeComponent();
        }

        #endregion Initialization

    }
}
