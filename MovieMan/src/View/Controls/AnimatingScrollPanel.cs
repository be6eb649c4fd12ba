using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Point = System.Windows.Point;
using System.Diagnostics;

namespace MovieMan.View.Controls {
    /// <summary>
    /// Implements a panel that can provide animated scrolling.
    /// Derivate from this class to create a scrolling panel.
    /// </summary>
    public abstract class AnimatingScrollPanel : Panel, IScrollInfo {
        /// <summary>
        /// Only the CLR setters below forward these values to the offsets. WPF sets a dependency
        /// property directly and bypasses the wrapper, so a binding or animation that targets the
        /// property changes the stored value without scrolling.
        /// </summary>
        protected static readonly DependencyProperty HorizontalAnimationOffsetProperty = DependencyProperty.Register(
            "HorizontalAnimationOffset", typeof(double), typeof(AnimatingScrollPanel),
            new PropertyMetadata(0.0d));

        protected static readonly DependencyProperty VerticalAnimationOffsetProperty = DependencyProperty.Register(
            "VerticalAnimationOffset", typeof(double), typeof(AnimatingScrollPanel),
            new PropertyMetadata(0.0d));

        private readonly DoubleAnimation hanimation;
        /// <summary>
        /// Clocks of the latest animations on X and Y. A replaced clock still completes, and only
        /// the latest one may release its property.
        /// </summary>
        private AnimationClock hclock;
        private AnimationClock vclock;
        /// <summary>
        /// Scrolling moves the content through this translate transform instead of re-arranging
        /// children. X and Y hold the negated offsets, so a horizontal offset of 200 is X = -200,
        /// and child rects from arrange stay in unscrolled content coordinates.
        /// </summary>
        private readonly TranslateTransform scrollTransformation = new TranslateTransform();

        private readonly DoubleAnimation vanimation;

        private bool canHorizontallyScroll;
        private bool canVerticallyScroll;
        private ScrollViewer scrollOwner;

        private Size extent;
        private Size viewportSize;

        protected AnimatingScrollPanel() {
            // The whole scroll state lives in this transform, so replacing RenderTransform
            // elsewhere would detach the offsets from what is drawn.
            this.RenderTransform = this.scrollTransformation;

            // Accelerates for the first half and decelerates for the second (the ratios sum to 1),
            // over one second, with no constant-speed phase.
            this.hanimation = new DoubleAnimation {
                AccelerationRatio = 0.5,
                DecelerationRatio = 0.5,
                Duration = new Duration(TimeSpan.FromSeconds(1.0d))
            };
            // While animating, X changes without going through the offset setters, so the owner is
            // told only once the animation ends. Its scroll bars then jump to the final offset.
            // The finished animation is released with X kept at its end value, so later offset
            // sets move the content again.
            this.hanimation.Completed += (s, a) => {
                if (s == this.hclock) {
                    var x = this.scrollTransformation.X;
                    this.scrollTransformation.ApplyAnimationClock(TranslateTransform.XProperty, null);
                    this.scrollTransformation.X = x;
                }
                this.NotifyScrollOwner();
            };
            this.vanimation = new DoubleAnimation {
                AccelerationRatio = 0.5,
                DecelerationRatio = 0.5,
                Duration = new Duration(TimeSpan.FromSeconds(1.0d))
            };
            this.vanimation.Completed += (s, a) => {
                if (s == this.vclock) {
                    var y = this.scrollTransformation.Y;
                    this.scrollTransformation.ApplyAnimationClock(TranslateTransform.YProperty, null);
                    this.scrollTransformation.Y = y;
                }
                this.NotifyScrollOwner();
            };
        }

        /// <summary>
        /// Specifies whether panel can scroll horizontally
        /// </summary>
        public bool CanHorizontallyScroll {
            get { return this.canHorizontallyScroll; }
            set { this.canHorizontallyScroll = value; }
        }

        /// <summary>
        /// Specifies whether panel can scroll vertically
        /// </summary>
        public bool CanVerticallyScroll {
            get { return this.canVerticallyScroll; }
            set { this.canVerticallyScroll = value; }
        }

        /// <summary>
        /// The height (in pixels) of the complete content. E.g., how much there is to scroll in height.
        /// </summary>
        public double ExtentHeight {
            get { return this.Extent.Height; }
        }

        /// <summary>
        /// The width (in pixels) of the complete content. E.g., how much there is to scroll in width.
        /// </summary>
        public double ExtentWidth {
            get { return this.Extent.Width; }
        }

        /// <summary>
        /// ScrollViewer owning this panel
        /// </summary>
        public ScrollViewer ScrollOwner {
            get { return this.scrollOwner; }
            set { this.scrollOwner = value; }
        }

        /// <summary>
        /// Height (in pixels) of the scrollable content in this panel.
        /// </summary>
        public double ViewportHeight {
            get { return this.ViewportSize.Height; }
        }

        /// <summary>
        /// Width (in pixels) of the scrollable content in this panel.
        /// </summary>
        public double ViewportWidth {
            get { return this.ViewportSize.Width; }
        }

        /// <summary>
        /// Gets or sets the horizontal animation offset.
        /// This is used internally by the panel to animate the scroll.
        /// Do NOT touch.
        /// </summary>
        public double HorizontalAnimationOffset {
            get { return (double)this.GetValue(HorizontalAnimationOffsetProperty); }
            set {
                this.SetValue(HorizontalAnimationOffsetProperty, value);
                this.PropagateAnimationValue(value, true);
            }
        }

        /// <summary>
        /// Gets or sets the vertical animation offset.
        /// This is used internally by the panel to animate the scroll.
        /// Do NOT touch.
        /// </summary>
        public double VerticalAnimationOffset {
            get { return (double)this.GetValue(VerticalAnimationOffsetProperty); }
            set {
                this.SetValue(VerticalAnimationOffsetProperty, value);
                this.PropagateAnimationValue(value, false);
            }
        }

        /// <summary>
        /// How far this panel has been scrolled to the left.
        /// </summary>
        public double HorizontalOffset {
            // Reads the effective X, so during an animation this returns the current animated
            // position.
            get { return -this.scrollTransformation.X; }
            protected set {
                this.scrollTransformation.X = -value;
                this.NotifyScrollOwner();
            }
        }

        /// <summary>
        /// How far this panel has been scrolled down.
        /// </summary>
        public double VerticalOffset {
            get { return -this.scrollTransformation.Y; }
            protected set {
                this.scrollTransformation.Y = -value;
                this.NotifyScrollOwner();
                InvalidateArrange();
                Debug.WriteLine("VerticalOffset set to " + -value);
            }
        }

        /// <summary>
        /// Full size of the content in scrollable portion of this panel
        /// </summary>
        protected Size Extent {
            get { return this.extent; }
            set { this.extent = value; }
        }

        /// <summary>
        /// Size of the view (i.e. the visible portion of the panel, where we can see the content)
        /// </summary>
        protected Size ViewportSize {
            get { return this.viewportSize; }
            set { this.viewportSize = value; }
        }

        /// <summary>
        /// Scrolls panel down with GetConstantValue(LineHeight)
        /// </summary>
        public virtual void LineDown() {
            // Line scrolls pass LineScroll and animate. The mouse wheel and page methods below
            // call the public single-argument overloads, which pass ExplicitSet, so they jump at
            // once unless VerifyAnimation is overridden.
            this.SetVerticalOffset(this.VerticalOffset + this.GetConstantValue(ConstantKind.LineHeight), AnimationSource.LineScroll);
        }

        /// <summary>
        /// Scrolls panel left with GetConstantValue(LineWidth)
        /// </summary>
        public virtual void LineLeft() {
            this.SetHorizontalOffset(this.HorizontalOffset - this.GetConstantValue(ConstantKind.LineWidth), AnimationSource.LineScroll);
        }

        /// <summary>
        /// Scrolls panel right with GetConstantValue(LineWidth)
        /// </summary>
        public virtual void LineRight() {
            this.SetHorizontalOffset(this.HorizontalOffset + this.GetConstantValue(ConstantKind.LineWidth), AnimationSource.LineScroll);
        }

        /// <summary>
        /// Scrolls panel up with GetConstantValue(LineHeight)
        /// </summary>
        public virtual void LineUp() {
            this.SetVerticalOffset(this.VerticalOffset - this.GetConstantValue(ConstantKind.LineHeight), AnimationSource.LineScroll);
        }

        /// <summary>
        /// Scrolls panel down with GetConstantValue(MouseWheelHeight)
        /// </summary>
        public virtual void MouseWheelDown() {
            this.SetVerticalOffset(this.VerticalOffset + this.GetConstantValue(ConstantKind.MouseWheelHeight));
        }

        /// <summary>
        /// Scrolls panel left with GetConstantValue(MouseWheelWidth)
        /// </summary>
        public virtual void MouseWheelLeft() {
            this.SetHorizontalOffset(this.HorizontalOffset - this.GetConstantValue(ConstantKind.MouseWheelWidth));
        }

        /// <summary>
        /// Scrolls panel right with GetConstantValue(MouseWheelWidth)
        /// </summary>
        public void MouseWheelRight() {
            this.SetHorizontalOffset(this.HorizontalOffset + this.GetConstantValue(ConstantKind.MouseWheelWidth));
        }

        /// <summary>
        /// Scrolls panel up with GetConstantValue(MouseWheelHeight)
        /// </summary>
        public virtual void MouseWheelUp() {
            this.SetVerticalOffset(this.VerticalOffset - this.GetConstantValue(ConstantKind.MouseWheelHeight));
        }

        /// <summary>
        /// Scrolls panel down with GetConstantValue(PageHeight)
        /// </summary>
        public virtual void PageDown() {
            this.SetVerticalOffset(this.VerticalOffset + this.GetConstantValue(ConstantKind.PageHeight));
        }

        /// <summary>
        /// Scrolls panel left with GetConstantValue(PageWidth)
        /// </summary>
        public virtual void PageLeft() {
            this.SetHorizontalOffset(this.HorizontalOffset - this.GetConstantValue(ConstantKind.PageWidth));
        }

        /// <summary>
        /// Scrolls panel right with GetConstantValue(PageWidth)
        /// </summary>
        public virtual void PageRight() {
            this.SetHorizontalOffset(this.HorizontalOffset + this.GetConstantValue(ConstantKind.PageWidth));
        }

        /// <summary>
        /// Scrolls panel up with GetConstantValue(PageHeight)
        /// </summary>
        public virtual void PageUp() {
            this.SetVerticalOffset(this.VerticalOffset - this.GetConstantValue(ConstantKind.PageHeight));
        }

        /// <summary>
        /// Issued by ScrollViewer when it wants this scroll panel
        /// to scroll to a certain position in horizontal direction.
        /// </summary>
        /// <param name="offset"></param>
        public virtual void SetHorizontalOffset(double offset) {
            // Every call from the hosting ScrollViewer arrives here as ExplicitSet, which the base
            // VerifyAnimation never animates.
            this.SetHorizontalOffset(offset, AnimationSource.ExplicitSet);
        }

        /// <summary>
        /// Issued by ScrollViewer when it wants this scroll panel
        /// to scroll to a certain position in vertical direction.
        /// </summary>
        /// <param name="offset"></param>
        public virtual void SetVerticalOffset(double offset) {
            this.SetVerticalOffset(offset, AnimationSource.ExplicitSet);
        }

        /// <summary>
        /// Fires an scroll animation so that a certain child is visible
        /// </summary>
        /// <param name="visual"></param>
        /// <param name="rectangle"></param>
        public virtual Rect MakeVisible(Visual visual, Rect rectangle) {
            // The child rect is in unscrolled content coordinates, so using its top-left corner as
            // the offsets brings that corner to the viewport's top-left, clamped by
            // ValidateOffset. Both axes animate, and the child rect is returned rather than the
            // requested one.
            var rect = this.GetChildPositionAndSize(visual, rectangle);
            this.SetHorizontalOffset(rect.Left, AnimationSource.MakeVisible);
            this.SetVerticalOffset(rect.Top, AnimationSource.MakeVisible);
            return rect;
        }

        /// <summary>
        /// Validates a offset, ensuring that it cannot move out of the panel bounds.
        /// </summary>
        protected double ValidateOffset(double offset, bool isHorizontal) {
            var viewport = this.ViewportSize;
            // An all-zero viewport with children means RefreshViewport has not run yet, or the
            // panel is laid out at zero size, so clamping would have nothing to measure against
            // and the offset is kept as it is until a real viewport arrives.
            if (viewport == new Size() && this.InternalChildren.Count > 0) {
                return offset;
            }

            // Example with extent 1000 and viewport 400: -5 gives 0, 700 gives 600, 300 stays 300.
            // When the content is smaller than the viewport, every offset becomes 0.
            if (isHorizontal) {
                if (offset < 0 || this.Extent.Width < this.ViewportSize.Width) {
                    return 0;
                }
                if ((offset + this.ViewportSize.Width) > this.Extent.Width) {
                    return this.Extent.Width - this.ViewportSize.Width;
                }
                return offset;
            } else {
                if (offset < 0 || this.Extent.Height < this.ViewportSize.Height) {
                    return 0;
                }
                if ((offset + this.ViewportSize.Height) > this.Extent.Height) {
                    return this.Extent.Height - this.ViewportSize.Height;
                }
                return offset;
            }
        }

        /// <summary>
        /// Notifies ScrollOwner that scroll info is changed
        /// </summary>
        protected void NotifyScrollOwner() {
            if (this.ScrollOwner != null) {
                this.ScrollOwner.InvalidateScrollInfo();
            }
        }

        protected enum ConstantKind {
            LineHeight,
            LineWidth,
            PageHeight,
            PageWidth,
            MouseWheelHeight,
            MouseWheelWidth
        }

        /// <summary>
        /// Line steps are 16 px, wheel steps three lines (48 px), and pages one viewport. The wheel
        /// values call back through this virtual method, so overriding LineHeight or LineWidth also
        /// changes the wheel step.
        /// </summary>
        protected virtual double GetConstantValue(ConstantKind constant) {
            switch (constant) {
                case ConstantKind.LineHeight:
                    return 16;
                case ConstantKind.LineWidth:
                    return 16;
                case ConstantKind.PageHeight:
                    return this.ViewportSize.Height;
                case ConstantKind.PageWidth:
                    return this.ViewportSize.Width;
                case ConstantKind.MouseWheelHeight:
                    return 3 * this.GetConstantValue(ConstantKind.LineHeight);
                case ConstantKind.MouseWheelWidth:
                    return 3 * this.GetConstantValue(ConstantKind.LineWidth);
                default:
                    throw new ArgumentOutOfRangeException("constant");
            }
        }

        /// <summary>
        /// Refreshes the size of the scrollable content in this panel.
        /// This should be called at the end of the ArrangeOverride call in a derivated panel.
        /// </summary>
        /// <param name="totalSizeOfControl"></param>
        protected void RefreshExtent(Size totalSizeOfControl) {
            // Re-clamp after the content size changes so a shrunken extent can't leave the view
            // scrolled past its end. The offset setters also notify the owner.
            this.Extent = totalSizeOfControl;

            this.HorizontalOffset = this.ValidateOffset(this.HorizontalOffset, true);
            this.VerticalOffset = this.ValidateOffset(this.VerticalOffset, false);

            this.NotifyScrollOwner();
        }

        /// <summary>
        /// Refreshes the viewport of the panel.
        /// </summary>
        /// <param name="viewPortSize"></param>
        protected void RefreshViewport(Size viewPortSize) {
            // Same re-clamping as RefreshExtent, for a resized viewport. ValidateOffset keeps the
            // offsets as they are if this gets an empty size while children exist.
            this.ViewportSize = viewPortSize;

            this.HorizontalOffset = this.ValidateOffset(this.HorizontalOffset, true);
            this.VerticalOffset = this.ValidateOffset(this.VerticalOffset, false);

            this.NotifyScrollOwner();
        }

        protected void SetHorizontalOffset(double value, AnimationSource source) {
            value = this.ValidateOffset(value, true);
            // The animate path clamps the value again, which leaves it unchanged because clamping
            // an already clamped value is a no-op.
            if (this.VerifyAnimation(value, source, true)) {
                this.AnimateHorizontalOffset(value);
            } else {
                this.scrollTransformation.ApplyAnimationClock(TranslateTransform.XProperty, null);
                this.HorizontalOffset = value;
            }
        }

        protected void SetVerticalOffset(double value, AnimationSource source) {
            value = this.ValidateOffset(value, false);
            if (this.VerifyAnimation(value, source, false)) {
                this.AnimateVerticalOffset(value);
            } else {
                Debug.WriteLine("Cleared animation, setting to " + value);
                this.scrollTransformation.ApplyAnimationClock(TranslateTransform.YProperty, null);
                this.VerticalOffset = value;
            }
        }

        protected enum AnimationSource {
            LineScroll,
            PageScroll,
            MouseWheelScroll,
            ExplicitSet,
            MakeVisible,
            CustomFlag
        }

        /// <summary>
        /// Override to change which sources animate. ExplicitSet jumps immediately and all other
        /// sources animate; an undefined enum value throws.
        /// </summary>
        protected virtual bool VerifyAnimation(double value, AnimationSource source, bool isHorizontal) {
            switch (source) {
                case AnimationSource.LineScroll:
                case AnimationSource.PageScroll:
                case AnimationSource.MouseWheelScroll:
                case AnimationSource.MakeVisible:
                case AnimationSource.CustomFlag:
                    Debug.WriteLine(string.Format("Verifying animation to {0} from {1} OK", value, source));
                    return true;
                case AnimationSource.ExplicitSet:
                    Debug.WriteLine(string.Format("Verifying animation to {0} from {1} NO", value, source));
                    return false;
                default:
                    throw new ArgumentOutOfRangeException("source");
            }
        }

        private void PropagateAnimationValue(double value, bool isHorizontal) {
            Debug.WriteLine("Propagating");
            if (isHorizontal) {
                this.HorizontalOffset = value;
            } else {
                this.VerticalOffset = value;
            }
        }

        /// <summary>
        /// Animates the horizontal offset of this panel
        /// to a certain value.
        /// </summary>
        /// <param name="value"></param>
        private void AnimateHorizontalOffset(double value) {
            value = this.ValidateOffset(value, true);

            // Starting from the current effective X lets a new scroll continue from wherever a
            // running one is, and the new clock replaces the running animation on X. Both ends
            // are negated to match the transform.
            this.hanimation.From = -this.HorizontalOffset;
            this.hanimation.To = -value;
            this.hclock = this.hanimation.CreateClock();
            this.scrollTransformation.ApplyAnimationClock(TranslateTransform.XProperty, this.hclock);
        }

        /// <summary>
        /// Animates the vertical offset of this panel
        /// to a certain value.
        /// </summary>
        /// <param name="value"></param>
        private void AnimateVerticalOffset(double value) {
            value = this.ValidateOffset(value, false);

            // Same as the horizontal case, on Y.
            this.vanimation.From = -this.VerticalOffset;
            this.vanimation.To = -value;
            this.vclock = this.vanimation.CreateClock();
            this.scrollTransformation.ApplyAnimationClock(TranslateTransform.YProperty, this.vclock);
            Debug.WriteLine("Animation started from " + this.VerticalOffset + " to " + -value);
        }

        /// <summary>
        /// Gets the position and size of a certain child of this panel, in display coordinates,
        /// and relative this panel.
        /// </summary>
        /// <param name="visual"> </param>
        protected abstract Rect GetChildPositionAndSize(Visual visual, Rect rectangle);
    }
}
