/*
 * Builds the window from XAML and adds two behaviours: sorted grid columns are cleared by the next
 * click, and a text box reading True closes the window as a confirmed dialog.
 */
using System.Windows;
using System.Windows.Controls;
using ZalroDex.Operation.ViewModels;
using Telerik.Windows.Controls;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Interaction logic for OrderDetailWindow.xaml
    /// </summary>
    public partial class OrderDetailWindow : Window
    {
        public OrderDetailWindow()
        {
            InitializeComponent();
        }

        private void Grids_OnSorting(object sender, GridViewSortingEventArgs e)
        {
            // A column that is already ascending or descending goes back to unsorted instead of
            // moving to the next direction.
            if (e.OldSortingState == SortingState.Descending || e.OldSortingState == SortingState.Ascending)
            {
                e.NewSortingState = SortingState.None;
            }
        }

        private void CloseWindowTextChanged(object sender, TextChangedEventArgs e)
        {
            // The match is exact and case-sensitive; once a result has been set, later text
            // changes are ignored.
            if ((txtCloseWindow.Text == "True") && !DialogResult.HasValue)
                DialogResult = true;
        }
    }
}
