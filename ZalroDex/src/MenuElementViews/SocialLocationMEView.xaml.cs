namespace ZalroDex.MenuElementViews
{
    using System.Windows.Controls;
    using ZalroDex.MenuElementViewModels;

    /// <summary>
    /// Interaction logic for SocialLocationMEView.xaml
    /// </summary>
    public partial class SocialLocationMEView : UserControl
    {
        public SocialLocationMEView()
        {
            this.InitializeComponent();

            // The carousel runs for the view model's AnimationDuration (longer for more check-ins).
            // A storyboard inside a visual state has no data context to bind to, so the value is
            // copied here; the view model sets it before it goes to the "Carrousel" state.
            var viewModel = this.DataContext as SocialLocationMEViewModel;
            if (viewModel != null)
            {
                viewModel.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(viewModel.AnimationDuration))
                    {
                        this.ScrollKeyFrame.KeyTime = viewModel.AnimationDuration;
                    }
                };
            }
        }
    }
}
