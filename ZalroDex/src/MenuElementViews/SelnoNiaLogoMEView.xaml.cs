namespace ZalroDex.MenuElementViews
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SelnoNiaLogoMEView.xaml
    /// </summary>
    public partial class SelnoNiaLogoMEView : UserControl
    {
        public SelnoNiaLogoMEView()
        {
            this.InitializeComponent();
        }
    }
}
