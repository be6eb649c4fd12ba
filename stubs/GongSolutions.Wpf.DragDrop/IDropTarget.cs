// Replacement for GongSolutions.Wpf.DragDrop.IDropTarget (the gong-wpf-dragdrop package is not served
// here; this follows its old API with a concrete DropInfo), written from its callers in MovieMan
// (MediaFilePlaylistViewModelBase and the playlist view models).
namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// Handles drops on an element marked with <see cref="DragDrop.IsDropTargetProperty"/>.
    /// </summary>
    public interface IDropTarget
    {
        /// <summary>
        /// Called while data is dragged over the target; sets dropInfo.Effects (None refuses the
        /// drop) and may set dropInfo.DropTargetAdorner.
        /// </summary>
        void DragOver(DropInfo dropInfo);

        /// <summary>
        /// Called when the data is dropped on the target and DragOver allowed it.
        /// </summary>
        void Drop(DropInfo dropInfo);
    }
}
