/*
 * Builds the menu window from its XAML through InitializeComponent and adds no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using ZalroDex.Operation.Controls;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Interaction logic for MenuWindow.xaml
    /// </summary>
    public partial class MenuWindow 
    {
        public MenuWindow()
        {
            InitializeComponent();
        }
    }
}
