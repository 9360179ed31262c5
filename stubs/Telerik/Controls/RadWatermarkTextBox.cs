// Stand-in for the vendor's watermark text box (Telerik.Windows.Controls.RadWatermarkTextBox): a WPF
// TextBox whose CurrentText is the text typed so far.
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadWatermarkTextBox : TextBox
    {
        /// <summary>
        /// The text as typed (the same as Text).
        /// </summary>
        public string CurrentText
        {
            get { return Text; }
        }
    }
}
