using System.Windows;

namespace ZalroDex.Operation.Views;

public partial class DistributorWindow
{
    /// <summary>
    /// The window's content lives in its markup.
    /// </summary>
    public DistributorWindow()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Saves through the view model; a distributor with a name is saved, so the dialog closes
    /// with a true result and its opener reloads the list.
    /// </summary>
    private void SaveButton_OnClick(object sender, RoutedEventArgs e)
    {
        var viewModel = (ViewModels.DistributorViewModel)DataContext;
        viewModel.SaveDistributor();
        if (!string.IsNullOrWhiteSpace(viewModel.Distributor.DistributorName))
        {
            DialogResult = true;
        }
    }
}
