/*
 * Creates the printed menu template list window from its markup alone.
 */
using System.Windows;

namespace ZalroDex.Operation.Views;

public partial class PrintedMenuTemplateListWindow
{
    public PrintedMenuTemplateListWindow()
    {
        InitializeComponent();
    }
}
