// Replacement for GongSolutions.Wpf.DragDrop.DropTargetAdorners and its highlight adorner (the
// gong-wpf-dragdrop package is not served here), written from its caller in MovieMan
// (FixedElementsPlaylistViewModel).
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// The adorner types a drop handler can put into <see cref="DropInfo.DropTargetAdorner"/>.
    /// </summary>
    public static class DropTargetAdorners
    {
        /// <summary>
        /// Gets the adorner that highlights the whole drop target.
        /// </summary>
        public static Type Highlight
        {
            get { return typeof(DropTargetHighlightAdorner); }
        }
    }

    /// <summary>
    /// Draws a translucent rectangle over the drop target. It does not take part in hit testing,
    /// so the drag events still reach the target.
    /// </summary>
    public class DropTargetHighlightAdorner : Adorner
    {
        private static readonly Brush Fill = CreateFill();
        private static readonly Pen Border = CreateBorder();

        /// <summary>
        /// Creates the adorner for the given drop target.
        /// </summary>
        public DropTargetHighlightAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            IsHitTestVisible = false;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Fill, Border, new Rect(AdornedElement.RenderSize));
        }

        private static Brush CreateFill()
        {
            var brush = new SolidColorBrush(Color.FromArgb(0x40, 0x33, 0x99, 0xFF));
            brush.Freeze();
            return brush;
        }

        private static Pen CreateBorder()
        {
            var pen = new Pen(new SolidColorBrush(Color.FromRgb(0x33, 0x99, 0xFF)), 2);
            pen.Freeze();
            return pen;
        }
    }
}
