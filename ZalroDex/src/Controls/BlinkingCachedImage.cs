/*
 * Makes a cached image fade in and out on a repeating 30-second storyboard that animates its own
 * Opacity. The constructor builds the storyboard and makes the first UpdateImageState call, which
 * starts it. After that, every change to TimeOn or TimeOff calls UpdateImageState again, which
 * switches the storyboard between running and stopped.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace ZalroDex.Controls
{
    public class BlinkingCachedImage : CachedImage
    {
        public static readonly DependencyProperty TimeOnProperty =
           DependencyProperty.Register("TimeOn", typeof(int), typeof(BlinkingCachedImage), new PropertyMetadata(0, TimeChanged));

        public static readonly DependencyProperty TimeOffProperty =
        DependencyProperty.Register("TimeOff", typeof(int), typeof(BlinkingCachedImage), new PropertyMetadata(0, TimeChanged));
        private bool _isDisplaying;
        private Storyboard _bciStoryboard;


    public BlinkingCachedImage()
        {
            // The fade-in runs from fully transparent to opaque during the first second of each
            // cycle.
            var storyboard1 = new DoubleAnimation()
            {
                From = 0.0,
                To = 1.0,
                Duration = new Duration(TimeSpan.FromSeconds(1))
            };
            Storyboard.SetTarget(storyboard1, this);
            Storyboard.SetTargetProperty(storyboard1, new PropertyPath(OpacityProperty));

            // The fade-out starts five seconds into the cycle, so the image is fully shown from
            // second one to second five. It reaches zero at second six and holds there for the
            // rest of the cycle.
            var storyboard2 = new DoubleAnimation()
            {
                From = 1.0,
                To = 0.0,
                Duration = new Duration(TimeSpan.FromSeconds(1)),
                BeginTime = new TimeSpan(0, 0, 0, 5)
            };
            Storyboard.SetTarget(storyboard2, this);
            Storyboard.SetTargetProperty(storyboard2, new PropertyPath(OpacityProperty));

            // The fixed 30-second Duration sets the length of each repeat, even though the
            // children end after six seconds.
            _bciStoryboard = new Storyboard()
            {
                RepeatBehavior = RepeatBehavior.Forever,
                Duration = new Duration(TimeSpan.FromSeconds(30)),
            };

            _bciStoryboard.Children.Add(storyboard1);
            _bciStoryboard.Children.Add(storyboard2);
            // _isDisplaying starts false, so this first call flips it to true and begins the
            // animation.
            UpdateImageState();
        }

        public int TimeOn
        {
            get { return (int)GetValue(TimeOnProperty); }
            set { SetValue(TimeOnProperty, value); }
        }

        public int TimeOff
        {
            get { return (int)GetValue(TimeOffProperty); }
            set { SetValue(TimeOffProperty, value); }
        }

        private static void TimeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var b = (BlinkingCachedImage)obj;
            b.UpdateImageState();
        }


        private void UpdateImageState()
        {
            // Visibility reflects IsEnabled only at the moment of each call.
            Visibility = IsEnabled ? Visibility.Visible : Visibility.Collapsed;
            // Every call flips the state. For example, the constructor starts the animation, a
            // TimeOn change stops it and a later TimeOff change starts it again.
            _isDisplaying = !_isDisplaying;
            if (_isDisplaying)
            {
               _bciStoryboard.Begin();
               
            }
            else
            {
                
                _bciStoryboard.Stop();
            }
        }
    }
}
