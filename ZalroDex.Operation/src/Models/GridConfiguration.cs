using System.Collections.Generic;

namespace ZalroDex.Operation.Models
{
    /// <summary>
    /// The saved column layout of one configurable grid (written with XmlSerializer).
    /// </summary>
    public class GridConfiguration
    {
        public List<ColumnConfiguraration> ColumnsConfiguration { get; set; }
    }

    /// <summary>
    /// One column's saved place and visibility, matched on the column header.
    /// </summary>
    public class ColumnConfiguraration
    {
        public string ColumnName { get; set; }
        public int DisplayIndex { get; set; }
        public bool Visible { get; set; }
    }
}
