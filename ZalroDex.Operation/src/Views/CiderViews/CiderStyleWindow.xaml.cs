/*
 * Code-behind for the cider style window: the constructor loads its markup through
 * InitializeComponent, and the class declares nothing else.
 */
using ZalroDex.Common;
using ZalroDex.Common.Models;
using System.Windows;
using System.Windows.Controls;

namespace ZalroDex.Operation.Views.CiderViews
{
    /// <summary>
    /// Interaction logic for CiderStyleWindow.xaml
    /// </summary>
    public partial class CiderStyleWindow : Window
    {
        public CiderStyleWindow()
        {
            InitializeComponent();
        }
    }
}
