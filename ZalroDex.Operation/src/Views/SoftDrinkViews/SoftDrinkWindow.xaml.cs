/*
 * Dialog window code-behind that focuses BeverageName whenever the window activates and ends the
 * dialog with a true result when txtCloseWindow's text becomes "True".
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ZalroDex.Operation.Views.SoftDrinkViews
{
    /// <summary>
    /// Interaction logic for SoftDrinkWindow.xaml
    /// </summary>
    public partial class SoftDrinkWindow : Window
    {
        public SoftDrinkWindow()
        {
            InitializeComponent();
        }

        private void SoftDrinkWindow_OnActivated(object sender, EventArgs e)
        {
            this.BeverageName.Focus();
        }

        private void CloseWindowTextChanged(object sender, TextChangedEventArgs e)
        {
            // Assigning DialogResult closes the dialog; checking HasValue first keeps a later text
            // change from assigning it a second time.
            if (this.txtCloseWindow.Text == "True" && !this.DialogResult.HasValue)
            {
                this.DialogResult = true;
            }
        }
    }
}
