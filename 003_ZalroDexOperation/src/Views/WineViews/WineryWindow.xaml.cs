using System.Windows;
using ZalroDex.BeverageLogic.BeverageTypes;
using ZalroDex.Common.BeverageData;
using ZalroDex.Common.CanopyAccessData;
using ZalroDex.Common.Models;
using ZalroDex.Operation.DataAccessLayer;
using ZalroDex.Operation.Models;
using ZalroDex.Operation.ViewModels;
using ZalroDex.Operation.Widgets;
using ZalroDex.Services;

namespace ZalroDex.Operation.Views.WineViews
{
    public partial class WineryWindow : Window
    {
        /// <summary>
        /// Only loads the XAML; this window has no code-behind logic of its own.
        /// </summary>
        public WineryWindow()
        {
            InitializeComponent();
        }
    }
}
