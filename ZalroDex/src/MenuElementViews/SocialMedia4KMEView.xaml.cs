/*
 * Code-behind for a WPF user control whose content is declared in its XAML.
 */
namespace ZalroDex.MenuElementViews
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SocialMedia4KMEView.xaml
    /// </summary>
    public partial class SocialMedia4KMEView : UserControl
    {
        public SocialMedia4KMEView()
        {
            // Loads the XAML content; named elements can be used only after this call.
            this.InitializeComponent();
        }
    }
}
