/*
 * Builds the window from XAML and closes it with a true dialog result once a text box's content
 * becomes True.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Interaction logic for GlasswareGalleryWindow.xaml
    /// </summary>
    public partial class GlasswareGalleryWindow : Window
    {
        public GlasswareGalleryWindow()
        {
            InitializeComponent();
        }

        private void CloseWindowTextChanged(object sender, TextChangedEventArgs e)
        {
            // The match is exact and case-sensitive, so "true" does nothing; the HasValue check
            // stops a second assignment, because setting DialogResult already closes the window.
            if ((txtCloseWindow.Text == "True") && !DialogResult.HasValue)
                DialogResult = true;
        }
    }
}
