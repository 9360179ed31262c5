// Stand-in for the MVVM framework the project names (WPF.MVVMFramework), written from its callers:
// the visual state service a view model imports as IVisualStateManager, acting on its own view.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using WPF.MVVMFramework.Services.Contracts;

namespace WPF.MVVMFramework.Services.CommonServices
{
    /// <summary>
    /// One instance per view model: it serves the view that ViewModelLocator was composing when it was
    /// created. A state asked for before the view is loaded is applied when it loads.
    /// </summary>
    [Export(typeof(IVisualStateManager))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class VisualStateManagerService : IVisualStateManager
    {
        private readonly FrameworkElement _view;
        private string _pendingState;

        public VisualStateManagerService()
        {
            _view = ViewModelLocator.ViewModelLocator.ComposingView;
            if (_view != null)
            {
                _view.Loaded += OnViewLoaded;
            }
        }

        public void GoToState(string stateName)
        {
            if (_view == null)
            {
                return;
            }
            if (!_view.Dispatcher.CheckAccess())
            {
                _view.Dispatcher.BeginInvoke(new Action(() => GoToState(stateName)));
                return;
            }
            if (!_view.IsLoaded)
            {
                _pendingState = stateName;
                return;
            }
            Apply(stateName);
        }

        private void OnViewLoaded(object sender, RoutedEventArgs e)
        {
            if (_pendingState != null)
            {
                var state = _pendingState;
                _pendingState = null;
                Apply(state);
            }
        }

        /// <summary>
        /// The states sit on an element inside the view (the window's root Grid), so the state is set on
        /// the nearest element of the logical tree that declares it.
        /// </summary>
        private void Apply(string stateName)
        {
            var holder = FindStateHolder(stateName);
            if (holder != null)
            {
                VisualStateManager.GoToElementState(holder, stateName, true);
            }
            else if (_view is Control control)
            {
                VisualStateManager.GoToState(control, stateName, true);
            }
        }

        private FrameworkElement FindStateHolder(string stateName)
        {
            var queue = new Queue<FrameworkElement>();
            queue.Enqueue(_view);
            while (queue.Count > 0)
            {
                var element = queue.Dequeue();
                foreach (VisualStateGroup group in VisualStateManager.GetVisualStateGroups(element) ?? new VisualStateGroup[0])
                {
                    foreach (VisualState state in group.States)
                    {
                        if (state.Name == stateName)
                        {
                            return element;
                        }
                    }
                }
                foreach (var child in LogicalTreeHelper.GetChildren(element))
                {
                    if (child is FrameworkElement childElement)
                    {
                        queue.Enqueue(childElement);
                    }
                }
            }
            return null;
        }
    }
}
