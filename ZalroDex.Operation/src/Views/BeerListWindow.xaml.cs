/*
 * Dialog whose grids are bound to the current local state. The caller reads the chosen menu item
 * back through the SelectedMenuItem dependency property, and OK accepts only once an item is
 * chosen.
 */
using System.Windows;
using ZalroDex.Common.Models;
using ZalroDex.Operation.LocalState;

namespace ZalroDex.Operation.Views
{
    public partial class BeverageListWindow : Window
    {
        /// <summary>
        /// The tap chosen in TapGrid.
        /// </summary>
        public static readonly DependencyProperty SelectedMenuItemProperty =
            DependencyProperty.Register("SelectedMenuItem", typeof (MenuItem), typeof (BeverageListWindow), new PropertyMetadata(null));

        public BeverageListWindow()
        {
            InitializeComponent();
            Top = 10;
            // The grids list the venue's current taps and bottles.
            DataContext = CurrentLocalState.GetCurrentLocalState();
        }

        public MenuItem SelectedMenuItem
        {
            get { return (MenuItem) GetValue(SelectedMenuItemProperty); }
            set { SetValue(SelectedMenuItemProperty, value); }
        }

        private void OKButton_OnClick(object sender, RoutedEventArgs e)
        {
            // When the window is shown with ShowDialog, setting DialogResult closes it and makes
            // ShowDialog return true. With no item chosen, the click does nothing and the dialog
            // stays open.
            if (SelectedMenuItem != null)
            {
                DialogResult = true;
            }
        }
    }
}
