using System.Windows;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// The list of the store's report schedules.
    /// </summary>
    public partial class ScheduledReportListWindow : Window
    {
        public ScheduledReportListWindow()
        {
            InitializeComponent();
        }
    }
}
