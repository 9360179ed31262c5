using System.Windows;
using System.Windows.Controls;
using ZalroDex.Common.BeverageData;
using ZalroDex.Common.CanopyAccessData;
using ZalroDex.Common.Models;
using ZalroDex.Operation.DataAccessLayer;
using ZalroDex.Operation.Models;
using ZalroDex.Services;
using Telerik.Windows.Controls;
using WPF.MVVMFramework.Controls;

namespace ZalroDex.Operation.Views.WineViews
{
    public partial class GrapeVarietalView
    {
        /// <summary>
        /// Only loads the XAML; this view has no code-behind logic of its own.
        /// </summary>
        public GrapeVarietalView()
        {
            InitializeComponent();
        }
    }
}
