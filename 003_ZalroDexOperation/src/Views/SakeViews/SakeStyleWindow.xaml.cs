using System.Windows;
using ZalroDex.BeverageLogic.BeverageTypes;
using ZalroDex.Common.BeverageData;
using ZalroDex.Common.CanopyAccessData;
using ZalroDex.Common.Models;
using ZalroDex.Operation.DataAccessLayer;
using ZalroDex.Operation.ViewModels;
using ZalroDex.Operation.Widgets;
using ZalroDex.Services;

namespace ZalroDex.Operation.Views.SakeViews
{
    public partial class SakeStyleWindow : Window
    {
        /// <summary>
        /// Only loads the XAML; this window has no code-behind logic of its own.
        /// </summary>
        public SakeStyleWindow()
        {
            InitializeComponent();
        }
    }
}
