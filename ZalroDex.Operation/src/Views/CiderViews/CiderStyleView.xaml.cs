/*
 * Code-behind for the cider style view control, which only loads its markup through
 * InitializeComponent and adds no handlers or state here.
 */
using ZalroDex.Common;
using ZalroDex.Common.Models;
using ZalroDex.Services;
using System.Windows;
using System.Windows.Controls;

namespace ZalroDex.Operation.Views.CiderViews
{
    /// <summary>
    /// Interaction logic for CiderStyleView.xaml
    /// </summary>
    public partial class CiderStyleView : UserControl
    {
        public CiderStyleView()
        {
            InitializeComponent();
        }
    }
}
