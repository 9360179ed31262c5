/*
 * Builds the window from XAML, records the currency symbol of the current culture, and closes
 * itself as a confirmed dialog when a text box reads True.
 */
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Interaction logic for PrintMenuWindow.xaml
    /// </summary>
    public partial class PrintMenuWindow : Window
    {
        private readonly string _currencySymbol;

        public PrintMenuWindow()
        {
            // This is read before InitializeComponent from the thread's culture at construction,
            // so later culture changes do not affect it.
            _currencySymbol = Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencySymbol;
            InitializeComponent();
        }

        private void CloseWindowTextChanged(object sender, TextChangedEventArgs e)
        {
            // Exact match only; the HasValue guard prevents setting the result twice.
            if ((txtCloseWindow.Text == "True") && !DialogResult.HasValue)
                DialogResult = true;
        }
    }
}
