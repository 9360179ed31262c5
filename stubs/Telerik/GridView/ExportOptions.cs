// Stand-in for the Telerik grid's export options (GridViewExportOptions, GridViewPdfExportOptions,
// ExportFormat) as ConfigurableRadGridView sets them.
using Telerik.Windows.Documents.Model;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Output format of <see cref="RadGridView.Export"/>.
    /// </summary>
    public enum ExportFormat
    {
        Csv
    }

    /// <summary>
    /// Options of <see cref="RadGridView.Export"/>. The grid has no footers or groups, so the footer
    /// flags change nothing.
    /// </summary>
    public class GridViewExportOptions
    {
        public ExportFormat Format { get; set; }

        public bool ShowColumnHeaders { get; set; }

        public bool ShowColumnFooters { get; set; }

        public bool ShowGroupFooters { get; set; }
    }

    /// <summary>
    /// Options of <see cref="RadGridView.ExportToPdf"/>.
    /// </summary>
    public class GridViewPdfExportOptions : GridViewExportOptions
    {
        public PageOrientation PageOrientation { get; set; }
    }
}

namespace Telerik.Windows.Documents.Model
{
    /// <summary>
    /// Page orientation of the PDF export.
    /// </summary>
    public enum PageOrientation
    {
        Portrait,
        Landscape
    }
}
