// Stand-in for the Telerik grid's exporters: reads the grid's visible columns and rows and writes
// them as CSV, or as text lines on the pages of a small PDF document (no styling).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Windows.Data;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Turns the grid into a table of strings and writes it as CSV or as a minimal PDF. GetTable
    /// takes the visible columns by DisplayIndex and skips the new-item placeholder row. It reads
    /// each cell by walking the column binding's dotted path with reflection and formats the value
    /// through the binding's StringFormat; a missing member or a null value gives an empty cell.
    /// WriteCsv writes UTF-8 with a byte-order mark, quotes fields that hold commas, quotes or line
    /// breaks, and leaves the stream open. WritePdf places rows in equal column slots, cuts text to
    /// fit, and builds every object and the byte-offset cross-reference table itself in Latin-1.
    /// </summary>
    internal static class GridViewExport
    {
        /// <summary>
        /// The header row (when asked for) and one row of cell texts per item, for the visible
        /// columns in display order.
        /// </summary>
        internal static List<string[]> GetTable(DataGrid grid, bool showHeaders)
        {
            var columns = grid.Columns.Where(c => c.Visibility == System.Windows.Visibility.Visible)
                .OrderBy(c => c.DisplayIndex).ToList();
            var table = new List<string[]>();
            if (showHeaders)
                table.Add(columns.Select(c => Convert.ToString(c.Header, CultureInfo.CurrentCulture) ?? "").ToArray());
            foreach (var item in grid.Items.Cast<object>().Where(i => i != CollectionView.NewItemPlaceholder))
                table.Add(columns.Select(c => GetCellText(c, item)).ToArray());
            return table;
        }

        private static string GetCellText(DataGridColumn column, object item)
        {
            var binding = (column as DataGridBoundColumn)?.Binding as Binding;
            var path = binding?.Path?.Path ?? column.SortMemberPath;
            if (string.IsNullOrEmpty(path)) return "";
            object value = item;
            foreach (var name in path.Split('.'))
            {
                if (value == null) break;
                var property = value.GetType().GetProperty(name);
                value = property?.GetValue(value, null);
            }
            if (value == null) return "";
            if (!string.IsNullOrEmpty(binding?.StringFormat))
            {
                var format = binding.StringFormat.Contains("{") ? binding.StringFormat : "{0:" + binding.StringFormat + "}";
                return string.Format(CultureInfo.CurrentCulture, format, value);
            }
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        internal static void WriteCsv(Stream stream, List<string[]> table)
        {
            using (var writer = new StreamWriter(stream, new UTF8Encoding(true), 4096, true))
            {
                foreach (var row in table)
                    writer.WriteLine(string.Join(",", row.Select(Quote)));
            }
        }

        private static string Quote(string text)
        {
            if (text.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0) return text;
            return "\"" + text.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Writes a PDF (Helvetica 9 pt): each row is a line, each cell starts at its column's slot and
        /// is cut to the slot's width; rows flow onto as many pages as needed.
        /// </summary>
        internal static void WritePdf(Stream stream, List<string[]> table, bool landscape)
        {
            const double margin = 36, fontSize = 9, leading = 11;
            double width = landscape ? 842 : 595, height = landscape ? 595 : 842;
            int columnCount = Math.Max(1, table.Count == 0 ? 1 : table.Max(r => r.Length));
            double slot = (width - 2 * margin) / columnCount;
            int maxChars = Math.Max(1, (int)(slot / (fontSize * 0.5)) - 1);
            int linesPerPage = (int)((height - 2 * margin) / leading);

            var pages = new List<string>();
            for (int start = 0; start < Math.Max(1, table.Count); start += linesPerPage)
            {
                var content = new StringBuilder();
                content.Append("BT /F1 ").Append(fontSize.ToString(CultureInfo.InvariantCulture)).Append(" Tf\n");
                var rows = table.Skip(start).Take(linesPerPage).ToList();
                for (int line = 0; line < rows.Count; line++)
                {
                    double y = height - margin - fontSize - line * leading;
                    for (int col = 0; col < rows[line].Length; col++)
                    {
                        var text = rows[line][col];
                        if (text.Length > maxChars) text = text.Substring(0, maxChars);
                        content.AppendFormat(CultureInfo.InvariantCulture, "1 0 0 1 {0:0.##} {1:0.##} Tm ({2}) Tj\n",
                            margin + col * slot, y, EscapePdf(text));
                    }
                }
                content.Append("ET\n");
                pages.Add(content.ToString());
            }

            var latin1 = Encoding.GetEncoding(28591);
            var objects = new List<string>
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [" + string.Join(" ", pages.Select((p, i) => (4 + 2 * i) + " 0 R")) + "] /Count " + pages.Count + " >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>"
            };
            for (int i = 0; i < pages.Count; i++)
            {
                objects.Add(string.Format(CultureInfo.InvariantCulture,
                    "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {0} {1}] /Resources << /Font << /F1 3 0 R >> >> /Contents {2} 0 R >>",
                    width, height, 5 + 2 * i));
                objects.Add("<< /Length " + latin1.GetByteCount(pages[i]) + " >>\nstream\n" + pages[i] + "endstream");
            }

            var output = new MemoryStream();
            var offsets = new List<long>();
            Action<string> write = s => { var bytes = latin1.GetBytes(s); output.Write(bytes, 0, bytes.Length); };
            write("%PDF-1.4\n");
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(output.Position);
                write((i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
            }
            long xref = output.Position;
            var trailer = new StringBuilder();
            trailer.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (var offset in offsets)
                trailer.Append(offset.ToString("D10", CultureInfo.InvariantCulture)).Append(" 00000 n \n");
            trailer.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n")
                .Append(xref).Append("\n%%EOF\n");
            write(trailer.ToString());
            output.WriteTo(stream);
        }

        private static string EscapePdf(string text)
        {
            var builder = new StringBuilder();
            foreach (var c in text)
            {
                if (c == '(' || c == ')' || c == '\\') builder.Append('\\').Append(c);
                else if (c < 32) builder.Append(' ');
                else builder.Append(c > 255 ? '?' : c);
            }
            return builder.ToString();
        }
    }
}
