/*
 * Window code-behind that adds no logic; the constructor loads the XAML-defined window content.
 */
namespace ZalroDex.Operation.Views.Reports
{
    using System.Windows;

    /// <summary>
    /// Interaction logic for InventoryReportingWindow.xaml
    /// </summary>
    public partial class InventoryReportingWindow : Window
    {
        public InventoryReportingWindow()
        {
            this.InitializeComponent();
        }
    }
}
