/*
 * Extends the wrapper collection so that a property change on any held item is raised as one
 * ItemChanged event carrying that item's index and the property name. Every path that adds,
 * replaces, removes or clears items attaches or detaches a single shared handler before the base
 * list changes, so items are listened to only while they are held.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace FenraNix.Collections
{
    public class ItemChangedEventArgs : EventArgs
    {
        public ItemChangedEventArgs(int index, string propertyName)
        {
            Index = index;
            ChangedPropertyName = propertyName;
        }

        /// <summary>
        /// Takes the name straight from the handler arguments, so a null or empty property name
        /// passes through unchanged.
        /// </summary>
        public ItemChangedEventArgs(int index, PropertyChangedEventArgs eventArgs)
        {
            Index = index;
            ChangedPropertyName = eventArgs.PropertyName;
        }

        public int Index { get; private set; }

        public string ChangedPropertyName { get; private set; }
    }

    public class ItemsObservingWrapperObservableCollection<TItem, TWrapped> : WrapperObservableCollection<TItem, TWrapped>, IItemChanged
        where TItem : class, INotifyPropertyChanged, IWrapper<TWrapped>
    {

        private readonly PropertyChangedEventHandler itemHandler;

        public ItemsObservingWrapperObservableCollection(ObservableCollection<TWrapped> collectionToWrap, IWrapperFactory<TItem, TWrapped> factory)
            : base(collectionToWrap, factory)
        {
            this.itemHandler = GotPropertyChanged;

            // The base constructor fills Items before itemHandler is assigned here, so the
            // starting items are subscribed in this loop.
            foreach (TItem item in this.Items)
            {
                item.PropertyChanged += itemHandler;
            }
        }

        public event EventHandler<ItemChangedEventArgs> ItemChanged;

        protected override void ClearItems()
        {
            foreach (TItem item in this.Items)
            {
                item.PropertyChanged -= itemHandler;
            }

            base.ClearItems();
        }

        protected override void InsertItem(int index, TItem item)
        {
            item.PropertyChanged += itemHandler;
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            // The item still at index is read before base removal so its handler can be detached.
            this[index].PropertyChanged -= itemHandler;
            base.RemoveItem(index);
        }

        protected override void SetItem(int index, TItem item)
        {
            // The old item is detached before the new one is attached, so setting the same
            // instance again leaves it subscribed as before.
            this[index].PropertyChanged -= itemHandler;
            item.PropertyChanged += itemHandler;
            base.SetItem(index, item);
        }

        protected virtual void GotPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // IndexOf returns the first match, so an item held at both 1 and 4 reports index 1,
            // and an item no longer held reports -1.
            OnItemChanged(this.IndexOf((TItem)sender), args.PropertyName);
        }

        protected virtual void OnItemChanged(int index, string changedPropertyName)
        {
            if (ItemChanged != null)
            {
                ItemChanged(this, new ItemChangedEventArgs(index, changedPropertyName));
            }
        }
    }
}
