namespace ZalroDex.MenuElementViews
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for EventsMEView.xaml
    /// </summary>
    public partial class EventsMEView : UserControl
    {
        public EventsMEView()
        {
            this.InitializeComponent();
        }
    }
}
