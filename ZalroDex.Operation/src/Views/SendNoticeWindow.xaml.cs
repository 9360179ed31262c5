using System.Windows;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Interaction logic for SendNoticeWindow.xaml
    /// </summary>
    public partial class SendNoticeWindow : Window
    {
        public SendNoticeWindow()
        {
            InitializeComponent();
        }
    }
}
