/*
 * Builds the window from XAML and changes the grid sorting so that a click on a column that is
 * already sorted clears its sort.
 */
using System.Windows;
using System.Windows.Controls;
using ZalroDex.Operation.ViewModels;
using Telerik.Windows.Controls;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Interaction logic for OrderHistoryWindow.xaml
    /// </summary>
    public partial class OrderHistoryWindow : Window
    {
        public OrderHistoryWindow()
        {
            InitializeComponent();
        }

        private void Grids_OnSorting(object sender, GridViewSortingEventArgs e)
        {
            // Only the two sorted states are overridden; a click on an unsorted column keeps
            // whatever new state the grid proposes.
            if (e.OldSortingState == SortingState.Descending || e.OldSortingState == SortingState.Ascending)
            {
                e.NewSortingState = SortingState.None;
            }
        }
    }
}
