// Replacement for GongSolutions.Wpf.DragDrop.DropInfo (the gong-wpf-dragdrop package is not served
// here; this is its old concrete class), written from its callers in MovieMan (the playlist view
// models).
using System;
using System.Windows;

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// What is dragged over a drop target, and the target handler's answer.
    /// </summary>
    public class DropInfo
    {
        /// <summary>
        /// Creates the information for one drag over or drop; Effects start at None.
        /// </summary>
        /// <param name="data">The dragged data (see <see cref="Data"/>)</param>
        public DropInfo(object data)
        {
            Data = data;
            Effects = DragDropEffects.None;
        }

        /// <summary>
        /// Gets the dragged data. For a drag started by <see cref="DragDrop.IsDragSourceProperty"/>
        /// it is a List of the dragged items, typed with their most derived common class; for a
        /// drag from elsewhere it is the WPF IDataObject.
        /// </summary>
        public object Data { get; private set; }

        /// <summary>
        /// Gets or sets the effect the drop would have; None refuses the drop.
        /// </summary>
        public DragDropEffects Effects { get; set; }

        /// <summary>
        /// Gets or sets the type of adorner shown on the target while dragging over it (for
        /// example <see cref="DropTargetAdorners.Highlight"/>), or null for none.
        /// </summary>
        public Type DropTargetAdorner { get; set; }
    }
}
