/*
 * Backs a dialog for adding a bottle to a queue. It opens near the top of the screen with the
 * beverage type box focused. Two lost-focus handlers turn text left typed in the producer and
 * beverage auto-complete boxes into a selection. The dialog closes with a true result only when
 * txtCloseWindow's text becomes "True", so whatever sets that text decides when it closes.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalroDex.Common.Models;
using Telerik.Windows.Controls;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Interaction logic for AddBottleToQueueWindow.xaml
    /// </summary>
    public partial class AddBottleToQueueWindow
    {
        public AddBottleToQueueWindow()
        {
            InitializeComponent();
            // Puts the window's top edge 10 device-independent units below the top of the screen.
            Top = 10;
            comboboxBeverageType.Focus();
        }
        private void CloseWindowTextChanged(object sender, TextChangedEventArgs e)
        {
            // The null check means DialogResult is set at most once, by the first change to
            // "True".
            if (txtCloseWindow.Text == "True" && DialogResult == null)
            {
                DialogResult = true;
            }
        }

        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Runs when focus leaves the producer box with nothing selected but text still typed. It
        /// picks the first item whose ProducerName contains the typed text, ignoring case; for
        /// example, typed "hop" selects "Big Hop Brewing". With no match the selection stays null.
        /// </summary>
        private void RadProducerAutoCompleteBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var radCombo = (RadAutoCompleteBox)sender;
            var watermark = (RadWatermarkTextBox)radCombo.ChildrenOfType<RadWatermarkTextBox>().FirstOrDefault();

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
        /// Same fallback as the producer box, matching the typed text against BeverageName instead.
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
