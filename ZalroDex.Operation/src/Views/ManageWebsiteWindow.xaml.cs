/*
 * Creates the website management window; all of its content is defined in markup.
 */
using System.Windows;

namespace ZalroDex.Operation.Views;

public partial class ManageWebsiteWindow
{
    public ManageWebsiteWindow()
    {
        InitializeComponent();
    }
}
