using System.Windows;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Menu Design Schedules: the list, and New, Edit and Delete.
    /// </summary>
    public partial class MenuDesignScheduleListWindow : Window
    {
        public MenuDesignScheduleListWindow()
        {
            InitializeComponent();
        }
    }
}
