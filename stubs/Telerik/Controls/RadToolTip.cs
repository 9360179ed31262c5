// Stand-in for the vendor's tool tip (Telerik.Windows.Controls.RadToolTip): the WPF ToolTip
// (Content, ContentTemplate, IsOpen, Placement, PlacementTarget, HorizontalOffset, VerticalOffset).
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadToolTip : ToolTip
    {
    }
}
