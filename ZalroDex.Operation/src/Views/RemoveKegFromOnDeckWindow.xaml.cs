using System.Windows;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Interaction logic for RemoveKegFromOnDeckWindow.xaml
    /// </summary>
    public partial class RemoveKegFromOnDeckWindow : Window
    {
        public RemoveKegFromOnDeckWindow()
        {
            InitializeComponent();
        }
    }
}
