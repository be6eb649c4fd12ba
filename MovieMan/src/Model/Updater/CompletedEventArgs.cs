using System;
using System.Collections.Generic;

namespace MovieMan.Model.Updater
{
    /// <summary>
    /// Eventargs for signalling that a multi-episode search is finished and its items are ready for
    /// the episode data step.
    /// </summary>
    public class CompletedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CompletedEventArgs"/> class.
        /// </summary>
        /// <param name="items">The finished episode items.</param>
        public CompletedEventArgs(IEnumerable<UpdateItem> items)
        {
            Items = items;
        }

        /// <summary>
        /// Gets the finished episode items.
        /// </summary>
        public IEnumerable<UpdateItem> Items { get; private set; }
    }
}
