/*
 * Window code-behind limited to loading its XAML in the constructor.
 */
using System.Windows;
using ZalroDex.Common.Models;
using ZalroDex.Operation.ViewModels;
using ZalroDex.Services;

namespace ZalroDex.Operation.Views.SakeViews
{
    public partial class SakeStyleWindow : Window
    {
        public SakeStyleWindow()
        {
            InitializeComponent();
        }
    }
}
