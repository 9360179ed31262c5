/*
 * Window code-behind that does nothing beyond loading its XAML-defined content in the constructor.
 */
using System.Windows;
using Telerik.Reporting;
using ZalroDex.Operation.ViewModels;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Interaction logic for ReportSelectorWindow.
    /// </summary>
    public partial class ReportSelectorWindow : Window
    {

        public ReportSelectorWindow()
        {
            InitializeComponent();
        }
    }
}
