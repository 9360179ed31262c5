// Stand-in for the MVVM framework the project names (WPF.MVVMFramework), written from its callers:
// the XAML attached property that gives a view the view model it names.
using System;
using System.ComponentModel;
using System.Windows;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;

namespace WPF.MVVMFramework.ViewModelLocator
{
    /// <summary>
    /// A view names its view model on its root element:
    /// vml:ViewModelLocator.ViewModel="MainViewModel" with
    /// xmlns:vml="clr-namespace:WPF.MVVMFramework.ViewModelLocator;assembly=WPF.MVVMFramework.Wpf".
    /// Setting it (inside InitializeComponent) creates a new instance of the view model exported under
    /// that name through MEF and makes it the element's DataContext.
    /// </summary>
    public static class ViewModelLocator
    {
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.RegisterAttached(
            "ViewModel", typeof(string), typeof(ViewModelLocator), new PropertyMetadata(null, OnViewModelChanged));

        [ThreadStatic]
        private static FrameworkElement _composingView;

        public static string GetViewModel(DependencyObject element)
        {
            return (string)element.GetValue(ViewModelProperty);
        }

        public static void SetViewModel(DependencyObject element, string value)
        {
            element.SetValue(ViewModelProperty, value);
        }

        /// <summary>
        /// The view whose view model is being created on this thread; a visual state service created
        /// for that view model serves this view.
        /// </summary>
        internal static FrameworkElement ComposingView
        {
            get { return _composingView; }
        }

        private static void OnViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = d as FrameworkElement;
            var name = e.NewValue as string;
            if (view == null || string.IsNullOrEmpty(name) || DesignerProperties.GetIsInDesignMode(d))
            {
                return;
            }
            var outer = _composingView;
            _composingView = view;
            try
            {
                var viewModel = ViewModelRepository.GetViewModel(name);
                view.DataContext = viewModel;
                var window = view as Window;
                if (window != null)
                {
                    window.Closed += (sender, args) => (ViewModelRepository.GetService<IMediator>() as Mediator)?.Unregister(viewModel);
                }
            }
            finally
            {
                _composingView = outer;
            }
        }
    }
}
