/*
 * Window code-behind whose constructor does nothing but build the layout declared in its XAML.
 */
namespace ZalroDex.Operation.Views.Reports
{
    using System.Windows;

    /// <summary>
    /// Interaction logic for InventoryMovementReportingWindow.xaml
    /// </summary>
    public partial class InventoryMovementReportingWindow : Window
    {
        public InventoryMovementReportingWindow()
        {
            this.InitializeComponent();
        }
    }
}
