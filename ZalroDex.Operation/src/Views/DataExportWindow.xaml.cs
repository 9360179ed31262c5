/*
 * Loads the window's XAML layout, then pins the window to the top-left corner.
 */
using System.Windows;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Interaction logic for DataExportWindow.xaml
    /// </summary>
    public partial class DataExportWindow : Window
    {
        public DataExportWindow()
        {
            InitializeComponent();

            // These are set after InitializeComponent, so they override any position given in
            // XAML.
            Top = 0;
            Left = 0;
        }
    }
}
