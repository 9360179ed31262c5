using System.Windows;
using Telerik.Windows.Controls;
using ZalroDex.Operation.Controls;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Interaction logic for SearchHistoryWindow.xaml
    /// </summary>
    public partial class SearchHistoryWindow 
    {
        public SearchHistoryWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Any column already sorted either way goes back to unsorted on the next click. From None,
        /// the grid's own next state is kept.
        /// </summary>
        private void Grids_OnSorting(object sender, GridViewSortingEventArgs e)
        {
            if (e.OldSortingState == SortingState.Descending || e.OldSortingState == SortingState.Ascending)
            {
                e.NewSortingState = SortingState.None;   
            }
        }
    }
}
