/*
 * Code-behind for a modal edit dialog: on each activation BeverageName gets keyboard focus, and a
 * "True" value in txtCloseWindow ends the dialog with a true result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ZalroDex.Common.Models;
using ZalroDex.Operation.ViewModels;
using ZalroDex.Services;

namespace ZalroDex.Operation.Views.SakeViews
{
    public partial class SakeWindow : Window
    {
        public SakeWindow()
        {
            InitializeComponent();
        }

        private void SakeWindow_OnActivated(object sender, EventArgs e)
        {
            BeverageName.Focus();
        }

        private void CloseWindowTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // The null test keeps a second "True" from resetting the result, and assigning
            // DialogResult closes the window when it was opened with ShowDialog.
            if (txtCloseWindow.Text == "True" && DialogResult == null)
            {
                DialogResult = true;
            }
        }
    }
}
