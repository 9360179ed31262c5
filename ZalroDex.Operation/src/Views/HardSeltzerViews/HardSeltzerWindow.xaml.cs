/*
 * Code-behind for a window that focuses BeverageName each time it is activated. It closes itself
 * with a true dialog result when the txtCloseWindow text becomes True.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ZalroDex.Common.Models;


namespace ZalroDex.Operation.Views.HardSeltzerViews
{
    /// <summary>
    ///     Interaction logic for HardSeltzerWindow.xaml
    /// </summary>
    public partial class HardSeltzerWindow
    {
        public HardSeltzerWindow()
        {
            InitializeComponent();
        }

        private void BeerWindow_OnActivated(object sender, EventArgs e)
        {
            BeverageName.Focus();
        }


        private void CloseWindowTextChanged(object sender, TextChangedEventArgs e)
        {
            // true.ToString() is "True"; the HasValue check keeps DialogResult from being set a
            // second time.
            if (txtCloseWindow.Text == true.ToString() && !DialogResult.HasValue)
            {
                DialogResult = true;
            }
        }
    }
}
