namespace ZalroDex.MenuElementViews
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for TappingSoonMEView.xaml
    /// </summary>
    public partial class TappingSoonMEView : UserControl
    {
        public TappingSoonMEView()
        {
            this.InitializeComponent();
        }
    }
}
