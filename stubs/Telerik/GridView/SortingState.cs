// Stand-in for the Telerik grid's sort state (Telerik.Windows.Controls.SortingState).
namespace Telerik.Windows.Controls
{
    /// <summary>
    /// The sort state of a grid column, as read and set by the views' Sorting handlers.
    /// </summary>
    public enum SortingState
    {
        None,
        Ascending,
        Descending
    }
}
