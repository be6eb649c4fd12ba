using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace FenraNix.Collections
{
    /// <summary>
    /// <see cref="ObservableCollection"/>, which monitors the <see cref="INotifyPropertyChanged.PropertyChanged"/> event of its items
    /// and fires an <see cref="ItemChanged"/> event when any of its items have raised the <see cref="INotifyPropertyChanged.PropertyChanged"/> event.
    /// </summary>
    /// <typeparam name="T">Class of the items in the collection.</typeparam>
    public class ItemsObservingObservableCollection<T> : ObservableCollection<T>, IItemChanged where T : class, INotifyPropertyChanged
    {
        /// <summary>
        /// A single delegate, created once, is attached to and detached from every item, so each
        /// removal undoes exactly what an insert added.
        /// </summary>
        private readonly PropertyChangedEventHandler itemHandler;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ItemsObservingObservableCollection()
        {
            itemHandler = GotPropertyChanged;
        }

        /// <summary>
        /// When any of the containing items indicates that a property has changed with the <see cref="INotifyPropertyChanged.PropertyChanged"/> event,
        /// this method is called.
        /// </summary>
        /// <param name="sender">Item which raised the event.</param>
        /// <param name="args">Arguments provided in the event.</param>
        protected virtual void GotPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // An item inserted twice is subscribed twice, so one change raises this twice, both
            // times with the index of its first occurrence.
            OnItemChanged(IndexOf((T)sender), args.PropertyName);
        }

        /// <summary>
        /// Fires the <see cref="ItemChanged"/> event.
        /// </summary>
        /// <param name="index">Index of the item which the event is raised.</param>
        /// <param name="changedPropertyName">Property of the inner item which raised the event.</param>
        protected virtual void OnItemChanged(int index, string changedPropertyName)
        {
            // Copied to a local so an unsubscribe between the check and the call cannot leave a
            // null delegate to invoke.
            var ev = ItemChanged;
            if (ev != null)
            {
                ev(this, new ItemChangedEventArgs(index, changedPropertyName));
            }
        }

        /// <summary>
        /// When one of the items indicates that a property has changed with the <see cref="INotifyPropertyChanged.PropertyChanged"/> event,
        /// this event is fired.
        /// </summary>
        public event EventHandler<ItemChangedEventArgs> ItemChanged;

        #region Override methods

        /// <summary>
        /// <see cref="ObservableCollection.ClearItems"/>
        /// </summary>
        protected override void ClearItems()
        {
            // Handlers are detached before the base clears, since the items are unreachable
            // afterwards.
            foreach (T item in Items)
            {
                item.PropertyChanged -= itemHandler;
            }
            base.ClearItems();
        }

        /// <summary>
        /// <see cref="ObservableCollection.InsertItem"/>
        /// </summary>
        protected override void InsertItem(int index, T item)
        {
            // A null item throws here, before the base insert, so the collection stays unchanged.
            item.PropertyChanged += itemHandler;
            base.InsertItem(index, item);
        }

        /// <summary>
        /// <see cref="ObservableCollection.RemoveItem"/>
        /// </summary>
        protected override void RemoveItem(int index)
        {
            // Read before removal, while the index still points at the outgoing item.
            this[index].PropertyChanged -= itemHandler;
            base.RemoveItem(index);
        }

        /// <summary>
        /// <see cref="ObservableCollection.SetItem"/>
        /// </summary>
        protected override void SetItem(int index, T item)
        {
            // The outgoing item is detached first so it stops reporting changes for a slot it has
            // left.
            this[index].PropertyChanged -= itemHandler;
            item.PropertyChanged += itemHandler;
            base.SetItem(index, item);
        }

        #endregion
    }
}
