namespace ZalroDex.MenuElementViews
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SocialLocation4KMEView.xaml
    /// </summary>
    public partial class SocialLocation4KMEView : UserControl
    {
        public SocialLocation4KMEView()
        {
            this.InitializeComponent();
        }
    }
}
