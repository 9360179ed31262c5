using System.Windows;
using ZalroDex.Common.Models;

namespace ZalroDex.Operation.Views
{
    public partial class BeverageListWindow : Window
    {
        /// <summary>
        /// The property is registered as "SelectedTap", so bindings and styles that name it must
        /// use that name. The wrapper below reads and writes the same value.
        /// </summary>
        public static readonly DependencyProperty SelectedMenuItemProperty =
            DependencyProperty.Register("SelectedTap", typeof (MenuItem), typeof (BeverageListWindow), new PropertyMetadata(null));

        public BeverageListWindow()
        {
            InitializeComponent();
            // Set after InitializeComponent, so it wins over any XAML position.
            Top = 10;
        }

        public MenuItem SelectedMenuItem
        {
            get { return (MenuItem) GetValue(SelectedMenuItemProperty); }
            set { SetValue(SelectedMenuItemProperty, value); }
        }
    }
}
