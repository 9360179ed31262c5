/*
 * Code-behind for the view, whose constructor only loads the markup; any bindings or events are
 * declared in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using ZalroDex.Common.Models;
using ZalroDex.Operation.Models;
using ZalroDex.Operation.ViewModels;
using ZalroDex.Services;
using Telerik.Windows.Controls;

namespace ZalroDex.Operation.Views.SakeViews
{
    /// <summary>
    /// Interaction logic for KuraView.xaml
    /// </summary>
    public partial class KuraView 
    {
        public KuraView()
        {
            InitializeComponent();
        }
    }
}
