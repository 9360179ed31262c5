/*
 * Backs a dialog for adding a keg to a queue, with a grid that commits its edited row when it
 * unloads. The constructor focuses the beverage type box. Lost-focus handlers turn text left typed
 * in the producer and beverage auto-complete boxes into a selection. The dialog closes with a true
 * result once txtCloseWindow's text becomes "True".
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalroDex.Common.Models;
using Telerik.Windows.Controls;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Interaction logic for AddKegToQueueWindow.xaml
    /// </summary>
    public partial class AddKegToQueueWindow
    {
        public AddKegToQueueWindow()
        {
            InitializeComponent();
            // Places the window 10 device-independent units from the top of the screen.
            Top = 10;
            comboboxBeverageType.Focus();
        }
        private void CloseWindowTextChanged(object sender, TextChangedEventArgs e)
        {
            // Only the first change to "True" sets DialogResult; later changes find it non-null
            // and do nothing.
            if (txtCloseWindow.Text == "True" && DialogResult == null)
            {
                try
                {
                    DialogResult = true;
                }
                catch (Exception dlgEx)
                {
                }
            }
        }
        /// <summary>
        /// Commits the row being edited when the grid unloads, so a pending cell edit reaches its
        /// bound item before the dialog goes away.
        /// </summary>
        private void DataGrid_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var grid = (DataGrid)sender;
                grid.CommitEdit(DataGridEditingUnit.Row, true);
            }
            catch (Exception ee)
            {
                
            }

        }

        /// <summary>
        /// If focus leaves with no selection but with typed text, this selects the first producer
        /// whose name contains that text, ignoring case. With no match the box stays unselected.
        /// </summary>
        private void RadProducerAutoCompleteBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var radCombo = (RadAutoCompleteBox)sender;
            var watermark = (RadWatermarkTextBox) radCombo.ChildrenOfType<RadWatermarkTextBox>().FirstOrDefault();

            if (radCombo.SelectedItem == null &&
                string.IsNullOrEmpty(watermark?.Text) == false && radCombo.IsKeyboardFocusWithin == false)
            {
                var bound = radCombo.ItemsSource;
                var firstRecordMatched = bound.OfType<BeverageProducer>().FirstOrDefault(x => x.ProducerName.ToLower().Contains(watermark.CurrentText.ToLower()));
                if (firstRecordMatched != null)
                {
                    radCombo.SelectedItem = firstRecordMatched;
                }
            }
        }
        /// <summary>
        /// Same as the producer fallback, matching the typed text against BeverageName.
        /// </summary>
        private void RadBeverageAutoCompleteBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var radCombo = (RadAutoCompleteBox)sender;
            var watermark = (RadWatermarkTextBox)radCombo.ChildrenOfType<RadWatermarkTextBox>().FirstOrDefault();

            if (radCombo.SelectedItem == null &&
                string.IsNullOrEmpty(watermark?.Text) == false && radCombo.IsKeyboardFocusWithin == false)
            {
                var bound = radCombo.ItemsSource;
                var firstRecordMatched = bound.OfType<Beverage>().FirstOrDefault(x => x.BeverageName.ToLower().Contains(watermark.CurrentText.ToLower()));
                if (firstRecordMatched != null)
                {
                    radCombo.SelectedItem = firstRecordMatched;
                }
            }
        }

    }
}
