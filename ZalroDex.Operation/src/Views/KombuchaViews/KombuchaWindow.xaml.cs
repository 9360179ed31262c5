/*
 * Dialog window code-behind: each activation puts keyboard focus in BeverageName, and the window
 * closes with a true dialog result once the text of txtCloseWindow becomes "True".
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ZalroDex.Operation.Views.KombuchaViews
{
    /// <summary>
    /// Interaction logic for KombuchaWindow.xaml
    /// </summary>
    public partial class KombuchaWindow : Window
    {
        public KombuchaWindow()
        {
            InitializeComponent();
        }

        private void KombuchaWindow_OnActivated(object sender, EventArgs e)
        {
            this.BeverageName.Focus();
        }

        private void CloseWindowTextChanged(object sender, TextChangedEventArgs e)
        {
            // Setting DialogResult closes the dialog, so the HasValue check stops a second
            // assignment if the text changes again.
            if (this.txtCloseWindow.Text == "True" && !this.DialogResult.HasValue)
            {
                this.DialogResult = true;
            }
        }
    }
}
