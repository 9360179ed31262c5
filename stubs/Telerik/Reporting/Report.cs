// Stand-in for the vendor's report model (Telerik.Reporting: Report, ReportItemBase, ReportSection,
// PictureBox, TextBox, ObjectDataSource, ReportSource, InstanceReportSource): the item tree of a
// report definition and the data handed to it. Rendering is the viewer's job and is not rebuilt.
using System.Collections.ObjectModel;

namespace Telerik.Reporting
{
    /// <summary>
    /// An item of a report definition, holding its child items.
    /// </summary>
    public abstract class ReportItemBase
    {
        public string Name { get; set; }

        public Collection<ReportItemBase> Items { get; } = new Collection<ReportItemBase>();
    }

    /// <summary>
    /// A section of a report, or any other item that only holds items.
    /// </summary>
    public class ReportSection : ReportItemBase
    {
    }

    /// <summary>
    /// A picture; Value is its URL, path or expression.
    /// </summary>
    public class PictureBox : ReportItemBase
    {
        public object Value { get; set; }
    }

    /// <summary>
    /// A text; Value is the text or a field expression.
    /// </summary>
    public class TextBox : ReportItemBase
    {
        public string Value { get; set; }
    }

    /// <summary>
    /// Hands an object (a list of items) to a report as its data.
    /// </summary>
    public class ObjectDataSource
    {
        public object DataSource { get; set; }
    }

    /// <summary>
    /// A report definition: its sections in Items and its data source.
    /// </summary>
    public class Report : ReportItemBase
    {
        public object DataSource { get; set; }
    }

    /// <summary>
    /// What a report viewer shows.
    /// </summary>
    public abstract class ReportSource
    {
    }

    /// <summary>
    /// A report handed to the viewer as an object.
    /// </summary>
    public class InstanceReportSource : ReportSource
    {
        public Report ReportDocument { get; set; }
    }
}
