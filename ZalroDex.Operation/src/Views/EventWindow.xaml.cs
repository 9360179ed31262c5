/*
 * Backs the event dialog's recurrence editor, showing one pattern panel and enabling the matching
 * end-range input. On each activation it reads the stored pattern from recurrencePattern and the
 * stored range from recurrenceRange, applies both, and checks the matching radios. After that, the
 * radios' Checked handlers pass their own Content or Tag to the same two helpers. For this to
 * work, those XAML strings must equal the switch cases exactly. When txtCloseWindow shows "True",
 * the dialog closes with a true result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using ZalroDex.Operation.Controls;
using TextBox = System.Windows.Controls.TextBox;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Interaction logic for EventWindow.xaml
    /// </summary>
    public partial class EventWindow 
    {
        public EventWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Activated is raised each time the window regains focus, not only on first show, so
        /// panels and radios are re-synced to the stored text every time.
        /// </summary>
        private void EventWindow_OnActivated(object sender, EventArgs e)
        {
            // set UI visibility based on recurrence pattern
            var checkedPattern = recurrencePattern.Text;
            SetPatternVisibility(checkedPattern);

            // The range text is matched against the radios' Tag values, not their captions.
            var checkedRange = recurrenceRange.Text;
            SetRangeEnabled(checkedRange);

            // The saved pattern and range show as the checked radios.
            foreach (var radio in new[] { rbDaily, rbWeekly, rbMonthly, rbYearly, rbLunar })
                radio.IsChecked = (string)radio.Content == checkedPattern;
            // Range radios are matched on Tag because SetRangeEnabled switches on the Tag keys.
            // Pattern radios are matched on their Content.
            foreach (var radio in new[] { rbNoEndDate, rbEndAfter, rbEndBy })
                radio.IsChecked = (string)radio.Tag == checkedRange;
        }

        private void RecurrencePattern_OnChecked(object sender, RoutedEventArgs e)
        {
            // Checked can be raised while InitializeComponent is still building the tree, before
            // dailyOccurrence exists. Returning early avoids a null reference, and Activated
            // applies the pattern later.
            if(dailyOccurrence == null) return;
            var radio = (RadioButton)sender;
            // The caption is the pattern key, so a radio with Content "Weekly" shows
            // weeklyOccurrence.
            var pattern = (string)radio.Content;
            SetPatternVisibility(pattern);
        }

        private void RecurrenceRange_OnChecked(object sender, RoutedEventArgs e)
        {
            if(txtEndAfterRecurrences == null || dateEndByRecurrences == null) return;
            var radio = (RadioButton)sender;
            var pattern = (string)radio.Tag;
            SetRangeEnabled(pattern);
        }

        private void SetPatternVisibility(string pattern)
        {
            // Collapsing all five panels first means an empty or unknown pattern leaves every
            // panel hidden.
            dailyOccurrence.Visibility = Visibility.Collapsed;
            weeklyOccurrence.Visibility = Visibility.Collapsed;
            monthlyOccurrence.Visibility = Visibility.Collapsed;
            yearlyOccurrence.Visibility = Visibility.Collapsed;
            lunarOccurrence.Visibility = Visibility.Collapsed;

            switch (pattern)
            {
                case "Daily":
                    dailyOccurrence.Visibility = Visibility.Visible;
                    break;
                case "Weekly":
                    weeklyOccurrence.Visibility = Visibility.Visible;
                    break;
                case "Monthly":
                    monthlyOccurrence.Visibility = Visibility.Visible;
                    break;
                case "Yearly":
                    yearlyOccurrence.Visibility = Visibility.Visible;
                    break;
                case "Lunar":
                    lunarOccurrence.Visibility = Visibility.Visible;
                    break;
            }
        }

        private void SetRangeEnabled(string range)
        {
            // A range matching no case leaves both inputs in their current enabled state.
            switch (range)
            {
                case "NoEndDate":
                    txtEndAfterRecurrences.IsEnabled = false;
                    dateEndByRecurrences.IsEnabled = false;
                    break;
                // This key must match the radio's Tag character for character.
                case "EndAfterNumberOccurences":
                    txtEndAfterRecurrences.IsEnabled = true;
                    dateEndByRecurrences.IsEnabled = false;
                    break;
                case "EndByDate":
                    dateEndByRecurrences.IsEnabled = true;
                    txtEndAfterRecurrences.IsEnabled = false;
                    break;
            }
        }

        //hack for closing the window that we couldn't call form the user control
        private void CloseWindowTextChanged(object sender, TextChangedEventArgs e)
        {
            // Only the first "True" sets DialogResult. In WPF, setting it closes a window opened
            // with ShowDialog.
            if (txtCloseWindow.Text == "True" && !DialogResult.HasValue)
            {
                DialogResult = true;
            }
        }
    }
}
