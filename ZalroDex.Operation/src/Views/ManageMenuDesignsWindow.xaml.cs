using System.Windows;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// The venue's menu designs; a design can be deleted.
    /// </summary>
    public partial class ManageMenuDesignsWindow : Window
    {
        public ManageMenuDesignsWindow()
        {
            InitializeComponent();
        }
    }
}
