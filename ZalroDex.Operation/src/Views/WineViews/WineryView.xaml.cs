/*
 * Code-behind whose constructor loads the view's XAML and adds no other behaviour.
 */
using System.Windows;
using System.Windows.Controls;
using ZalroDex.Common.Models;
using ZalroDex.Operation.Models;
using ZalroDex.Services;
using Telerik.Windows.Controls;

namespace ZalroDex.Operation.Views.WineViews
{
    public partial class WineryView
    {
        public WineryView()
        {
            InitializeComponent();
        }
    }
}
