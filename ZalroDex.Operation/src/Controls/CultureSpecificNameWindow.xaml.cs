/*
 * Modal dialog that shows a default name alongside a list of culture-specific names, both held in
 * dependency properties that the XAML binds to. The caller fills DefaultName and
 * CultureSpecificNames before showing the window and reads them back after OK.
 */
using ZalroDex.Operation.Models;
using System.Collections.ObjectModel;
using System.Windows;


namespace ZalroDex.Operation.Controls
{
    public partial class CultureSpecificNameWindow : Window
    {
        public CultureSpecificNameWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Starts as an empty string, so bindings never see null unless a caller assigns it.
        /// </summary>
        public static readonly DependencyProperty DefaultNameProperty =
            DependencyProperty.Register("DefaultName", typeof(string), typeof(CultureSpecificNameWindow), new PropertyMetadata(string.Empty));

        public string DefaultName
        {
            get { return (string)GetValue(DefaultNameProperty); }
            set { SetValue(DefaultNameProperty, value); }
        }

        /// <summary>
        /// Defaults to null, so the caller must supply a collection before anything is listed.
        /// </summary>
        public static readonly DependencyProperty CultureSpecificNamesProperty =
            DependencyProperty.Register("CultureSpecificNames", typeof(ObservableCollection<CultureSpecificValue>), typeof(CultureSpecificNameWindow), new PropertyMetadata(null));

        public ObservableCollection<CultureSpecificValue> CultureSpecificNames
        {
            get { return (ObservableCollection<CultureSpecificValue>)GetValue(CultureSpecificNamesProperty); }
            set { SetValue(CultureSpecificNamesProperty, value); }
        }

        /// <summary>
        /// Setting DialogResult closes the window and makes ShowDialog return true; it only works
        /// when the window was opened with ShowDialog.
        /// </summary>
        private void OKButton_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
