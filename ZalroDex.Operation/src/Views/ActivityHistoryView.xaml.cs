/*
 * Window code-behind that loads its markup, then places the window 10 device-independent units
 * from the screen's top.
 */
using System.Windows;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Interaction logic for ActivityHistoryWindow.
    /// </summary>
    public partial class ActivityHistoryWindow : Window
    {
        public ActivityHistoryWindow()
        {
            InitializeComponent();
            Top = 10;
        }
    }
}
