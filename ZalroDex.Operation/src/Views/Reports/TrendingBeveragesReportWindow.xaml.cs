/*
 * Window code-behind that stores the current culture's currency symbol and loads its XAML layout.
 */
namespace ZalroDex.Operation.Views.Reports
{
    using System.Threading;
    using System.Windows;

    public partial class TrendingBeveragesReportWindow : Window
    {
        #region Instance Variables

        /// <summary>
        /// Static, so each new window overwrites the one value shared by all instances.
        /// </summary>
        private static string _currencySymbol;

        #endregion Instance Variables

        #region Constructor

        public TrendingBeveragesReportWindow()
        {
            _currencySymbol = Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencySymbol;
            this.InitializeComponent();
        }
        #endregion Constructor
    }
}
