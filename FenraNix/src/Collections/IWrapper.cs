namespace FenraNix.Collections
{
    /// <summary>
    /// An item which wraps another.
    /// </summary>
    /// <typeparam name="T">Type of the wrapped item.</typeparam>
    public interface IWrapper<T>
    {
        /// <summary>
        /// Determines whether this wrapper wraps a given item. 
        /// </summary>
        /// <param name="item">Item that may or may not be wrapped by this instance.</param>
        /// <returns>Whether or not the given <paramref name="item"/> is wrapped by this instance.</returns>
        bool IsWrapping(T item);
    }
}
