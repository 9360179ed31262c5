using System.Windows;

namespace ZalroDex.Operation.Controls
{
    /// <summary>
    /// Asks for the name of a menu design; the caller reads menuDesignName.Text when ShowDialog
    /// returns true.
    /// </summary>
    public partial class MenuDesignNameWindow : Window
    {
        public MenuDesignNameWindow()
        {
            InitializeComponent();
        }

        private void OKButton_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = !string.IsNullOrWhiteSpace(menuDesignName.Text);
        }
    }
}
