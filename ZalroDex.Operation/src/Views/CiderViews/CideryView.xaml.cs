/*
 * Code-behind for the cidery view control; it only loads its markup through InitializeComponent
 * and holds no state.
 */
using ZalroDex.Common;
using ZalroDex.Common.Models;
using ZalroDex.Services;
using System.Windows;
using System.Windows.Controls;

namespace ZalroDex.Operation.Views.CiderViews
{
    /// <summary>
    /// Interaction logic for CideryView.xaml
    /// </summary>
    public partial class CideryView : UserControl
    {
        public CideryView()
        {
            InitializeComponent();
        }
    }
}
