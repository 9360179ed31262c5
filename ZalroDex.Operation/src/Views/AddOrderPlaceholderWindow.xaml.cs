/*
 * Backs an order placeholder dialog that opens near the top of the screen with the beverage type
 * box focused. It holds the producer box's text to its selected value and closes with a true
 * result once txtCloseWindow reads "True".
 */
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZalroDex.Operation.Views
{
    /// <summary>
    /// Interaction logic for AddOrderPlaceholderWindow.xaml
    /// </summary>
    public partial class AddOrderPlaceholderWindow
    {
        public AddOrderPlaceholderWindow()
        {
            InitializeComponent();
            Top = 10;
            comboboxBeverageType.Focus();
        }
        private void ComboboxBrewery_OnKeyUp(object sender, KeyEventArgs e)
        {
            // After each key release, typed text that differs from the selected value is
            // overwritten with that value, so only a selection's text stays.
            if (comboboxBeverageProducer.Text != (string) comboboxBeverageProducer.SelectedValue)
            {
                comboboxBeverageProducer.Text = (string) comboboxBeverageProducer.SelectedValue;
            }           
        }

        private void CloseWindowTextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtCloseWindow.Text == "True" && DialogResult == null)
            {
                DialogResult = true;
            }
        }
    }
}
