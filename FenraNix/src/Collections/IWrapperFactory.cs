namespace FenraNix.Collections
{
    /// <summary>
    /// Wrapper item factory.
    /// </summary>
    /// <typeparam name="TWrapperType">Type of the wrapper item.</typeparam>
    /// <typeparam name="TWrappedType">Type of the item to wrap.</typeparam>
    public interface IWrapperFactory<TWrapperType, TWrappedType> where TWrapperType : IWrapper<TWrappedType>
    {
        /// <summary>
        /// Wraps an item.
        /// </summary>
        TWrapperType WrapItem(TWrappedType item);
    }
}
