using System.Windows;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Interaction logic for PrintedMenuListWindow.xaml
    /// </summary>
    public partial class PrintedMenuListWindow : Window
    {
        public PrintedMenuListWindow()
        {
            InitializeComponent();
        }
    }
}
