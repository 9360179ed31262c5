using System.Windows;

namespace ZalroDex.Views
{
    /// <summary>
    /// Interaction logic for MenuSetupWindow.xaml: the menus installed on this computer, one per
    /// screen.
    /// </summary>
    public partial class MenuSetupWindow : Window
    {
        public MenuSetupWindow()
        {
            InitializeComponent();
        }
    }
}
