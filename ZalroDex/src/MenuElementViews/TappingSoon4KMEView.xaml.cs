/*
 * Code-behind for a WPF user control whose content is declared in its XAML.
 */
namespace ZalroDex.MenuElementViews
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for TappingSoon4KMEView.xaml
    /// </summary>
    public partial class TappingSoon4KMEView : UserControl
    {
        public TappingSoon4KMEView()
        {
            // Loads the XAML content; named elements can be used only after this call.
            this.InitializeComponent();
        }
    }
}
