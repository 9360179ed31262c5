namespace ZalroDex.MenuElementViews
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for LastCallMEView.xaml
    /// </summary>
    public partial class LastCallMEView : UserControl
    {
        public LastCallMEView()
        {
            this.InitializeComponent();
        }
    }
}
