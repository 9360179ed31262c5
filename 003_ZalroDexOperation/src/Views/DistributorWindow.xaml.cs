using System.Windows;

namespace ZalroDex.Operation.Views;

public partial class DistributorWindow
{
    /// <summary>
    /// The code-behind holds only the constructor; the window's content lives in its markup.
    /// </summary>
    public DistributorWindow()
    {
        InitializeComponent();
    }
}
