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
            // The XAML declares no children, so the panel starts empty.
            this.InitializeComponent();
        }
    }
}
