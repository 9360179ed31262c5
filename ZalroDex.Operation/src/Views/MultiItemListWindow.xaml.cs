using System.Windows;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Multi Items: the list, and New, Edit and Delete.
    /// </summary>
    public partial class MultiItemListWindow : Window
    {
        public MultiItemListWindow()
        {
            InitializeComponent();
        }
    }
}
