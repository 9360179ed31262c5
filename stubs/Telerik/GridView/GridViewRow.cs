// Stand-in for the Telerik grid row (Telerik.Windows.Controls.GridView.GridViewRow): the row
// container RadGridView generates; Item comes from DataGridRow.
using System.Windows.Controls;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// A row of <see cref="RadGridView"/>; its Item is the row's data item.
    /// </summary>
    public class GridViewRow : DataGridRow
    {
    }
}
