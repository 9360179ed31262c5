using Telerik.Reporting;

namespace ZalroDex.Operations.ReportDefinitions
{
    /// <summary>
    /// The level accuracy report: the bar's logo, the dates it covers and one row per pour size of
    /// each keg. Its view models hand it the rows, the logo's URL and the date range text.
    /// </summary>
    public class LevelAccuracyReportDefinition : Report
    {
        internal ObjectDataSource objectDataSource = new ObjectDataSource();
        internal PictureBox pictureBox1 = new PictureBox { Name = "pictureBox1" };
        internal TextBox reportRange = new TextBox { Name = "reportRange" };

        public LevelAccuracyReportDefinition()
        {
            Name = "LevelAccuracyReport";
            DataSource = objectDataSource;

            var pageHeader = new ReportSection { Name = "pageHeader" };
            pageHeader.Items.Add(pictureBox1);
            pageHeader.Items.Add(new TextBox { Name = "title", Value = "Level Accuracy" });
            pageHeader.Items.Add(reportRange);
            Items.Add(pageHeader);

            var detail = new ReportSection { Name = "detail" };
            foreach (var field in new[] { "BeverageName", "TapId", "DatePutOn", "DatePulledOff", "KegSize", "ActualOzConsumed", "DisplayName", "DisplaySize", "ActualSize", "Count" })
            {
                detail.Items.Add(new TextBox { Name = field, Value = "= Fields." + field });
            }
            Items.Add(detail);
        }
    }
}
