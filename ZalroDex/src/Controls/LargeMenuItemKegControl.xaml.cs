/*
 * A WPF user control that shows a menu item and decides whether an active event highlights its
 * beverage. The check runs when the control is built and whenever CurrentEvents changes to a
 * non-null value, but only if the DataContext is a MenuItem. CompareEvents then scans the events,
 * sets IsEventBeer, fills EventBeerMessage and switches the visual state between "EventBeer" and
 * "base". DisplayKegLevels and DisplayHopMeters are boolean flags that default to true.
 */
using ZalroDex.Common.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MenuItem = ZalroDex.Common.Models.MenuItem;

namespace ZalroDex.Controls
{
    /// <summary>
    /// Interaction logic for LargeMenuItemKegControl.xaml
    /// </summary>
    public partial class LargeMenuItemKegControl : UserControl
    {
        /// <summary>
        /// Defaults to null, and its change callback re-runs the highlight check, so events bound
        /// after construction still update the control.
        /// </summary>
        public static readonly DependencyProperty CurrentEventsProperty =
            DependencyProperty.Register("CurrentEvents", typeof(IEnumerable<EventLog>), typeof(LargeMenuItemKegControl),
                                        new UIPropertyMetadata(null,OnCurrentEventsChanged));

        /// <summary>
        /// Has no callback and is written only by the event check, so it reports the outcome of the
        /// most recent comparison.
        /// </summary>
        public static readonly DependencyProperty IsEventBeerProperty =
            DependencyProperty.Register("IsEventBeer", typeof (bool), typeof (LargeMenuItemKegControl),
                                        new UIPropertyMetadata(false));

        public static readonly DependencyProperty DisplayKegLevelsProperty =
            DependencyProperty.Register("DisplayKegLevels", typeof(bool), typeof(LargeMenuItemKegControl),
                                        new UIPropertyMetadata(true, OnDisplayKegLevelsChanged));

        public static readonly DependencyProperty DisplayHopMetersProperty =
            DependencyProperty.Register("DisplayHopMeters", typeof(bool), typeof(LargeMenuItemKegControl),
                                        new UIPropertyMetadata(true, OnDisplayHopMetersChanged));


        public LargeMenuItemKegControl()
        {
            InitializeComponent();

            // A MenuItem DataContext and a non-null CurrentEvents must both be present after
            // InitializeComponent for the comparison to run here; otherwise the item starts
            // unhighlighted.
            if (DataContext is MenuItem && CurrentEvents != null)
            {
                CompareEvents();
            }
            else
            {
                IsEventBeer = false;
            }

        }

        public IEnumerable<EventLog> CurrentEvents
        {
            get { return (IEnumerable<EventLog>)GetValue(CurrentEventsProperty); }
            set { SetValue(CurrentEventsProperty, value); }
        }

        public bool IsEventBeer
        {
            get { return (bool)GetValue(IsEventBeerProperty); }
            set { SetValue(IsEventBeerProperty, value); }
        }

        public bool DisplayKegLevels
        {
            get { return (bool)GetValue(DisplayKegLevelsProperty); }
            set { SetValue(DisplayKegLevelsProperty, value); }
        }
        static void OnDisplayKegLevelsChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var control = (LargeMenuItemKegControl)dependencyObject;
            control.DisplayKegLevels = (bool)dependencyPropertyChangedEventArgs.NewValue;
        }

        public bool DisplayHopMeters
        {
            get { return (bool)GetValue(DisplayHopMetersProperty); }
            set { SetValue(DisplayHopMetersProperty, value); }
        }
        static void OnDisplayHopMetersChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var control = (LargeMenuItemKegControl)dependencyObject;
            control.DisplayHopMeters = (bool)dependencyPropertyChangedEventArgs.NewValue;
        }

        static void OnCurrentEventsChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // Assigning null does nothing, so IsEventBeer and the visual state keep whatever the
            // previous comparison set. A change of DataContext alone does not trigger a new check.
            if (dependencyPropertyChangedEventArgs.NewValue != null)
            {
                var control = (LargeMenuItemKegControl)dependencyObject;
                if (control.DataContext is MenuItem && control.CurrentEvents != null)
                {
                    control.CompareEvents();
                }
                else
                {
                    control.IsEventBeer = false;
                }
            }
        }

        /// <summary>
        /// Any exception inside the try is swallowed, which leaves IsEventBeer, the message text
        /// and the visual state as they were before the call.
        /// </summary>
        private void CompareEvents()
        {
            try
            {
                // A null DataContext casts to null and takes the "base" branch below. A non-null
                // value that is not a MenuItem throws and is caught.
                var item = (MenuItem)DataContext;
                if(item == null || item.MenuItemProductDetail == null)
                {
                    IsEventBeer = false;
                    VisualStateManager.GoToState(this, "base", false);
                    return;
                }
                if (CurrentEvents != null)
                {
                    // An event matches when its beverage list is inclusive and contains the item's
                    // beverage id, or exclusionary and lacks it, and HighlightBeer is set. For
                    // example, with an exclusionary list {3, 7}, beverage 5 matches and beverage 3
                    // does not. The first match in enumeration order wins.
                    var eventBeer =
                        CurrentEvents.Where(
                            ce => ((!ce.Event.BeverageListIsExclusionary
                                && ce.Event.AssociatedMenuItemBeverageIds.Contains(item.MenuItemProductDetail.Beverage.Id))

                            || (ce.Event.BeverageListIsExclusionary
                                && !ce.Event.AssociatedMenuItemBeverageIds.Contains(item.MenuItemProductDetail.Beverage.Id)))
                                && ce.Event.HighlightBeer)
                                .Select(ce => ce.Event)
                            .FirstOrDefault();

                    if (eventBeer != null)
                    {
                        IsEventBeer = true;
                        // The message shown comes from the matching event, so with several matches
                        // only the first event's text appears.
                        EventBeerMessage.Text = eventBeer.BeerHighlightText;
                        VisualStateManager.GoToState(this, "EventBeer", false);
                    }
                    else
                    {
                        // When no event matches, IsEventBeer is cleared and the control returns to
                        // "base", undoing an earlier highlight.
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
            catch (Exception)
            {

            }
        }
    }
}
