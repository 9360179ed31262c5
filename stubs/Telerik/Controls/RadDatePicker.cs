// Stand-in for the vendor's date picker (Telerik.Windows.Controls.RadDatePicker): the WPF DatePicker
// (SelectedDate, DisplayDateStart, DisplayDateEnd).
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadDatePicker : DatePicker
    {
    }
}
