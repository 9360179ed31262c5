namespace ZalroDex.MenuElementViews
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for Events4KMEView.xaml
    /// </summary>
    public partial class Events4KMEView : UserControl
    {
        public Events4KMEView()
        {
            this.InitializeComponent();
        }
    }
}
