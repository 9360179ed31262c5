using Telerik.Windows.Controls;

namespace ZalroDex.Operation.Views;

public partial class KegDepositsWindow
{
    public KegDepositsWindow()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Only turns a second click on a sorted column back to unsorted; otherwise the grid sorts
    /// itself, since the event is never cancelled.
    /// </summary>
    private void Grids_OnSorting(object sender, GridViewSortingEventArgs e)
    {
        //first of all update the sorting state of the column to reflect your changes (this is convenient as even if no custom sorting is
        //implemented, the UI of the RadGridView will be updated to represent the changes).
        if (e.OldSortingState == SortingState.Ascending || e.OldSortingState == SortingState.Descending)
        {
            {
                e.NewSortingState = SortingState.None;
            }
        }
    }
}
