/*
 * The constructor only builds the window from its XAML markup; the code-behind adds no behaviour
 * of its own.
 */
using System.Windows;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Interaction logic for EvaluatePricingFormulaWindow.xaml
    /// </summary>
    public partial class EvaluatePricingFormulaWindow : Window
    {
        public EvaluatePricingFormulaWindow()
        {
            InitializeComponent();
        }
    }
}
