// Stand-in for the vendor's report definition reader (Telerik.Reporting.XmlSerialization): reads the
// item tree of a stored report definition by element names. Each element's "Items" child holds its
// items; PictureBox and TextBox elements become those items (Name, Value attributes), any other
// item element a ReportSection; other elements and attributes are not read.
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Telerik.Reporting.XmlSerialization
{
    public class ReportXmlSerializer
    {
        /// <summary>
        /// The report stored in the XML text.
        /// </summary>
        public Report Deserialize(TextReader reader)
        {
            var root = XDocument.Load(reader).Root;
            var report = new Report();
            Read(root, report);
            return report;
        }

        private static void Read(XElement element, ReportItemBase item)
        {
            item.Name = (string)element.Attribute("Name");
            foreach (var itemsElement in element.Elements().Where(e => e.Name.LocalName == "Items"))
            {
                foreach (var childElement in itemsElement.Elements())
                {
                    ReportItemBase child;
                    switch (childElement.Name.LocalName)
                    {
                        case "PictureBox":
                            child = new PictureBox { Value = (string)childElement.Attribute("Value") };
                            break;
                        case "TextBox":
                            child = new TextBox { Value = (string)childElement.Attribute("Value") };
                            break;
                        default:
                            child = new ReportSection();
                            break;
                    }
                    Read(childElement, child);
                    item.Items.Add(child);
                }
            }
        }
    }
}
