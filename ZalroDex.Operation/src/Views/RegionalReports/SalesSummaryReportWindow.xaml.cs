/*
 * Report window code-behind that stores the current thread culture's currency symbol in a
 * per-instance read-only field, then loads its markup through InitializeComponent.
 */
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace ZalroDex.Operation.Views.RegionalReports
{
    /// <summary>
    /// Interaction logic for SalesSummaryReportWindow.xaml
    /// </summary>
    public partial class SalesSummaryReportWindow : Window
    {
        /// <summary>
        /// Read-only and per instance, so it keeps the culture in effect when this window was
        /// constructed, even if the thread culture changes later.
        /// </summary>
        private readonly string _currencySymbol;

        public SalesSummaryReportWindow()
        {
            _currencySymbol = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencySymbol;

            InitializeComponent();
        }
    }
}
