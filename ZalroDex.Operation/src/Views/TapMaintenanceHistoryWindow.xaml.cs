/*
 * Builds the window from XAML and makes its grid sorting toggle off: a click on a column already
 * sorted in either direction clears the sort.
 */
using System.Windows;
using System.Windows.Controls;
using ZalroDex.Operation.ViewModels;
using Telerik.Windows.Controls;

namespace ZalroDex.Operation.Views
{
    public partial class TapMaintenanceHistoryWindow : Window 
    {
        public TapMaintenanceHistoryWindow()
        {
            InitializeComponent();
        }

        private void Grids_OnSorting(object sender, GridViewSortingEventArgs e)
        {
            // Setting None here replaces the direction the grid would otherwise move to next.
            if (e.OldSortingState == SortingState.Descending || e.OldSortingState == SortingState.Ascending)
            {
                e.NewSortingState = SortingState.None;
            }
        }
    }
}
