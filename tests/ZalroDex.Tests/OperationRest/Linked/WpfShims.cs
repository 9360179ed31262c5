// Test doubles for the WPF, Telerik reporting and window types that the linked settings screens
// touch, so that their rules run on net10.0: message boxes record what they show, dialogs answer
// what the test sets, and the report window keeps the report it is handed.
using System;
using System.Collections.Generic;
using System.IO;

namespace System.Windows
{
    /// <summary>
    /// Only the text passed to Show is recorded. These enums just need the members the linked
    /// screens pass.
    /// </summary>
    public enum MessageBoxButton { OK, YesNo }

    public enum MessageBoxImage { Hand, Error, Exclamation, Warning, Information }

    public enum MessageBoxResult { OK, Yes, No }

    public class RoutedEventArgs : EventArgs
    {
        public object Source { get; set; }
    }

    public class FrameworkElement
    {
        public object DataContext { get; set; }
    }

    /// <summary>
    /// Shown is static and nothing here clears it, so each test must clear it before asserting on
    /// its contents.
    /// </summary>
    public static class MessageBox
    {
        public static readonly List<string> Shown = new List<string>();

        public static MessageBoxResult Show(string messageBoxText)
        {
            Shown.Add(messageBoxText);
            return MessageBoxResult.OK;
        }

        /// <summary>
        /// This overload answers Yes, so a yes/no confirmation shown this way always goes ahead.
        /// The one-argument form answers OK.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            Shown.Add(messageBoxText);
            return MessageBoxResult.Yes;
        }
    }

    /// <summary>
    /// A dialog: ShowDialog answers what <see cref="Answer"/> gives for the window.
    /// </summary>
    public class ShimWindow
    {
        /// <summary>
        /// Static and shared by every window type deriving from ShimWindow. Until a test replaces
        /// it, every dialog answers false, like a cancel. A test that sets it sees all windows and
        /// can tell them apart by type.
        /// </summary>
        public static Func<ShimWindow, bool?> Answer = w => false;

        public bool? DialogResult { get; set; }

        public bool? ShowDialog()
        {
            // DialogResult is stored before returning, so code that reads it after ShowDialog sees
            // the same answer.
            DialogResult = Answer(this);
            return DialogResult;
        }

        public void Show()
        {
            // Runs the same hook but discards its result and leaves DialogResult as it was.
            Answer(this);
        }
    }
}

namespace System.Windows.Controls
{
    public class TextBox
    {
        public string Text { get; set; }
    }
}

namespace System.Windows.Input
{
    public class Cursor
    {
    }

    public static class Cursors
    {
        public static readonly Cursor Wait = new Cursor();
    }

    public static class Mouse
    {
        public static Cursor OverrideCursor { get; set; }
    }
}

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Empty internal classes only declare the namespace, so the linked code's using directives for
    /// it compile.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Telerik.Windows.Controls.GridView
{
    internal static class NamespaceMarker
    {
    }
}

namespace Telerik.Reporting
{
    /// <summary>
    /// Items makes a report a tree: report, sections, then items such as picture boxes.
    /// </summary>
    public class ReportItemBase
    {
        public List<ReportItemBase> Items { get; } = new List<ReportItemBase>();
    }

    public class Report : ReportItemBase
    {
        public object DataSource { get; set; }
    }

    public class PictureBox : ReportItemBase
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }

    public class ObjectDataSource
    {
        public object DataSource { get; set; }
    }

    public class InstanceReportSource
    {
        public Report ReportDocument { get; set; }
    }

    public class ReportViewer
    {
        public InstanceReportSource ReportSource { get; set; }
    }
}

namespace Telerik.Reporting.XmlSerialization
{
    /// <summary>
    /// Reads a report definition: a report with one section holding a logo picture box.
    /// </summary>
    public class ReportXmlSerializer
    {
        /// <summary>
        /// The definition text is read to the end and ignored. Every call builds a new report with
        /// one section holding a picture box named "pbStoreLogo", so code that looks up the logo by
        /// that name finds it two levels down.
        /// </summary>
        public object Deserialize(TextReader reader)
        {
            reader.ReadToEnd();
            var section = new ReportItemBase();
            section.Items.Add(new PictureBox { Name = "pbStoreLogo" });
            var report = new Report();
            report.Items.Add(section);
            return report;
        }
    }
}

namespace ZalroDex.Services.Services
{
    internal static class NamespaceMarker
    {
    }
}

namespace ZalroDex.Operation.Models
{
    internal static class NamespaceMarker
    {
    }
}

namespace ZalroDex.Operation.Utilities
{
    public class S3FileUpload
    {
        /// <summary>
        /// Always an empty list, whatever bucket is named.
        /// </summary>
        public List<string> GetBucketFileList(string bucket) => new List<string>();

        /// <summary>
        /// Nothing is read or sent and fileName is ignored. The returned address is built only from
        /// the bucket and object id.
        /// </summary>
        public string UploadFile(string fileName, string bucketName, string objectId) => "https://s3.example/" + bucketName + "/" + objectId;
    }

    public static class ClipboardHelper
    {
        /// <summary>
        /// Keeps the last text copied. The html argument is discarded.
        /// </summary>
        public static string Text;

        public static void CopyToClipboard(string text, string html) => Text = text;
    }
}

namespace ZalroDex.Operation.Controls
{
    /// <summary>
    /// A test's Answer can set SelectedTemplate on the window before returning true, the same way
    /// the other selection windows expose their Selected property.
    /// </summary>
    public class SelectMenuTemplateWindow : System.Windows.ShimWindow
    {
        public System.Collections.ObjectModel.ObservableCollection<ZalroDex.Common.Models.MenuSettings> MenuTemplates { get; set; }
        public ZalroDex.Common.Models.MenuSettings SelectedTemplate { get; set; }
    }

    public class SelectMenuDesignWindow : System.Windows.ShimWindow
    {
        public System.Collections.ObjectModel.ObservableCollection<ZalroDex.Common.Models.MenuDesign> MenuDesigns { get; set; }
        public ZalroDex.Common.Models.MenuDesign SelectedDesign { get; set; }
    }

    public class SelectMenuBackgroundWindow : System.Windows.ShimWindow
    {
        public System.Collections.ObjectModel.ObservableCollection<string> MenuBackgrounds { get; set; }
        public string SelectedBackground { get; set; }
    }

    public class SelectEventPricingTemplateWindow : System.Windows.ShimWindow
    {
        public System.Collections.ObjectModel.ObservableCollection<ZalroDex.Common.Models.EventPricingTemplate> EventPricingTemplates { get; set; }
        public ZalroDex.Common.Models.EventPricingTemplate SelectedTemplate { get; set; }
    }

    /// <summary>
    /// AnyImage and imageFileName let a test's Answer act as the user choosing a file before the
    /// dialog returns.
    /// </summary>
    public class UploadImageControl : System.Windows.ShimWindow
    {
        public bool AnyImage { get; set; }
        public System.Windows.Controls.TextBox imageFileName { get; } = new System.Windows.Controls.TextBox();
    }

    public class MenuDesignNameWindow : System.Windows.ShimWindow
    {
        public System.Windows.Controls.TextBox menuDesignName { get; } = new System.Windows.Controls.TextBox();
    }

    public class SpotifyAuthorizationWindow : System.Windows.ShimWindow
    {
        /// <summary>
        /// The authorization address is accepted and dropped.
        /// </summary>
        public SpotifyAuthorizationWindow(Uri authorizationUri)
        {
        }
    }

    public class SelectedEntityControl
    {
        public string EntityId { get; set; }
    }
}

namespace ZalroDex.Operation.Views
{
    public class GlasswareGalleryWindow : System.Windows.ShimWindow
    {
    }

    public class OptionalPricesWindow : System.Windows.ShimWindow
    {
    }

    public class PrintedMenuListWindow : System.Windows.ShimWindow
    {
    }

    public class EventAssociatedBeveragesWindow : System.Windows.ShimWindow
    {
    }

    public class EventInstanceWindow : System.Windows.ShimWindow
    {
    }

    public class SendNoticeWindow : System.Windows.ShimWindow
    {
    }

    public class MenuWindow : System.Windows.ShimWindow
    {
    }

    public class MultiItemListWindow : System.Windows.ShimWindow
    {
    }

    public class EvaluatePricingFormulaWindow : System.Windows.ShimWindow
    {
    }

    public class UserEditPricingFormulaWindow : System.Windows.ShimWindow
    {
    }

    public class UserWindow : System.Windows.ShimWindow
    {
        /// <summary>
        /// Created with the window, so Answer can fill NewUser.EntityId without creating the
        /// control.
        /// </summary>
        public ZalroDex.Operation.Controls.SelectedEntityControl NewUser { get; } = new ZalroDex.Operation.Controls.SelectedEntityControl();
    }

    public class BeverageListWindow : System.Windows.ShimWindow
    {
        public ZalroDex.Common.Models.MenuItem SelectedMenuItem { get; set; }
    }
}

namespace ZalroDex.Operation.Views.Reports
{
    public class DisplayReportWindow : System.Windows.ShimWindow
    {
        /// <summary>
        /// Created with the window, so code can assign ReportViewer1.ReportSource straight away. A
        /// test's Answer can read the report there while the window is being shown.
        /// </summary>
        public Telerik.Reporting.ReportViewer ReportViewer1 { get; } = new Telerik.Reporting.ReportViewer();
    }
}
