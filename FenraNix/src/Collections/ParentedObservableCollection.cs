using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace FenraNix.Collections
{
    /// <summary>
    /// Keeps every item's Parent equal to this collection's Parent, on insert, on replace and
    /// whenever Parent is reassigned.
    /// </summary>
    public class ParentedObservableCollection<TItem, TParent> : ObservableCollection<TItem>, IParented<TParent>
        where TItem : IParented<TParent>
    {
        private TParent parent;

        public ParentedObservableCollection(TParent parent)
        {
            Parent = parent;
        }

        /// <summary>
        /// base(collection) copies items without going through InsertItem, so setting Parent below
        /// is what assigns the parent to these initial items.
        /// </summary>
        public ParentedObservableCollection(TParent parent, IEnumerable<TItem> collection)
            : base(collection)
        {
            Parent = parent;
        }

        public TParent Parent
        {
            get
            {
                return parent;
            }

            // Reassigning Parent rewrites Parent on every item already held.
            set
            {
                parent = value;
                foreach (TItem item in this)
                {
                    item.Parent = value;
                }
            }
        }

        /// <summary>
        /// Inserts an element into the Collection at the specified index and propagates the
        /// CollectionChanged event for each change.
        /// </summary>
        /// <param name="index">The zero-based index at which item should be inserted.</param>
        /// <param name="item">The object to insert.</param>
        ///   
        /// <exception cref="T:System.ArgumentOutOfRangeException">
        /// <paramref name="index"/> is less than zero
        ///   -or-
        /// <paramref name="index"/> is greater than <see cref="P:System.Collections.ObjectModel.ObservableCollection`1.Count"/>.
        ///             </exception>
        protected override void InsertItem(int index, TItem item)
        {
            // The parent is assigned before the base insert, so CollectionChanged handlers already
            // see it set.
            item.Parent = Parent;
            base.InsertItem(index, item);
        }

        /// <summary>
        /// A replacing item is parented as an inserted one.
        /// </summary>
        protected override void SetItem(int index, TItem item)
        {
            item.Parent = Parent;
            base.SetItem(index, item);
        }
    }
}
