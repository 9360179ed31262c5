using System.Windows;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Menu Page Images: the list, and New, Edit and Delete.
    /// </summary>
    public partial class MenuPageImagesListWindow : Window
    {
        public MenuPageImagesListWindow()
        {
            InitializeComponent();
        }
    }
}
