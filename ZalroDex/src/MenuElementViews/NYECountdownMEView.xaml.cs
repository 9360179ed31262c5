namespace ZalroDex.MenuElementViews
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for NYECountdownMEView.xaml
    /// </summary>
    public partial class NYECountdownMEView : UserControl
    {
        public NYECountdownMEView()
        {
            this.InitializeComponent();
        }
    }
}
