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
            // The XAML declares no children, so the panel starts empty.
            this.InitializeComponent();
        }
    }
}
