// Stand-in for the vendor's auto-complete box (Telerik.Windows.Controls.RadAutoCompleteBox): a
// RadWatermarkTextBox with a drop-down list of the items its FilteringBehavior matches to the typed
// text; picking one sets SelectedItem, typing clears it.
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Offers a drop-down of matching items as text is typed into the hosted text box, and keeps
    /// SelectedItem in step with what is picked. Each edit the control did not make itself clears
    /// SelectedItem, runs FilteringBehavior (a new default one when unset) over a snapshot of
    /// ItemsSource, and opens the popup only when something matches. Down, Enter or a click picks a
    /// list item. Setting SelectedItem to an item writes its TextSearchPath text back under the
    /// _settingText guard, so that write does not clear the selection again; setting it to null
    /// leaves the text as it is.
    /// </summary>
    public class RadAutoCompleteBox : ContentControl
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(RadAutoCompleteBox), new PropertyMetadata(null));

        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            "SelectedItem", typeof(object), typeof(RadAutoCompleteBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemChanged));

        public static readonly DependencyProperty TextSearchPathProperty = DependencyProperty.Register(
            "TextSearchPath", typeof(string), typeof(RadAutoCompleteBox), new PropertyMetadata(null));

        public static readonly DependencyProperty DisplayMemberPathProperty = DependencyProperty.Register(
            "DisplayMemberPath", typeof(string), typeof(RadAutoCompleteBox), new PropertyMetadata(null));

        public static readonly DependencyProperty TextSearchModeProperty = DependencyProperty.Register(
            "TextSearchMode", typeof(TextSearchMode), typeof(RadAutoCompleteBox), new PropertyMetadata(TextSearchMode.Contains));

        public static readonly DependencyProperty FilteringBehaviorProperty = DependencyProperty.Register(
            "FilteringBehavior", typeof(FilteringBehavior), typeof(RadAutoCompleteBox), new PropertyMetadata(null));

        private readonly RadWatermarkTextBox _textBox = new RadWatermarkTextBox();
        private readonly ListBox _list = new ListBox { MaxHeight = 240 };
        private readonly Popup _popup = new Popup { StaysOpen = false };
        private bool _settingText;

        public RadAutoCompleteBox()
        {
            _popup.Child = _list;
            _popup.PlacementTarget = _textBox;
            var panel = new Grid();
            panel.Children.Add(_textBox);
            panel.Children.Add(_popup);
            Content = panel;
            Focusable = false;
            IsTabStop = false;

            _textBox.TextChanged += (s, e) => OnTextChanged();
            _textBox.PreviewKeyDown += OnTextBoxKeyDown;
            _list.PreviewMouseLeftButtonUp += (s, e) => PickListItem();
            _list.KeyDown += (s, e) => { if (e.Key == Key.Enter) PickListItem(); };
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        /// <summary>The item member the typed text is matched against and shown from.</summary>
        public string TextSearchPath
        {
            get { return (string)GetValue(TextSearchPathProperty); }
            set { SetValue(TextSearchPathProperty, value); }
        }

        /// <summary>The item member shown in the drop-down (TextSearchPath when empty).</summary>
        public string DisplayMemberPath
        {
            get { return (string)GetValue(DisplayMemberPathProperty); }
            set { SetValue(DisplayMemberPathProperty, value); }
        }

        public TextSearchMode TextSearchMode
        {
            get { return (TextSearchMode)GetValue(TextSearchModeProperty); }
            set { SetValue(TextSearchModeProperty, value); }
        }

        /// <summary>Chooses the offered items; a plain <see cref="Controls.FilteringBehavior"/> when unset.</summary>
        public FilteringBehavior FilteringBehavior
        {
            get { return (FilteringBehavior)GetValue(FilteringBehaviorProperty); }
            set { SetValue(FilteringBehaviorProperty, value); }
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (RadAutoCompleteBox)d;
            if (e.NewValue != null) box.SetText(FilteringBehavior.GetText(e.NewValue, box.TextSearchPath));
        }

        private void SetText(string text)
        {
            _settingText = true;
            _textBox.Text = text;
            _textBox.CaretIndex = text.Length;
            _settingText = false;
        }

        private void OnTextChanged()
        {
            if (_settingText) return;
            SelectedItem = null;
            var items = ItemsSource?.Cast<object>().ToList() ?? new System.Collections.Generic.List<object>();
            var matches = (FilteringBehavior ?? new FilteringBehavior())
                .FindMatchingItems(_textBox.Text, items, Enumerable.Empty<object>(), TextSearchPath, TextSearchMode).ToList();
            _list.DisplayMemberPath = string.IsNullOrEmpty(DisplayMemberPath) ? TextSearchPath : DisplayMemberPath;
            _list.ItemsSource = matches;
            _popup.MinWidth = _textBox.ActualWidth;
            _popup.IsOpen = matches.Count > 0 && _textBox.Text.Length > 0;
        }

        private void OnTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (!_popup.IsOpen) return;
            if (e.Key == Key.Down)
            {
                _list.SelectedIndex = 0;
                (_list.ItemContainerGenerator.ContainerFromIndex(0) as UIElement)?.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Enter && _list.Items.Count > 0)
            {
                _list.SelectedIndex = 0;
                PickListItem();
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                _popup.IsOpen = false;
            }
        }

        private void PickListItem()
        {
            if (_list.SelectedItem == null) return;
            SelectedItem = _list.SelectedItem;
            _popup.IsOpen = false;
            _textBox.Focus();
        }
    }
}
