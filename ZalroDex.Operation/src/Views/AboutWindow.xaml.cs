using System.Windows;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// The program's version and build date.
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
        }
    }
}
