using System;
using System.Collections.Generic;

namespace MovieMan.Updater.WebSearch
{
    /// <summary>
    /// Event arguments for applying the updates
    /// </summary>
    public class ApplyUpdateProcessEventArgs : EventArgs
    {
        #region public methods

        /// <summary>
        /// Construct the event args
        /// </summary>
        /// <param name="newMedia">The new media to insert</param>
        /// <param name="changedMedia">The changed media to change</param>
        public ApplyUpdateProcessEventArgs(List<WebSearchBase> newMedia, List<WebSearchBase> changedMedia)
        {
            // Both lists are stored as passed in, without copying. UpdateWindow always passes
            // freshly built lists, which may be empty but are never null.
            NewMedia = newMedia;
            ChangedMedia = changedMedia;
        }

        #endregion

        #region members

        /// <summary>
        /// Gets or sets the new media to insert
        /// </summary>
        public List<WebSearchBase> NewMedia { get; set; }

        /// <summary>
        /// Gets or sets the changed media to update
        /// </summary>
        public List<WebSearchBase> ChangedMedia { get; set; }

        #endregion
    }
}
