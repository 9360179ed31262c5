/*
 * Builds the window from XAML and, when the favorites grid initializes, gives that grid the
 * window's own data context.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Interaction logic for FavoritesWindow.xaml
    /// </summary>
    public partial class FavoritesWindow : Window
    {
        public FavoritesWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clearing to null first makes the next assignment a real change, so the bindings refresh
        /// even if the grid already held this context.
        /// </summary>
        private void CurrentFavorites_Initialized(object sender, EventArgs e)
        {
            ((DataGrid)sender).DataContext = null;
            ((DataGrid)sender).DataContext = DataContext;
        }
    }
}
