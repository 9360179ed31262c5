// Test doubles for the WPF and Telerik types that the linked screens touch, so that their rules
// run on net10.0: message boxes answer what the test sets, dialogs return what the test sets,
// and the grid sort arguments carry what a header click would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace System.Windows
{
    /// <summary>
    /// Only the answers the shim message box can return exist here, so `Answer` can be set to any
    /// one of them and `Show` returns it unchanged.
    /// </summary>
    public enum MessageBoxButton { OK, YesNo }

    public enum MessageBoxImage { Hand, Error, Exclamation, Question, Warning }

    public enum MessageBoxResult { OK, Yes, No }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class DependencyPropertyChangedEventArgs : EventArgs
    {
    }

    public delegate void DependencyPropertyChangedEventHandler(object sender, DependencyPropertyChangedEventArgs e);

    /// <summary>
    /// Stands in for the WPF message box without opening a window. It records the text of each call
    /// and returns the value held in `Answer`.
    /// </summary>
    public static class MessageBox
    {
        /// <summary>
        /// What every message box answers.
        /// </summary>
        public static MessageBoxResult Answer = MessageBoxResult.Yes;

        /// <summary>
        /// Texts are kept in the order the calls were made. A test checks for a message with
        /// `Contains` or by position.
        /// </summary>
        public static readonly List<string> Shown = new List<string>();

        /// <summary>
        /// Caption, button set and icon are ignored. The same `Answer` comes back whatever buttons
        /// were asked for, so with the default of `Yes` every confirmation goes ahead and an
        /// OK-only box also gets `Yes`.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            // The text is recorded before the answer is returned, so a message counts as shown
            // even when the caller then acts on `No`.
            Shown.Add(messageBoxText);
            return Answer;
        }
    }
}

namespace System.Windows.Input
{
    public class Cursor
    {
    }

    public static class Cursors
    {
        /// <summary>
        /// `Wait` is one shared instance. Code that sets `OverrideCursor` to it and later compares
        /// against `Cursors.Wait` by reference therefore matches.
        /// </summary>
        public static readonly Cursor Wait = new Cursor();
    }

    public static class Mouse
    {
        /// <summary>
        /// A plain static property that is never reset here. A screen that sets the wait cursor and
        /// clears it again only leaves the last value for a test to read.
        /// </summary>
        public static Cursor OverrideCursor { get; set; }
    }

    public enum Key { None, Return }

    /// <summary>
    /// Both members are settable, so a test can build the arguments for a key press and then read
    /// `Handled` after calling the handler.
    /// </summary>
    public class KeyEventArgs : EventArgs
    {
        public Key Key { get; set; }

        public bool Handled { get; set; }
    }
}

namespace System.Windows.Media.Animation
{
    /// <summary>
    /// Empty on purpose. It only declares the namespace, so a using directive for it in the
    /// screens' code compiles.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace System.Runtime.Remoting
{
    /// <summary>
    /// Declares the namespace so a using directive for it compiles. The class has no members.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace System.Windows.Controls
{
    /// <summary>
    /// Offers only the `Click` event for screens to subscribe to. This button has no layout and no
    /// other state.
    /// </summary>
    public class Button
    {
        public event RoutedEventHandler Click;
    }

    public class TextBox
    {
        public string Text { get; set; }
    }

    public class TextChangedEventArgs : EventArgs
    {
    }
}

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// A dialog the screens open: records itself and returns what <see cref="User"/> answers.
    /// </summary>
    public class ShimDialog
    {
        /// <summary>
        /// Decides the result of every `ShowDialog` call, including those of all window subclasses.
        /// The default `false` acts like the user cancelling. A test can replace it with a lambda
        /// that checks the dialog's type (`w is DistributorWindow`) or does the user's work on a
        /// view model before returning `true`.
        /// </summary>
        public static Func<ShimDialog, bool?> User = w => false;

        /// <summary>
        /// Collects every dialog opened, in order, across all tests in the process. Tests therefore
        /// look only at `Opened.Last()`.
        /// </summary>
        public static readonly List<ShimDialog> Opened = new List<ShimDialog>();

        public bool? ShowDialog()
        {
            // The dialog is recorded before `User` runs, so it counts as opened even if the lambda
            // throws.
            Opened.Add(this);
            return User(this);
        }
    }

    /// <summary>
    /// Each window class here adds nothing but its own type, which is what lets a test tell which
    /// dialog a screen opened.
    /// </summary>
    public class TapMaintenanceWindow : ShimDialog { }

    public class DistributorWindow : ShimDialog { }

    public class OrderHistoryWindow : ShimDialog { }

    public class AddOrderPlaceholderWindow : ShimDialog { }

    public class AddKegToQueueWindow : ShimDialog { }

    public class ScheduledReportWindow : ShimDialog { }

    public class AddBottleToQueueWindow : ShimDialog { }

    public class OrderDetailWindow : ShimDialog { }

    /// <summary>
    /// The parts of PutKegOnWindow that its XAML would generate.
    /// </summary>
    public partial class PutKegOnWindow
    {
        /// <summary>
        /// Starts with a TextBox whose `Text` is null.
        /// </summary>
        private readonly System.Windows.Controls.TextBox txtCloseWindow = new System.Windows.Controls.TextBox();

        public double Top { get; set; }

        public bool? DialogResult { get; set; }

        /// <summary>
        /// Does nothing, so `new PutKegOnWindow()` loads no XAML and a test can construct the
        /// window directly.
        /// </summary>
        private void InitializeComponent()
        {
        }
    }
}

namespace System.ComponentModel
{
    public static class DesignerProperties
    {
        /// <summary>
        /// Always false, so code guarded by a design-mode check takes its running path.
        /// </summary>
        public static bool GetIsInDesignMode(object element) => false;
    }
}

namespace Microsoft.Win32
{
    public class SaveFileDialog
    {
        public string DefaultExt { get; set; }
        public string Filter { get; set; }
        public int FilterIndex { get; set; }
        /// <summary>
        /// Always reports a cancelled save. `OpenFile`, which throws, is only reached by a caller
        /// that ignores this result.
        /// </summary>
        public bool? ShowDialog() => false;
        public System.IO.Stream OpenFile() => throw new NotSupportedException();
    }
}

namespace ZalroDex.Operation.Utilities
{
    public static class VisualTree
    {
        /// <summary>
        /// The shim grid has no visual tree, so no export buttons are found.
        /// </summary>
        public static T GetNamedDecendent<T>(object obj, string name) where T : class => null;
    }
}

namespace Telerik.Windows.Documents.Model
{
    public enum PageOrientation { Portrait, Landscape }
}

namespace Telerik.Windows.Controls.GridView
{
    internal static class NamespaceMarker
    {
    }
}

namespace Telerik.Windows.Controls
{
    public enum SortingState { None, Ascending, Descending }

    public enum ExportFormat { Csv }

    public class GridViewExportOptions
    {
        public ExportFormat Format { get; set; }
        public bool ShowColumnHeaders { get; set; }
        public bool ShowColumnFooters { get; set; }
        public bool ShowGroupFooters { get; set; }
    }

    public class GridViewPdfExportOptions : GridViewExportOptions
    {
        public Telerik.Windows.Documents.Model.PageOrientation PageOrientation { get; set; }
    }

    public class GridViewColumn
    {
        public string UniqueName { get; set; }
        public object Header { get; set; }
        public int DisplayIndex { get; set; }
        /// <summary>
        /// Defaults to true, so a column created without setting `IsVisible` counts as shown.
        /// </summary>
        public bool IsVisible { get; set; } = true;
    }

    public class GridViewColumnEventArgs : EventArgs
    {
        public GridViewColumn Column { get; set; }
    }

    /// <summary>
    /// The grid as the configurable grid uses it: named columns, load and visibility events, and
    /// the column-dragged event, which <see cref="DragColumn"/> raises as a user's drag would.
    /// </summary>
    public class RadGridView
    {
        public IEnumerable ItemsSource { get; set; }

        public List<object> SortDescriptors { get; } = new List<object>();

        public string Name { get; set; }
        public bool IsVisible { get; set; }
        public bool IsLoaded { get; set; }
        public List<GridViewColumn> Columns { get; } = new List<GridViewColumn>();

        public event EventHandler<GridViewColumnEventArgs> ColumnReordered;
        public event System.Windows.DependencyPropertyChangedEventHandler IsVisibleChanged;
        public event System.Windows.RoutedEventHandler Loaded;
        public event System.Windows.RoutedEventHandler Unloaded;

        /// <summary>
        /// Sets both flags before raising `Loaded`, so handlers see a loaded, visible grid.
        /// `IsVisibleChanged` is not raised even though visibility turns on.
        /// </summary>
        public void Load()
        {
            IsLoaded = true;
            IsVisible = true;
            Loaded?.Invoke(this, new System.Windows.RoutedEventArgs());
        }

        /// <summary>
        /// Raises `Unloaded` only. `IsLoaded` and `IsVisible` keep their values.
        /// </summary>
        public void Unload()
        {
            Unloaded?.Invoke(this, new System.Windows.RoutedEventArgs());
        }

        /// <summary>
        /// Shifts the columns between the old and new positions by one to close the gap. With
        /// columns at 0,1,2,3, dragging the one at 0 to 2 moves 1→0 and 2→1, while 3 stays.
        /// Dragging the one at 3 to 1 moves 1→2 and 2→3. If the display indexes start as 0..n-1
        /// they stay a permutation of it, and dropping a column on its own index shifts nothing.
        /// </summary>
        public void DragColumn(GridViewColumn column, int newIndex)
        {
            var oldIndex = column.DisplayIndex;
            foreach (var other in Columns.Where(c => c != column))
            {
                if (oldIndex < newIndex && other.DisplayIndex > oldIndex && other.DisplayIndex <= newIndex) other.DisplayIndex -= 1;
                if (oldIndex > newIndex && other.DisplayIndex >= newIndex && other.DisplayIndex < oldIndex) other.DisplayIndex += 1;
            }
            column.DisplayIndex = newIndex;
            // Raised only after every index is final, so handlers read the new order.
            ColumnReordered?.Invoke(this, new GridViewColumnEventArgs { Column = column });
        }

        /// <summary>
        /// Writes nothing to the stream, so export paths run without producing a file.
        /// </summary>
        public void ExportToPdf(System.IO.Stream stream, GridViewPdfExportOptions options)
        {
        }

        public void Export(System.IO.Stream stream, GridViewExportOptions options)
        {
        }
    }

    public class GridViewSortingEventArgs : EventArgs
    {
        public GridViewColumn Column { get; set; }
        public RadGridView DataControl { get; set; }
        public SortingState OldSortingState { get; set; }
        public SortingState NewSortingState { get; set; }
        /// <summary>
        /// `Cancel` and `NewSortingState` are settable so that a sorting handler reports its
        /// decision back through them.
        /// </summary>
        public bool Cancel { get; set; }
    }
}

namespace System.Windows
{
    /// <summary>
    /// The windows that EditWindowFactory opens are dialogs as well.
    /// </summary>
    public class Window : ZalroDex.Operation.Views.ShimDialog
    {
        public bool IsVisible => false;

        public void Close()
        {
        }
    }
}

namespace ZalroDex.Operation.Controls
{
    /// <summary>
    /// Like the product windows below, this is an empty subclass that exists only as a distinct
    /// type a test can check for.
    /// </summary>
    public class KegSizeChartWindow : System.Windows.Window { }
}

namespace ZalroDex.Operation.Views.BeerViews
{
    public class BreweryWindow : System.Windows.Window { }
    public class BeerWindow : System.Windows.Window { }
}

namespace ZalroDex.Operation.Views.CiderViews
{
    public class CideryWindow : System.Windows.Window { }
    public class CiderWindow : System.Windows.Window { }
}

namespace ZalroDex.Operation.Views.KombuchaViews
{
    public class KombuchaMakerWindow : System.Windows.Window { }
    public class KombuchaWindow : System.Windows.Window { }
}

namespace ZalroDex.Operation.Views.HardSeltzerViews
{
    public class HardSeltzerMakerWindow : System.Windows.Window { }
    public class HardSeltzerWindow : System.Windows.Window { }
}

namespace ZalroDex.Operation.Views.MeadViews
{
    public class MeaderyWindow : System.Windows.Window { }
    public class MeadWindow : System.Windows.Window { }
}

namespace ZalroDex.Operation.Views.SoftDrinkViews
{
    public class SoftDrinkMakerWindow : System.Windows.Window { }
    public class SoftDrinkWindow : System.Windows.Window { }
}

namespace ZalroDex.Operation.Views.CBDBeverageViews
{
    public class CBDBeverageMakerWindow : System.Windows.Window { }
    public class CBDBeverageWindow : System.Windows.Window { }
}

namespace ZalroDex.Operation.Views.WineViews
{
    public class WineryWindow : System.Windows.Window { }
    public class WineWindow : System.Windows.Window { }
}

namespace ZalroDex.Operation.Views.SakeViews
{
    public class KuraWindow : System.Windows.Window { }
    public class SakeWindow : System.Windows.Window { }
}

namespace ZalroDex.Operation.Views.CoffeeViews
{
    public class CoffeeProducerWindow : System.Windows.Window { }
    public class CoffeeWindow : System.Windows.Window { }
}

namespace ZalroDex.Operation.Views.CustomBeverageViews
{
    public class CustomBeverageWindow : System.Windows.Window { }
}
