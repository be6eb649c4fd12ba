/*
 * Carries the item a worker has just finished a step on; PolishedUpdateManager reads UpdatedItem
 * from it to re-sort that item.
 */
using System;

namespace MovieMan.Model.Updater
{
    public class QueryNextItemEventArgs : EventArgs
    {
        private UpdateItem updatedItem;
        public QueryNextItemEventArgs(UpdateItem updatedItem)
        {
            UpdatedItem = updatedItem;
        }

        public UpdateItem UpdatedItem
        {
            get => updatedItem;
            set => updatedItem = value;
        }


    }
}
