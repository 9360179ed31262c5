/*
 * Dialog-style window code-behind that puts focus on BeverageName whenever it is activated and
 * closes itself with a true result once txtCloseWindow's text becomes "True".
 */
namespace ZalroDex.Operation.Views.CBDBeverageViews
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    public partial class CBDBeverageWindow
    {
        #region Constructor

        public CBDBeverageWindow()
        {
            this.InitializeComponent();
        }

        #endregion Constructor

        #region Event Handlers

        private void CBDBeverageWindow_OnActivated(object sender, EventArgs e)
        {
            this.BeverageName.Focus();
        }

        private void CloseWindowTextChanged(object sender, TextChangedEventArgs e)
        {
            // Exact, case-sensitive match: "true" is ignored, and the HasValue check stops a
            // second assignment once a result exists.
            if (this.txtCloseWindow.Text == "True" && !this.DialogResult.HasValue)
            {
                this.DialogResult = true;
            }
        }

        #endregion Event Handlers
    }
}
