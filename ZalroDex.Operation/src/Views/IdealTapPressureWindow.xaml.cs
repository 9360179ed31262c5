using System.Windows;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Interaction logic for IdealTapPressureWindow.xaml
    /// </summary>
    public partial class IdealTapPressureWindow : Window
    {
        public IdealTapPressureWindow()
        {
            InitializeComponent();
        }
    }
}
