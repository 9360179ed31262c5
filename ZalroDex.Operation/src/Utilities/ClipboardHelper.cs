using System.Text;
using System.Windows;

namespace ZalroDex.Operation.Utilities
{
    /// <summary>
    /// Puts text on the clipboard together with an HTML version of it, so that plain editors
    /// paste the text and rich editors (mail, documents) paste the HTML.
    /// </summary>
    public static class ClipboardHelper
    {
        private const string HeaderFormat = "Version:0.9\r\nStartHTML:{0:D10}\r\nEndHTML:{1:D10}\r\nStartFragment:{2:D10}\r\nEndFragment:{3:D10}\r\n";
        private const string HtmlStart = "<html><body><!--StartFragment-->";
        private const string HtmlEnd = "<!--EndFragment--></body></html>";

        public static void CopyToClipboard(string text, string html)
        {
            var dataObject = new DataObject();
            dataObject.SetData(DataFormats.Html, ToClipboardHtml(html));
            dataObject.SetData(DataFormats.Text, text);
            dataObject.SetData(DataFormats.UnicodeText, text);
            Clipboard.SetDataObject(dataObject, true);
        }

        /// <summary>
        /// The clipboard's HTML format: a header giving the UTF-8 byte offsets of the document and
        /// of the fragment inside it, then the document.
        /// </summary>
        private static string ToClipboardHtml(string fragment)
        {
            var headerLength = string.Format(HeaderFormat, 0, 0, 0, 0).Length;
            var startFragment = headerLength + Encoding.UTF8.GetByteCount(HtmlStart);
            var endFragment = startFragment + Encoding.UTF8.GetByteCount(fragment);
            var endHtml = endFragment + Encoding.UTF8.GetByteCount(HtmlEnd);
            return string.Format(HeaderFormat, headerLength, endHtml, startFragment, endFragment) + HtmlStart + fragment + HtmlEnd;
        }
    }
}
