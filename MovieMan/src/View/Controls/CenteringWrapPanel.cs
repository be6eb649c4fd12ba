using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace MovieMan.View.Controls
{
    /// <summary>
    /// Lays children out in lines that wrap when the next child would overflow, then spreads each
    /// line's free space between its children so the line fills the full width (or height, when
    /// vertical).
    /// </summary>
    public class CenteringWrapPanel : Panel
    {
        /// <summary>
        /// Child index to the rectangle it was last arranged in. Cleared at the start of every
        /// arrange pass, so each index is added only once per pass.
        /// </summary>
        private readonly Dictionary<int, Rect> positions = new Dictionary<int, Rect>();

        /// <summary>
        /// Changing this property asks for a new measure, arrange and redraw of the panel.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register(
                "Orientation", typeof (Orientation), typeof (CenteringWrapPanel),
                new PropertyMetadata(Orientation.Horizontal, VisualImportantPropertyChanged));

        /// <summary>
        /// When true, free space also goes before the first and after the last child of a line.
        /// When false, it goes only between children.
        /// </summary>
        public static readonly DependencyProperty MarginAlsoAtEndOfLineProperty =
            DependencyProperty.Register(
                "MarginAlsoAtEndOfLine", typeof (bool), typeof (CenteringWrapPanel),
                new PropertyMetadata(false, VisualImportantPropertyChanged));

        public CenteringWrapPanel() {}

        public Orientation Orientation {
            get { return (Orientation) GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public bool MarginAlsoAtEndOfLine {
            get { return (bool) GetValue(MarginAlsoAtEndOfLineProperty); }
            set { SetValue(MarginAlsoAtEndOfLineProperty, value); }
        }

        /// <summary>
        ///     Allocates Size for it's children.
        /// </summary>
        /// <param name="availableSize"> Maximum Size available for Layout </param>
        protected override Size MeasureOverride(Size availableSize) {
            // Line breaking here must match ArrangeOverride, or the desired size will disagree
            // with the arranged layout.
            if (Orientation == Orientation.Horizontal) {
                double availableLineWidth = availableSize.Width;
                double currentLineWidth = 0;

                int lineChildrenCount = 0;
                double thislineheight = 0;
                double totalwidth = 0;
                double totalheight = 0;
                int count = InternalChildren.Count;
                for (int i = 0; i < count; i++) {
                    var child = InternalChildren[i];
                    // Children are measured against the whole available size, not the space left
                    // in the line, so one child wider than the panel still gets its own line.
                    child.Measure(availableSize);

                    // if does not fit, and not only child, close the line, update and start with new line
                    if (availableLineWidth - currentLineWidth < child.DesiredSize.Width && lineChildrenCount > 0) {
                        totalwidth = Math.Max(currentLineWidth, totalwidth);
                        currentLineWidth = child.DesiredSize.Width;
                        // The child that caused the break is already the first item on the new
                        // line, so the count restarts at 1.
                        lineChildrenCount = 1;
                        totalheight += thislineheight;
                        thislineheight = child.DesiredSize.Height;
                    }
                    else {
                        currentLineWidth += child.DesiredSize.Width;
                        // Size of a line is the width of all children and the height of the tallest child
                        lineChildrenCount++;
                        thislineheight = Math.Max(thislineheight, child.DesiredSize.Height);
                    }
                }

                // Closes the last open line. With no children, the result is 0 x 0.
                totalwidth = Math.Max(currentLineWidth, totalwidth);
                totalheight += thislineheight;

                return new Size(totalwidth, totalheight);
            }
            else { // rotated case
                double availableLineHeight = availableSize.Height;
                double currentLineHeight = 0;

                int lineChildrenCount = 0;
                double thislinewidth = 0;
                double totalwidth = 0;
                double totalheight = 0;
                int count = InternalChildren.Count;
                for (int i = 0; i < count; i++) {
                    var child = InternalChildren[i];
                    child.Measure(availableSize);

                    // if does not fit, and not only child, close the line, update and start with new line
                    if (availableLineHeight - currentLineHeight < child.DesiredSize.Height && lineChildrenCount > 0) {
                        totalheight = Math.Max(currentLineHeight, totalheight);
                        currentLineHeight = child.DesiredSize.Height;
                        lineChildrenCount = 1;
                        totalwidth += thislinewidth;
                        thislinewidth = child.DesiredSize.Width;
                    }
                    else {
                        currentLineHeight += child.DesiredSize.Height;
                        // Size of a line is the height of all children and the width of the widest child
                        lineChildrenCount++;
                        thislinewidth = Math.Max(thislinewidth, child.DesiredSize.Width);
                    }
                }

                totalheight = Math.Max(currentLineHeight, totalheight);
                totalwidth += thislinewidth;

                return new Size(totalwidth, totalheight);
            }
        }

        /// <summary>
        ///     Positions the beginning of each line into the respective center of the container.
        /// </summary>
        /// <param name="finalSize"> Final Size of the Container </param>
        protected override Size ArrangeOverride(Size finalSize) {
            // Positions are rebuilt from scratch in every pass.
            Debug.WriteLine("Arranging");

            positions.Clear();
            if (Orientation == Orientation.Horizontal) {
                int childrenStartIndexForLine = 0; // Index of the first child in the current line
                int lineChildrenCount = 0; // Total children in the current line
                double currentLineWidth = 0; // Width size of the current line
                double currentLineHeight = 0; // Maximum height of a child in the current line
                double yoffsetNext = 0; // the y offset for the next line
                double yoffset = 0; // the y offset of the current line

                for (int i = 0; i < InternalChildren.Count; i++) {
                    var child = InternalChildren[i];
                    // Breaks only when the line already has a child, so a line is never empty even
                    // if one child is wider than finalSize.
                    if ((currentLineWidth + child.DesiredSize.Width) > finalSize.Width &&
                        lineChildrenCount > 0) {
                        ArrangeLine(childrenStartIndexForLine, lineChildrenCount, currentLineWidth,
                                    currentLineHeight, finalSize.Width, currentLineHeight, 0, yoffset);
                        // Accumulates Y offset
                        yoffsetNext += currentLineHeight;
                        childrenStartIndexForLine = i;
                        lineChildrenCount = 1;
                        currentLineWidth = child.DesiredSize.Width;
                        yoffset += currentLineHeight;
                        currentLineHeight = child.DesiredSize.Height;
                    }
                    else {
                        lineChildrenCount++;
                        currentLineWidth += child.DesiredSize.Width;// Calculates line size
                        if (child.DesiredSize.Height > currentLineHeight) {
                            currentLineHeight = child.DesiredSize.Height;
                        }
                    }
                }
                if (lineChildrenCount > 0) {
                    ArrangeLine(childrenStartIndexForLine, lineChildrenCount, currentLineWidth,
                                currentLineHeight, finalSize.Width, currentLineHeight, 0, yoffset);
                    yoffsetNext += currentLineHeight;
                }
                // Width is always the full final width, because every line is stretched across it.
                // Height is the sum of the tallest child in each line.
                return new Size(finalSize.Width, yoffsetNext);
            }
            else { // Rotated
                int childrenStartIndexForLine = 0; // Index of the first child in the current line
                int lineChildrenCount = 0; // Total children in the current line
                double currentLineHeight = 0; // Height size of the current line
                double currentLineWidth = 0; // Maximum width of a child in the current line
                double xoffsetNext = 0; // the x offset for the next line
                double xoffset = 0; // the x offset of the current line

                for (int i = 0; i < InternalChildren.Count; i++) {
                    var child = InternalChildren[i];
                    if ((currentLineHeight + child.DesiredSize.Height) > finalSize.Height &&
                        lineChildrenCount > 0) {
                        ArrangeLine(childrenStartIndexForLine, lineChildrenCount, currentLineWidth,
                                    currentLineHeight, currentLineWidth, finalSize.Height, xoffset, 0);
                        // Accumulates X offset
                        xoffsetNext += currentLineWidth;
                        childrenStartIndexForLine = i;
                        lineChildrenCount = 1;
                        currentLineHeight = child.DesiredSize.Height;
                        xoffset += currentLineWidth;
                        currentLineWidth = child.DesiredSize.Width;
                    }
                    else {
                        lineChildrenCount++;
                        currentLineHeight += child.DesiredSize.Height; // Calculates line size
                        if (child.DesiredSize.Width > currentLineWidth) {
                            currentLineWidth = child.DesiredSize.Width;
                        }
                    }
                }
                if (lineChildrenCount > 0) {
                    ArrangeLine(childrenStartIndexForLine, lineChildrenCount, currentLineWidth,
                                currentLineHeight, currentLineWidth, finalSize.Height, xoffset, 0);
                    xoffsetNext += currentLineWidth;
                }
                // Height is always the full final height, and width is the sum of the widest child
                // in each column.
                return new Size(xoffsetNext, finalSize.Height);
            }
        }

        private static void VisualImportantPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ((CenteringWrapPanel) d).InvalidateMeasure();
            ((CenteringWrapPanel) d).InvalidateVisual();
        }

        /// <summary>
        ///     Arranges the position of each line of children.
        /// </summary>
        private void ArrangeLine(int childrenStartIndexForLine, int lineChildrenCount, double totalItemWidth, double totalItemHeight,
                                 double availableLineWidth, double availableLineHeight, double xoffset, double yoffset) {
            if (Orientation == Orientation.Horizontal) {
                double freeLineWidth = availableLineWidth - totalItemWidth;
                // Worked example: 300 of free width with 3 children gives 75 per gap with end
                // margins (four gaps) or 150 without them (two gaps). A line with a single child
                // and no end margins divides by zero, giving an infinite or NaN offset.
                double itemOffset = MarginAlsoAtEndOfLine ? freeLineWidth / (lineChildrenCount + 1) : freeLineWidth / (lineChildrenCount - 1);
                double xoffsetCurrent = MarginAlsoAtEndOfLine ? itemOffset : 0;
                for (int i = 0; i < lineChildrenCount; i++) {
                    UIElement child = InternalChildren[i + childrenStartIndexForLine];

                    // Center the children in the line (might not align when heights diverge too far)
                    double yoffsetCurrent = (availableLineHeight - child.DesiredSize.Height) / 2;
                    Rect bounds = new Rect(new Point(xoffsetCurrent + xoffset, yoffsetCurrent + yoffset), child.DesiredSize);
                    child.Arrange(bounds);

                    // Dictionary.Add throws if the index is already present. This relies on
                    // positions.Clear running first and on each index being arranged only once.
                    positions.Add(i + childrenStartIndexForLine, bounds);

                    xoffsetCurrent += child.DesiredSize.Width + itemOffset;
                }
            }
            else {
                double freeLineHeight = availableLineHeight - totalItemHeight;
                // The vertical version of the gap rule, dividing free height into
                // lineChildrenCount + 1 or lineChildrenCount - 1 gaps.
                double itemOffset = MarginAlsoAtEndOfLine ? freeLineHeight / (lineChildrenCount + 1) : freeLineHeight / (lineChildrenCount - 1);
                double yoffsetCurrent = MarginAlsoAtEndOfLine ? itemOffset : 0;
                for (int i = 0; i < lineChildrenCount; i++) {
                    UIElement child = InternalChildren[i + childrenStartIndexForLine];
                    // Center the children in the line (might not align when widths diverge too far)
                    double xoffsetCurrent = (availableLineWidth - child.DesiredSize.Width) / 2;
                    Rect bounds = new Rect(new Point(xoffset + xoffsetCurrent, yoffset + yoffsetCurrent), child.DesiredSize);
                    child.Arrange(bounds);

                    positions.Add(i + childrenStartIndexForLine, bounds);

                    yoffsetCurrent += child.DesiredSize.Height + itemOffset;
                }
            }
        }
    }
}
