/*
 * Creates the what's new window; its content is defined only in markup.
 */
using System.Windows;

namespace ZalroDex.Operation.Views;

public partial class WhatsNewWindow
{
    public WhatsNewWindow()
    {
        InitializeComponent();
    }
}
