namespace ZalroDex.MenuElementViews
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for MenuMEView.xaml
    /// </summary>
    public partial class MenuMEView : UserControl
    {
        public MenuMEView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Binding does not automatically update if properties of an object change.  This pushes
        /// the current value of the Tag binding back to its source so that the bindings see the
        /// changed parameters.
        /// </summary>
        private void ParametersChanged(object sender, RoutedEventArgs e)
        {

            var ex = this.GetBindingExpression(FrameworkElement.TagProperty);
            // GetBindingExpression returns null when Tag is unbound or set directly; then there is
            // no source to push to, so nothing happens.
            if (ex != null) { ex.UpdateSource(); }
        }
    }
}
