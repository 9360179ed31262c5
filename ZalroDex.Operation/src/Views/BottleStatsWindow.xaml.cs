using System.Windows;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// The sales of one bottle supply.
    /// </summary>
    public partial class BottleStatsWindow : Window
    {
        public BottleStatsWindow()
        {
            InitializeComponent();
        }
    }
}
