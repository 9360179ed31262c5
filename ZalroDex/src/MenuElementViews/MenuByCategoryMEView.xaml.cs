/*
 * Code-behind for a WPF user control whose content is declared in its XAML.
 */
namespace ZalroDex.MenuElementViews
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for MenuByCategoryMEView.xaml
    /// </summary>
    public partial class MenuByCategoryMEView : UserControl
    {
        public MenuByCategoryMEView()
        {
            // Loads the XAML content; named elements can be used only after this call.
            this.InitializeComponent();
        }
    }
}
