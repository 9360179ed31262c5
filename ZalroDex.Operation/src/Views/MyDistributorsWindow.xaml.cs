using System.Windows;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Interaction logic for MyDistributorsWindow.xaml
    /// </summary>
    public partial class MyDistributorsWindow : Window
    {
        public MyDistributorsWindow()
        {
            // The window's layout and bindings are defined entirely in XAML.
            InitializeComponent();
        }
    }
}
