/*
 * Code-behind for the coffee dialog. Keyboard focus moves to BeverageName whenever the window is
 * activated. When txtCloseWindow's text becomes "True", the handler sets a true dialog result,
 * which closes the window and returns true to the caller.
 */
using ZalroDex.Operation.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ZalroDex.Operation.Views.CoffeeViews
{
    /// <summary>
    /// Interaction logic for CoffeeWindow.xaml
    /// </summary>
    public partial class CoffeeWindow : Window
    {
        public CoffeeWindow()
        {
            InitializeComponent();
        }

        private void CoffeeWindow_OnActivated(object sender, EventArgs e)
        {
            // Activated fires on each return to the window, not only the first time, so focus is
            // reset to the name field each time.
            BeverageName.Focus();
        }

        private void CloseWindowTextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtCloseWindow.Text == "True")
            {
                // Assigning DialogResult closes a window shown with ShowDialog and throws
                // otherwise; the check avoids assigning it a second time.
                if (!this.DialogResult.HasValue)
                {
                    this.DialogResult = true;
                }
            }
        }
    }
}
