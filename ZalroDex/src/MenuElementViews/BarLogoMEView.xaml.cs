namespace ZalroDex.MenuElementViews
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for BarLogoMEView.xaml
    /// </summary>
    public partial class BarLogoMEView : UserControl
    {
        public BarLogoMEView()
        {
            this.InitializeComponent();
        }
    }
}
