/*
 * Code-behind for a notices window whose base class comes from its XAML; the constructor only
 * loads that content.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Interaction logic for ImportantNoticesWindow.xaml
    /// </summary>
    public partial class ImportantNoticesWindow 
    {
        public ImportantNoticesWindow()
        {
            InitializeComponent();
        }
    }
}
