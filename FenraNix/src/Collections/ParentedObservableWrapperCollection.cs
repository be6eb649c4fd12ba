using System.Collections.ObjectModel;
using System.Linq;

namespace FenraNix.Collections
{

    /// <summary>
    /// Anything that holds a settable reference to a parent of type T.
    /// </summary>
    public interface IParented<T>
    {
        T Parent { get; set; }
    }

    /// <summary>
    /// <see cref="WrapperObservableCollection{TItem,TWrapped}"/>
    /// where all <see cref="IParented{T}"/> children have the same <see cref="IParented{T}.Parent"/>.
    /// </summary>
    /// <typeparam name="TItem">Class to wrap the collection in.</typeparam>
    /// <typeparam name="TWrapped">Class of the collection to wrap.</typeparam>
    /// <typeparam name="TParent">Type of the wrappers' children's <see cref="IParented{T}.Parent"/></typeparam>
    public class ParentedObservableWrapperCollection<TItem, TWrapped, TParent> : WrapperObservableCollection<TItem, TWrapped>, IParented<TParent>
        where TItem : IParented<TParent>, IWrapper<TWrapped>
    {
        /// <summary>
        /// Parent of the children of the collection and the wrapper items.
        /// </summary>
        public TParent Parent
        {
            get { return parent; }
            set
            {
                // Stored first, then pushed to every wrapper currently held. Wrappers inserted
                // or replaced later get it in InsertItem or SetItem.
                parent = value;
                foreach (TItem item in this)
                {
                    item.Parent = value;
                }
            }
        }

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="parent">Most top-level parent.</param>
        /// <param name="collectionToWrap">Collection to wrap.</param>
        /// <param name="factory">Factory used to generate new wrapper items.</param>
        public ParentedObservableWrapperCollection(TParent parent, ObservableCollection<TWrapped> collectionToWrap, IWrapperFactory<TItem, TWrapped> factory)
            : base(collectionToWrap, factory)
        {
            // Assigned through the property, not the field, so wrappers already present after the
            // base constructor also receive this parent.
            Parent = parent;
        }

        #endregion

        #region Accessors

        /// <summary>
        /// Get <see cref="IWrapper{T}"/> matching a specified wrapped item.
        /// </summary>
        /// <remarks>Searches through <see cref="Collection{TItem}.Items"/>, so a non-indexed collection will be slow.</remarks>
        /// <param name="item">Wrapped item to search for.</param>
        /// <returns>The wrapper item matching an item in the wrapped collection.</returns>
        /// <exception cref="System.InvalidOperationException"><paramref name="item"/>is not in the collection.</exception>
        public TItem this[TWrapped item]
        {
            // Linear scan. Throws InvalidOperationException when no wrapper, or more than one,
            // wraps the item.
            get { return this.Single(x => x.IsWrapping(item)); }
        }

        #endregion

        #region Override methods

        /// <summary>
        /// <see cref="Collection{TItem}.InsertItem"/>
        /// </summary>
        protected override void InsertItem(int index, TItem item)
        {
            // The wrapper gets the parent before the base insert, so it is already parented once
            // it is in the collection.
            item.Parent = Parent;
            base.InsertItem(index, item);
        }

        /// <summary>
        /// <see cref="Collection{TItem}.SetItem"/>: a replacing wrapper is parented as an inserted one.
        /// </summary>
        protected override void SetItem(int index, TItem item)
        {
            item.Parent = Parent;
            base.SetItem(index, item);
        }

        #endregion

        #region Member variables

        private TParent parent;

        #endregion
    }
}
