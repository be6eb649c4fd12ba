using System;

namespace MovieMan.Model.Updater
{
    /// <summary>
    /// One step of the update pipeline (analysis, movie or series web search, artwork). The
    /// manager hands a worker an item it accepts while it is not busy; the worker runs one step in
    /// the background and then raises QueryNextItem with the item.
    /// </summary>
    public interface IUpdateWorker
    {
        bool Busy { get; }

        UpdateAction ValidAction { get; }

        event EventHandler<QueryNextItemEventArgs> QueryNextItem;

        bool AcceptsItem(UpdateItem item);

        void BeginItemStepProcessing(UpdateItem item);

        /// <summary>
        /// Fills the item's name suggestions for this step, or returns null where the step has
        /// none.
        /// </summary>
        ISuggestions GetWebsearchSuggestions(UpdateItem item);
    }
}
