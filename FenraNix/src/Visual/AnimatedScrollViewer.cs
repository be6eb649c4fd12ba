using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace FenraNix.Visual
{
    /// <summary>
    /// <see cref="ScrollViewer"/> which allows the control or program to animate the movement of the scroll.
    /// </summary>
    /// <remarks>
    /// If the animation (<see cref="HorizontalAnimation"/> or <see cref="VerticalAnimation"/>) has an automatic duration,
    /// the duration is computed from the distance to travel and <see cref="UnitsPerSecond"/>.
    /// </remarks>
    public class AnimatedScrollViewer : ScrollViewer
    {

        #region Dependency properties

        /// <summary>
        /// Property for current horizontal offset. The animation changes this.
        /// </summary>
        public static readonly DependencyProperty CurrentHorizontalOffsetProperty = DependencyProperty.Register("CurrentHorizontalOffset", typeof(double), typeof(AnimatedScrollViewer), new PropertyMetadata(OnHorizontalChanged));
        /// <summary>
        /// Property for current vertical offset. The animation changes this.
        /// </summary>
        public static readonly DependencyProperty CurrentVerticalOffsetProperty = DependencyProperty.Register("CurrentVerticalOffset", typeof(double), typeof(AnimatedScrollViewer), new PropertyMetadata(OnVerticalChanged));

        /// <summary>
        /// Property for animation to apply when the horizontal scroll is moved.
        /// </summary>
        public static readonly DependencyProperty HorizontalAnimationProperty = DependencyProperty.Register("HorizontalAnimation", typeof(DoubleAnimation), typeof(AnimatedScrollViewer), new PropertyMetadata(AnimationChanged));

        /// <summary>
        /// Property for animation to apply when the vertical scroll is moved.
        /// </summary>
        public static readonly DependencyProperty VerticalAnimationProperty = DependencyProperty.Register("VerticalAnimation", typeof(DoubleAnimation), typeof(AnimatedScrollViewer), new PropertyMetadata(AnimationChanged));

        /// <summary>
        /// HorizontalOffset and VerticalOffset are read-only, so these descriptors are how the
        /// control learns that they changed.
        /// </summary>
        private static readonly DependencyPropertyDescriptor HorizontalDescriptor = DependencyPropertyDescriptor.FromProperty(HorizontalOffsetProperty, typeof(ScrollViewer));
        private static readonly DependencyPropertyDescriptor VerticalDescriptor = DependencyPropertyDescriptor.FromProperty(VerticalOffsetProperty, typeof(ScrollViewer));

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public AnimatedScrollViewer()
        {
            // Stored once so that the -= in AnimationChanged removes the same delegate the +=
            // added.
            animationFinished = OnAnimationFinished;
            // Scrolling done by other means is picked up here and recorded while no animation
            // runs. The descriptors hold the viewer while subscribed, so the handlers are removed
            // when it is unloaded and added again when it is loaded.
            HorizontalDescriptor.AddValueChanged(this, HorizontalScrollChanged);
            VerticalDescriptor.AddValueChanged(this, VerticalScrollChanged);
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        #endregion

        #region Accessors

        /// <summary>
        /// Current horizontal offset of the scroll.
        /// </summary>
        public double CurrentHorizontalOffset
        {
            get { return (double)GetValue(CurrentHorizontalOffsetProperty); }
            set { SetValue(CurrentHorizontalOffsetProperty, value); }
        }

        /// <summary>
        /// Current vertical offset of the scroll.
        /// </summary>
        public double CurrentVerticalOffset
        {
            get { return (double)GetValue(CurrentVerticalOffsetProperty); }
            set { SetValue(CurrentVerticalOffsetProperty, value); }
        }

        /// <summary>
        /// Animation to use when the horizontal scroll moves.
        /// </summary>
        public DoubleAnimation HorizontalAnimation
        {
            get { return (DoubleAnimation)GetValue(HorizontalAnimationProperty); }
            set { SetValue(HorizontalAnimationProperty, value); }
        }

        /// <summary>
        /// Speed used to compute the duration of an animation whose duration is automatic.
        /// </summary>
        public double UnitsPerSecond { get; set; }

        /// <summary>
        /// Animation to use when the vertical scroll moves.
        /// </summary>
        public DoubleAnimation VerticalAnimation
        {
            get { return (DoubleAnimation)GetValue(VerticalAnimationProperty); }
            set { SetValue(VerticalAnimationProperty, value); }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Scrolls to a horizontal offset.
        /// </summary>
        /// <param name="offset">Offset to scroll to.</param>
        public void ScrollToHorizontalOffset(double offset)
        {
            // The first call starts the animation on CurrentHorizontalOffset. Each animated value
            // re-enters through OnHorizontalChanged, finds animating set, and takes the base
            // branch, which moves the actual scroll. This method hides rather than overrides the
            // base one, so calls through a ScrollViewer reference do not animate. Without an
            // animation the scroll moves at once.
            var animation = HorizontalAnimation;
            if (!animating && animation != null)
            {
                // Must be set before BeginAnimation, or the first tick would start another
                // animation instead of scrolling.
                animating = true;
                // Starts from the offset last recorded while idle, not from the live offset.
                animation.From = lastHOffset;
                animation.To = offset;
                var automatic = animation.Duration == Duration.Automatic;
                if (automatic)
                {
                    // Duration is distance over speed: scrolling from 100 to 400, or back, at
                    // 150 units per second takes 2 seconds.
                    animation.Duration = TimeSpan.FromSeconds(Math.Abs(offset - lastHOffset) / UnitsPerSecond);
                }
                BeginAnimation(CurrentHorizontalOffsetProperty, animation);
                if (automatic)
                {
                    // The started clock keeps its own copy, so the next scroll computes its own
                    // duration again.
                    animation.Duration = Duration.Automatic;
                }
            }
            else
            {
                base.ScrollToHorizontalOffset(offset);
            }
        }

        /// <summary>
        /// Scrolls to a vertical offset.
        /// </summary>
        /// <param name="offset">Offset to scroll to.</param>
        public void ScrollToVerticalOffset(double offset)
        {
            // Same flow as the horizontal method, driving CurrentVerticalOffset.
            var animation = VerticalAnimation;
            if (!animating && animation != null)
            {
                animating = true;
                animation.From = lastVOffset;
                animation.To = offset;
                var automatic = animation.Duration == Duration.Automatic;
                if (automatic)
                {
                    animation.Duration = TimeSpan.FromSeconds(Math.Abs(offset - lastVOffset) / UnitsPerSecond);
                }
                BeginAnimation(CurrentVerticalOffsetProperty, animation);
                if (automatic)
                {
                    animation.Duration = Duration.Automatic;
                }
            }
            else
            {
                base.ScrollToVerticalOffset(offset);
            }
        }

        private static void AnimationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Reference comparison, so reassigning the same animation object changes no
            // subscription.
            if (e.OldValue != e.NewValue)
            {
                if (e.OldValue != null)
                {
                    ((DoubleAnimation)e.OldValue).Completed -= ((AnimatedScrollViewer)d).animationFinished;
                }
                // Handlers cannot be added to a frozen animation, so frozen ones are left
                // unsubscribed.
                if (e.NewValue != null && !((Freezable)e.NewValue).IsFrozen)
                {
                    ((DoubleAnimation)e.NewValue).Completed += ((AnimatedScrollViewer)d).animationFinished;
                }
            }
        }

        private void OnLoaded(object s, RoutedEventArgs e)
        {
            // Removed first, so the handlers added by the constructor are not added twice.
            HorizontalDescriptor.RemoveValueChanged(this, HorizontalScrollChanged);
            VerticalDescriptor.RemoveValueChanged(this, VerticalScrollChanged);
            HorizontalDescriptor.AddValueChanged(this, HorizontalScrollChanged);
            VerticalDescriptor.AddValueChanged(this, VerticalScrollChanged);
        }

        private void OnUnloaded(object s, RoutedEventArgs e)
        {
            HorizontalDescriptor.RemoveValueChanged(this, HorizontalScrollChanged);
            VerticalDescriptor.RemoveValueChanged(this, VerticalScrollChanged);
        }

        private static void HorizontalScrollChanged(object d, EventArgs e)
        {
            var av = d as AnimatedScrollViewer;
            // While animating, offset changes come from the animation itself. Recording them or
            // writing them back would feed the animation its own output.
            if (av != null && !av.animating)
            {
                av.CurrentHorizontalOffset = av.HorizontalOffset;
                av.lastHOffset = av.HorizontalOffset;
            }
        }

        /// <summary>
        /// Every change to CurrentHorizontalOffset, whether from the animation, a binding or the
        /// setter, is routed into ScrollToHorizontalOffset.
        /// </summary>
        private static void OnHorizontalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var av = d as AnimatedScrollViewer;
            if (av != null)
            {
                av.ScrollToHorizontalOffset((double)e.NewValue);
            }
        }

        private static void OnVerticalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var av = d as AnimatedScrollViewer;
            if (av != null)
            {
                av.ScrollToVerticalOffset((double)e.NewValue);
            }
        }

        private static void VerticalScrollChanged(object d, EventArgs e)
        {
            var av = d as AnimatedScrollViewer;
            if (av != null && !av.animating)
            {
                av.CurrentVerticalOffset = av.VerticalOffset;
                av.lastVOffset = av.VerticalOffset;
            }
        }

        /// <summary>
        /// Completion of either animation ends animating for both axes. Removing both clocks lets
        /// the properties fall back to their local values, so later changes are no longer masked by
        /// the finished animation.
        /// </summary>
        private void OnAnimationFinished(object s, EventArgs args)
        {
            animating = false;
            ApplyAnimationClock(CurrentHorizontalOffsetProperty, null);
            ApplyAnimationClock(CurrentVerticalOffsetProperty, null);
        }

        #endregion

        private readonly EventHandler animationFinished;
        private bool animating;
        /// <summary>
        /// Offsets recorded only while no animation runs. They become the From of the next
        /// animation.
        /// </summary>
        private double lastHOffset;
        private double lastVOffset;

    }
}
