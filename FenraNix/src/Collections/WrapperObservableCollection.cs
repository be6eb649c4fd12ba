/*
 * Keeps a list of wrapper objects that mirrors an ObservableCollection of wrapped values, with one
 * factory-built wrapper per value at the same index. The constructor wraps the current contents
 * and then subscribes to the source. InnerCollectionChanged replays each later Add, Remove,
 * Replace, Move or Reset on this list through the virtual Collection members, so subclasses see
 * every change. Changes flow only inward, and nothing here writes to the wrapped collection. After
 * each replayed change it raises PropertyChanged for the indexer, and for Count where the size
 * changed, then raises CollectionChanged with arguments that describe wrappers rather than wrapped
 * values.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace FenraNix.Collections
{
    public class WrapperObservableCollection<TItem, TWrapped> : Collection<TItem>, INotifyCollectionChanged, INotifyPropertyChanged
        where TItem : IWrapper<TWrapped>
    {
        /// <summary>
        /// These are the property names raised after structural changes; "Item[]" is the name WPF
        /// bindings use for indexer changes.
        /// </summary>
        private const string CountString = "Count";
        private const string IndexerName = "Item[]";

        private readonly ObservableCollection<TWrapped> wrappedCollection;

        private readonly IWrapperFactory<TItem, TWrapped> factory;

        public WrapperObservableCollection(ObservableCollection<TWrapped> collectionToWrap, IWrapperFactory<TItem, TWrapped> factory)
        {
            if (collectionToWrap == null)
            {
                throw new ArgumentNullException("collectionToWrap");
            }

            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }

            // Wrapping in source order means index i here matches index i in the source from the
            // start.
            foreach (TWrapped item in collectionToWrap)
            {
                base.Add(factory.WrapItem(item));
            }

            wrappedCollection = collectionToWrap;
            this.factory = factory;

            collectionToWrap.CollectionChanged += InnerCollectionChanged;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected void OnCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            if (CollectionChanged != null)
            {
                CollectionChanged(this, args);
            }
        }

        private void InnerCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Only NewItems[0] is wrapped, because ObservableCollection reports one item
                    // per Add or Replace. The rebuilt arguments carry the wrapper, so listeners
                    // receive TItem values.
                    TItem addItem = factory.WrapItem((TWrapped)e.NewItems[0]);
                    base.Insert(e.NewStartingIndex, addItem);
                    e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, addItem, e.NewStartingIndex);
                    OnPropertyChanged(IndexerName);
                    OnPropertyChanged(CountString);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // The arguments are built before removal because they need the wrapper that is
                    // still held at OldStartingIndex.
                    e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, base[e.OldStartingIndex], e.OldStartingIndex);
                    // RemoveAt goes through the virtual RemoveItem, so overrides such as handler
                    // detaching still run.
                    RemoveAt(e.OldStartingIndex);
                    OnPropertyChanged(IndexerName);
                    OnPropertyChanged(CountString);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    TItem replaceItem = factory.WrapItem((TWrapped)e.NewItems[0]);
                    e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, replaceItem, base[e.OldStartingIndex], e.OldStartingIndex);
                    SetItem(e.OldStartingIndex, replaceItem);
                    OnPropertyChanged(IndexerName);
                    break;
                case NotifyCollectionChangedAction.Move:
                    TItem moveItem = base[e.OldStartingIndex];
                    // Move is replayed as a remove followed by an insert, and Count is unchanged.
                    // For example, moving index 0 to 2 in [a,b,c] removes a to give [b,c], then
                    // inserts it at 2 to give [b,c,a], which matches the source order.
                    e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, moveItem, e.NewStartingIndex, e.OldStartingIndex);
                    RemoveItem(e.OldStartingIndex);
                    InsertItem(e.NewStartingIndex, moveItem);
                    OnPropertyChanged(IndexerName);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
                    // The list is emptied through the virtual ClearItems, so subclass cleanup
                    // runs.
                    Clear();
                    OnPropertyChanged(IndexerName);
                    OnPropertyChanged(CountString);
                    break;
                default:
                    // Any other action throws before CollectionChanged is raised.
                    throw new ArgumentOutOfRangeException();
            }
            // This is raised last, after the list and the property notifications are updated, so
            // handlers read the new state.
            OnCollectionChanged(e);
        }
    }
}
