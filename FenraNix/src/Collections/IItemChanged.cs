using System;

namespace FenraNix.Collections
{
    /// <summary>
    /// A collection where a child item raises an event.
    /// </summary>
    public interface IItemChanged
    {
        /// <summary>
        /// Child item raises an event.
        /// </summary>
        event EventHandler<ItemChangedEventArgs> ItemChanged;
    }
}
