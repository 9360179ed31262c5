/*
 * Code-behind for the coffee varietal dialog: when txtCloseWindow's text changes to "True", it
 * sets a true dialog result, closing the window and returning true to the caller.
 */
using ZalroDex.Common.Models;
using ZalroDex.Services;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ZalroDex.Operation.Views.CoffeeViews
{
    /// <summary>
    /// Interaction logic for CoffeeVarietalWindow.xaml
    /// </summary>
    public partial class CoffeeVarietalWindow : Window
    {
        public CoffeeVarietalWindow()
        {
            InitializeComponent();
        }

        private void CloseWindowTextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtCloseWindow.Text == "True")
            {
                // The window must have been opened with ShowDialog, or setting DialogResult
                // throws; the HasValue check stops a repeated "True" from assigning it twice.
                if (!this.DialogResult.HasValue)
                {
                    this.DialogResult = true;
                }
            }
        }
    }
}
