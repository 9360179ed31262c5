/*
 * Code-behind for the cider dialog. Each time the window is activated, keyboard focus goes to
 * BeverageName. When txtCloseWindow's text becomes "True", the handler sets a true dialog result,
 * which closes the window and reports success to whoever opened it.
 */
using ZalroDex.Common.Models;
using ZalroDex.Operation.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ZalroDex.Operation.Views.CiderViews
{
    /// <summary>
    /// Interaction logic for CiderWindow.xaml
    /// </summary>
    public partial class CiderWindow : Window
    {
        public CiderWindow()
        {
            InitializeComponent();
        }

        private void CiderWindow_OnActivated(object sender, EventArgs e)
        {
            // Runs on every activation, so focus goes back to the name field whenever the user
            // returns to this window.
            BeverageName.Focus();
        }

        private void CloseWindowTextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtCloseWindow.Text == "True")
            {
                // Setting DialogResult closes a window shown with ShowDialog, and WPF throws if
                // the window was not shown that way; the check prevents a second assignment.
                if (!this.DialogResult.HasValue)
                {
                    this.DialogResult = true;
                }
            }
        }
    }
}
