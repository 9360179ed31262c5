/*
 * Window code-behind whose sole job is calling InitializeComponent to build the XAML content.
 */
using System.Windows;
using ZalroDex.Common.Models;
using ZalroDex.Operation.ViewModels;
using ZalroDex.Services;                                                          

namespace ZalroDex.Operation.Views.SakeViews
{
    public partial class SakeCategoryWindow : Window
    {
        public SakeCategoryWindow()
        {
            InitializeComponent();
        }
    }
}
