/*
 * Code-behind for the coffee varietal view control, whose constructor only loads its markup
 * through InitializeComponent; the class keeps no state.
 */
using ZalroDex.Common;
using ZalroDex.Common.Models;
using ZalroDex.Services;
using System.Windows;
using System.Windows.Controls;

namespace ZalroDex.Operation.Views.CoffeeViews
{
    /// <summary>
    /// Interaction logic for CoffeeVariertalView.xaml
    /// </summary>
    public partial class CoffeeVarietalView : UserControl
    {
        public CoffeeVarietalView()
        {
            InitializeComponent();
        }
    }
}
