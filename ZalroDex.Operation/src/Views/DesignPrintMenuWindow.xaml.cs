/*
 * Closes the dialog with a true result once the txtCloseWindow text box reads exactly "True",
 * unless a result is already set.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalroDex.Operation.Views;

public partial class DesignPrintMenuWindow
{
    public DesignPrintMenuWindow()
    {
        InitializeComponent();
    }

    private void CloseWindowTextChanged(object sender, TextChangedEventArgs e)
    {
        if (txtCloseWindow.Text.Equals("True") && !DialogResult.HasValue)
        {
            DialogResult = true;
        }
    }
}
