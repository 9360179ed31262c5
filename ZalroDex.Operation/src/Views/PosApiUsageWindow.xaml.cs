using System.Windows;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// The store's calls to its point of sale, by hour.
    /// </summary>
    public partial class PosApiUsageWindow : Window
    {
        public PosApiUsageWindow()
        {
            InitializeComponent();
        }
    }
}
