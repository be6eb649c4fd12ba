using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System;
using System.Diagnostics;

namespace MovieMan.View.Controls {
    /// <summary>
    /// Implements a wrap panel which supports animation and where each row (or column, if orientation
    /// is horizontal) has the items uniformely positioned and centered(based on the available space)
    /// </summary>
    public class AnimatedCenteringWrapPanel : AnimatingScrollPanel {
        /// <summary>
        /// Horizontal fills rows left to right and wraps downward. Vertical fills columns top to
        /// bottom and wraps to the right.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(AnimatedCenteringWrapPanel),
                                        new PropertyMetadata(Orientation.Horizontal, VisualImportantPropertyChanged));
        /// <summary>
        /// When false, the first and last item of each line touch the line edges. When true, the
        /// same gap is also left before the first and after the last item.
        /// </summary>
        public static readonly DependencyProperty MarginAlsoAtEndOfLineProperty =
            DependencyProperty.Register("MarginAlsoAtEndOfLine", typeof(Boolean), typeof(AnimatedCenteringWrapPanel),
                                        new PropertyMetadata(false, VisualImportantPropertyChanged));
        /// <summary>
        /// Arranged rect per child index, in unscrolled content coordinates. It is rebuilt on every
        /// arrange and read by GetChildPositionAndSize for MakeVisible.
        /// </summary>
        readonly Dictionary<int, Rect> positions = new Dictionary<int, Rect>();

        public Orientation Orientation {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public bool MarginAlsoAtEndOfLine {
            get { return (bool)GetValue(MarginAlsoAtEndOfLineProperty); }
            set { SetValue(MarginAlsoAtEndOfLineProperty, value); }
        }

        protected override Size MeasureOverride(Size availableSize) {
            // Sets the viewport before anything can validate offsets. With children present, a
            // zero-size viewport makes ValidateOffset leave the offsets unclamped.
            this.RefreshViewport(availableSize);

            if (this.Orientation == Orientation.Horizontal) {
                double availableWidth = availableSize.Width;
                double lineWidth = 0.0d, totalWidth = 0.0d;
                int lineCount = 0;
                double lineHeight = 0.0d, totalHeight = 0.0d;
                int count = this.InternalChildren.Count;

                for (int i = 0; i < count; i++) {
                    UIElement child = InternalChildren[i];
                    child.Measure(availableSize);

                    // A break happens only when the row already holds an item, so an item wider
                    // than the whole line still gets a row of its own. Example: width 500 and
                    // items 200, 200, 200 give rows of two and one, so the desired size is 400
                    // wide and the sum of both row heights tall.
                    if (availableWidth - lineWidth < child.DesiredSize.Width && lineCount > 0) {
                        // Line break before this element
                        totalWidth = Math.Max(lineWidth, totalWidth);
                        lineWidth = child.DesiredSize.Width;
                        lineCount = 1; // This would be the first element on the next row
                        totalHeight += lineHeight;
                        lineHeight = child.DesiredSize.Height;
                    } else {
                        lineWidth += child.DesiredSize.Width;
                        lineCount++;
                        lineHeight = Math.Max(lineHeight, child.DesiredSize.Height);
                    }
                }
                // The last row also counts
                totalWidth = Math.Max(lineWidth, totalWidth);
                totalHeight += lineHeight;
                return new Size(totalWidth, totalHeight);
            } else {
                double availableHeight = availableSize.Height;
                double lineHeight = 0.0d, totalHeight = 0.0d;
                int lineCount = 0;
                double lineWidth = 0.0d, totalWidth = 0.0d;
                int count = this.InternalChildren.Count;

                for (int i = 0; i < count; i++) {
                    UIElement child = InternalChildren[i];
                    child.Measure(availableSize);

                    // Same rule as the horizontal case, with height as the line axis and columns
                    // added across.
                    if (availableHeight - lineHeight < child.DesiredSize.Height && lineCount > 0) {
                        // Line break before this element
                        totalHeight = Math.Max(lineHeight, totalHeight);
                        lineHeight = child.DesiredSize.Height;
                        lineCount = 1; // This would be the first element on the next column
                        totalWidth += lineWidth;
                        lineWidth = child.DesiredSize.Width;
                    } else {
                        lineHeight += child.DesiredSize.Height;
                        lineCount++;
                        lineWidth = Math.Max(lineWidth, child.DesiredSize.Width);
                    }
                }
                // The last column also counts
                totalHeight = Math.Max(lineHeight, totalHeight);
                totalWidth += lineWidth;
                return new Size(totalWidth, totalHeight);
            }
        }

        protected override Size ArrangeOverride(Size finalSize) {
            Debug.WriteLine("Arranging");

            // ArrangeLine uses Dictionary.Add, which throws on a duplicate key, so the entries
            // from the previous pass must go first.
            this.positions.Clear();
            if (this.Orientation == Orientation.Horizontal) {
                int lineStartIndex = 0; // The index of this element's first child in the Children collection
                int lineCount = 0; // How many items this row has
                double lineWidth = 0.0d, lineHeight = 0.0d; // Accumulated line width and line height
                double lineY = 0.0d; // Place where we'll start the next line
                double totalHeight = 0.0d; // Accumulated total height

                int totalCount = this.InternalChildren.Count;
                for (int i = 0; i < totalCount; i++) {
                    UIElement child = this.InternalChildren[i];

                    // Same break rule as MeasureOverride, but against finalSize, so these rows can
                    // differ from the measured ones when the final width differs from the measured
                    // width.
                    if (lineWidth + child.DesiredSize.Width > finalSize.Width && lineCount > 0) {
                        // Line break before this element
                        // Arrange elements from lineStartIndex upto (but not including) this item on a row
                        ArrangeLine(lineStartIndex, lineCount, lineWidth, lineHeight, finalSize.Width, lineHeight, 0.0d, lineY);
                        totalHeight += lineHeight;

                        lineStartIndex = i; // This element will be the first on the next row
                        lineCount = 1; // There's now one element on the next row
                        lineWidth = child.DesiredSize.Width;
                        lineY += lineHeight;
                        lineHeight = child.DesiredSize.Height;
                    } else {
                        lineCount++;
                        lineWidth += child.DesiredSize.Width;
                        if (child.DesiredSize.Height > lineHeight) {
                            lineHeight = child.DesiredSize.Height;
                        }
                    }
                }
                // Each row spans the full final width, so its spacing fills that width. The row
                // height is its tallest item, which is used for vertical centering.
                if (lineCount > 0) {
                    // Arrange the last row
                    ArrangeLine(lineStartIndex, lineCount, lineWidth, lineHeight, finalSize.Width, lineHeight, 0.0d, lineY);
                    totalHeight += lineHeight;
                }
                // The extent is the full width by the summed row heights. Reporting it re-clamps
                // both offsets.
                Size total = new Size(finalSize.Width, totalHeight);
                this.RefreshExtent(total);
                return total;
            } else {
                int lineStartIndex = 0; // The index of this element's first child in the Children collection
                int lineCount = 0; // How many items this column has
                double lineHeight = 0.0d, lineWidth = 0.0d; // Accumulated line height and line width
                double lineX = 0.0d; // Place where we'll start the next line
                double totalWidth = 0.0d; // Accumulated total width

                int totalCount = this.InternalChildren.Count;
                for (int i = 0; i < totalCount; i++) {
                    UIElement child = this.InternalChildren[i];
                    
                    // Each column spans the full final height and is as wide as its widest item,
                    // which is used for horizontal centering.
                    if (lineHeight + child.DesiredSize.Height > finalSize.Height && lineCount > 0) {
                        // Line break before this element
                        // Arrange elements from lineStartIndex upto (but not including) this item on a column
                        ArrangeLine(lineStartIndex, lineCount, lineWidth, lineHeight, lineWidth, finalSize.Height, lineX, 0.0d);
                        totalWidth += lineWidth;

                        lineStartIndex = i; // This element will be the first on the next column
                        lineCount = 1; // There's now one element on the next column
                        lineHeight = child.DesiredSize.Height;
                        lineX += lineWidth;
                        lineWidth = child.DesiredSize.Width;
                    } else {
                        lineCount++;
                        lineHeight += child.DesiredSize.Height;
                        if (child.DesiredSize.Width > lineWidth) {
                            lineWidth = child.DesiredSize.Width;
                        }
                    }
                }
                if (lineCount > 0) {
                    // Arrange the last column
                    ArrangeLine(lineStartIndex, lineCount, lineWidth, lineHeight, lineWidth, finalSize.Height, lineX, 0.0d);
                    totalWidth += lineWidth;
                }
                // The extent is the summed column widths by the full height.
                Size total = new Size(totalWidth, finalSize.Height);
                this.RefreshExtent(total);
                return total;
            }
        }

        protected override Rect GetChildPositionAndSize(Visual visual, Rect rectangle) {
            // Linear search among direct children. When the loop stops, i is one past the match,
            // hence i - 1 below. The caller's rectangle comes back when the visual isn't a child
            // or has no recorded position.
            int i = 0;
            UIElement child;
            do {
                child = this.InternalChildren[i];
                ++i;
            } while (child != visual && i < this.InternalChildren.Count);

            Rect position;
            if (child == visual && this.positions.TryGetValue(i - 1, out position)) {
                return position;
            }
            return rectangle;
        }

        private static void VisualImportantPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ((AnimatedCenteringWrapPanel)d).InvalidateMeasure();
            ((AnimatedCenteringWrapPanel)d).InvalidateVisual();
        }

        /// <summary>
        /// Arranges a line of elements, uniformely spaced between each other
        /// </summary>
        /// <param name="childrenStartIndexForLine"> </param>
        /// <param name="lineChildrenCount"> </param>
        /// <param name="availableLineWidth"> </param>
        /// <param name="xoffset"> </param>
        /// <param name="yoffset"> </param>
        /// <param name="availableLineHeight"> </param>
        /// <param name="totalItemHeight"> </param>
        /// <param name="totalItemWidth"> </param>
        private void ArrangeLine(int childrenStartIndexForLine, int lineChildrenCount, double totalItemWidth, double totalItemHeight, 
                                 double availableLineWidth, double availableLineHeight, double xoffset, double yoffset) {
            // Example: line 600, three items 100 wide, so the total margin is 300. Without end
            // margin the gap is 150 and items start at 0, 250, 500. With end margin the gap is 75
            // and items start at 75, 250, 425, leaving 75 after the last. A negative total margin
            // makes the gaps negative.
            if (this.Orientation == Orientation.Horizontal) {
                // Calculate total margin
                double totalMargin = availableLineWidth - totalItemWidth;
                // Each element will get margin/(numberOfElements-1) to left and right of it
                double itemMargin = this.MarginAlsoAtEndOfLine ? totalMargin / (lineChildrenCount + 1) : totalMargin / (lineChildrenCount - 1);
                // If margin should be at the side of each line elements, then each item should get separated by 
                // totalMargin/(numberOfElements+1). We sum up code, using itemMargin, as it will just work.
                double accumulatedItemsWidth = this.MarginAlsoAtEndOfLine ? itemMargin : 0.0d;

                // With one item and no end margin, itemMargin is infinite or NaN, but it is only
                // added after each child, so the lone item sits at the line start. With end
                // margin, a lone item is centred.
                for (int i = 0; i < lineChildrenCount; i++) {
                    UIElement child = this.InternalChildren[i + childrenStartIndexForLine];
                    // Align vertically
                    double heightOffset = (availableLineHeight - child.DesiredSize.Height) / 2;
                    Rect rc = new Rect(new Point(accumulatedItemsWidth + xoffset, heightOffset + yoffset), child.DesiredSize);
                    child.Arrange(rc);
                    this.positions.Add(i + childrenStartIndexForLine, rc);
                    accumulatedItemsWidth += child.DesiredSize.Width + itemMargin;
                }
            } else {
                // Calculate total margin
                double totalMargin = availableLineHeight - totalItemHeight;
                // Each element will get margin/(numberOfElements-1) to left and right of it
                double itemMargin = this.MarginAlsoAtEndOfLine ? totalMargin / (lineChildrenCount + 1) : totalMargin / (lineChildrenCount - 1);
                // If margin should be at the side of each line elements, then each item should get separated by 
                // totalMargin/(numberOfElements+1). We sum up code, using itemMargin, as it will just work.
                double accumulatedItemsHeight = this.MarginAlsoAtEndOfLine ? itemMargin : 0.0d;

                for (int i = 0; i < lineChildrenCount; i++) {
                    UIElement child = this.InternalChildren[i + childrenStartIndexForLine];
                    // Align horizontally
                    double widthOffset = (availableLineWidth - child.DesiredSize.Width) / 2;
                    Rect rc = new Rect(new Point(xoffset + widthOffset, yoffset + accumulatedItemsHeight), child.DesiredSize);
                    child.Arrange(rc);
                    this.positions.Add(i + childrenStartIndexForLine, rc);
                    accumulatedItemsHeight += child.DesiredSize.Height + itemMargin;
                }
            }
        }
    }
}
