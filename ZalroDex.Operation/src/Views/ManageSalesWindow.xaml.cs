using System;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Interaction logic for ManageSalesWindow.
    /// </summary>
    public partial class ManageSalesWindow : Window
    {
        private bool _deleteKeyCaptured = false;

        public ManageSalesWindow()
        {
            InitializeComponent();
            selectedDate.DisplayDateEnd = DateTime.Today;
            // The picker offers dates from this fixed start through today; it never shows future
            // days.
            selectedDate.DisplayDateStart = new DateTime(2012, 1, 1);
            Loaded += ManageSalesWindow_Loaded;
        }

        /// <summary>
        /// registers a key down handler on this window, including handled key presses
        /// </summary>
        private void ManageSalesWindow_Loaded(object sender, EventArgs e)
        {
            if (!_deleteKeyCaptured)
            {
                // Passing true makes the handler run even after a child such as the grid has
                // already marked Delete as handled.
                AddHandler(Keyboard.KeyDownEvent, new KeyEventHandler(ManageSalesWindow_OnKeyDown), true);
                _deleteKeyCaptured = true;
            }
        }

        /// <summary>
        /// on delete key press if item(s) selected deletes the item(s).
        /// </summary>
        private void ManageSalesWindow_OnKeyDown(object sender, KeyEventArgs e)
        {
            // The count is read once, so the command runs once for each row selected at the moment
            // the key was pressed.
            var selectedItemCount = salesGrid.SelectedItems.Count;
            if (e.Key == Key.Delete && selectedItemCount > 0)
            {
                for (var i = 0; i < selectedItemCount; i++)
                    deleteSaleButton.Command.Execute(null);
            }
        }
    }
}
