using System;

namespace MovieMan.Model.Updater
{
    /// <summary>
    /// Tells that an item waits for the user; its Issue says what for.
    /// </summary>
    public class ItemIssueEventArgs : EventArgs
    {
        public ItemIssueEventArgs(UpdateItem item)
        {
            Item = item;
        }

        public UpdateItem Item { get; private set; }
    }
}
