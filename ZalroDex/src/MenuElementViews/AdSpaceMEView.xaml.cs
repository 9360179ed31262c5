namespace ZalroDex.MenuElementViews
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for AdSpaceMEView.xaml
    /// </summary>
    public partial class AdSpaceMEView : UserControl
    {
        public AdSpaceMEView()
        {
            this.InitializeComponent();
        }
    }
}
