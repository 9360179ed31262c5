namespace ZalroDex.MenuElementViews
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SocialMediaMEView.xaml
    /// </summary>
    public partial class SocialMediaMEView : UserControl
    {
        public SocialMediaMEView()
        {
            this.InitializeComponent();
        }
    }
}
