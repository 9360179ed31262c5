namespace ZalroDex.MenuElementViews
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SocialLocationMEView.xaml
    /// </summary>
    public partial class SocialLocationMEView : UserControl
    {
        public SocialLocationMEView()
        {
            this.InitializeComponent();
        }
    }
}
