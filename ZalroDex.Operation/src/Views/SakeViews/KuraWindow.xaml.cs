/*
 * Code-behind for the window that only runs InitializeComponent; its layout and behaviour come
 * from the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using ZalroDex.Operation.ViewModels;
using ZalroDex.Services;
using ZalroDex.Common.Models;

namespace ZalroDex.Operation.Views.SakeViews
{
    /// <summary>
    /// Interaction logic for KuraWindow.xaml
    /// </summary>
    public partial class KuraWindow 
    {
        public KuraWindow()
        {
            InitializeComponent();
        }     
    }
}
