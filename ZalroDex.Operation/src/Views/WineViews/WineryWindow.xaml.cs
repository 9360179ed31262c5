/*
 * Window code-behind that only builds its XAML content in the constructor.
 */
using System.Windows;
using ZalroDex.Common.Models;
using ZalroDex.Operation.Models;
using ZalroDex.Operation.ViewModels;
using ZalroDex.Services;

namespace ZalroDex.Operation.Views.WineViews
{
    public partial class WineryWindow : Window
    {
        public WineryWindow()
        {
            InitializeComponent();
        }
    }
}
