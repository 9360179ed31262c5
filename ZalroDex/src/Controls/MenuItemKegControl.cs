/*
 * Shows one menu item and marks it as an event beer when a current event highlights its beverage.
 * Construction and each non-null CurrentEvents change run the match, but only when the data
 * context is a menu item. The match sets IsEventBeer, copies the event's highlight text into
 * EventBeerMessage, and switches between the "EventBeer" and "base" visual states. The keg level
 * and hop meter flags are bindable booleans with change callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ZalroDex.Common.Models;
using MenuItemModel = ZalroDex.Common.Models.MenuItem;

namespace ZalroDex.Controls
{
    /// <summary>
    /// Interaction logic for MenuItemKegControl.xaml
    /// </summary>
    public partial class MenuItemKegControl : UserControl
    {
        /// <summary>
        /// Each change goes through OnCurrentEventsChanged, which starts the event match.
        /// </summary>
        public static readonly DependencyProperty CurrentEventsProperty = DependencyProperty.Register(
            "CurrentEvents", typeof(IEnumerable<EventLog>), typeof(MenuItemKegControl),
            new UIPropertyMetadata(null, OnCurrentEventsChanged));

        public static readonly DependencyProperty IsEventBeerProperty =
            DependencyProperty.Register(
                "IsEventBeer", typeof(bool), typeof(MenuItemKegControl), new UIPropertyMetadata(false));

        public static readonly DependencyProperty DisplayKegLevelsProperty = DependencyProperty.Register(
            "DisplayKegLevels", typeof(bool), typeof(MenuItemKegControl), new UIPropertyMetadata(true, OnDisplayKegLevelsChanged));

        public static readonly DependencyProperty DisplayHopMetersProperty = DependencyProperty.Register(
            "DisplayHopMeters", typeof(bool), typeof(MenuItemKegControl), new UIPropertyMetadata(true, OnDisplayHopMetersChanged));

        /// <summary>
        /// Handles the display of the MenuItemControl
        /// </summary>
        public MenuItemKegControl()
        {
            InitializeComponent();

            // Both conditions must hold; otherwise only the flag is cleared and the visual state
            // is left alone.
            if(DataContext is MenuItemModel && CurrentEvents != null)
            {
                CompareEvents();
                return;
            }

            IsEventBeer = false;
        }

        /// <summary>
        /// Returns the event log
        /// </summary>
        public IEnumerable<EventLog> CurrentEvents
        {
            get => (IEnumerable<EventLog>)GetValue(CurrentEventsProperty);
            set => SetValue(CurrentEventsProperty, value);
        }

        /// <summary>
        /// Returns whether the menu item is an event beer
        /// </summary>
        public bool IsEventBeer
        {
            get => (bool)GetValue(IsEventBeerProperty);
            set => SetValue(IsEventBeerProperty, value);
        }

        public bool DisplayKegLevels
        {
            get => (bool)GetValue(DisplayKegLevelsProperty);
            set => SetValue(DisplayKegLevelsProperty, value);
        }

        static void OnDisplayKegLevelsChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var control = (MenuItemKegControl)dependencyObject;
            control.DisplayKegLevels = (bool)dependencyPropertyChangedEventArgs.NewValue;
        }

        public bool DisplayHopMeters
        {
            get => (bool)GetValue(DisplayHopMetersProperty);
            set => SetValue(DisplayHopMetersProperty, value);
        }

        static void OnDisplayHopMetersChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var control = (MenuItemKegControl)dependencyObject;
            control.DisplayHopMeters = (bool)dependencyPropertyChangedEventArgs.NewValue;
        }

        static void OnCurrentEventsChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // A null value is ignored, so clearing the events keeps IsEventBeer and the current
            // visual state as they were.
            if(dependencyPropertyChangedEventArgs.NewValue != null)
            {
                var kegControl = (MenuItemKegControl)dependencyObject;

                if (kegControl.DataContext is MenuItemModel && kegControl.CurrentEvents != null)
                {
                    kegControl.CompareEvents();
                    return;
                }

                kegControl.IsEventBeer = false;
            }
        }

        void CompareEvents()
        {
            // Any exception during the match ends the call silently, and whatever was set before
            // the failure stays as it is.
            try
            {
                // Get the MenuItem
                var item = (MenuItemModel)DataContext;

                // A missing item or product detail resets the control to the plain "base" state.
                if (item?.MenuItemProductDetail == null)
                {
                    IsEventBeer = false;
                    VisualStateManager.GoToState(this, "base", false);
                    return;
                }

                if(CurrentEvents != null)
                {
                    // Find any event beer
                    var eventBeers = 
                    CurrentEvents.Where(ce => ((!ce.Event.BeverageListIsExclusionary && ce.Event.AssociatedMenuItemBeverageIds.Contains(item.MenuItemProductDetail.Beverage.Id)) || 
                                               (ce.Event.BeverageListIsExclusionary &&
                                                !ce.Event.AssociatedMenuItemBeverageIds.Contains(item.MenuItemProductDetail.Beverage.Id))) && 
                                                ce.Event.HighlightBeer).Select(ce => ce.Event).FirstOrDefault();
                    if(eventBeers != null)
                    {
                        IsEventBeer = true;
                        EventBeerMessage.Text = eventBeers.BeerHighlightText;
                        // Transitions are turned off, so the change of visual state happens at
                        // once.
                        VisualStateManager.GoToState(this, "EventBeer", false);
                    }
                    else
                    {
                        IsEventBeer = false;
                        VisualStateManager.GoToState(this, "base", false);
                    }
                }
                else
                {
                    IsEventBeer = false;
                    VisualStateManager.GoToState(this, "base", false);
                }
            }
            catch(Exception)
            {
                // Errors are ignored
            }
        }
    }
}
