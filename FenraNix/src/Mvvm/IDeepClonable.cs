namespace FenraNix.Mvvm
{
    /// <summary>
    /// Interface for objects (usually ViewModels) which are able to be deep-cloned.
    /// </summary>
    /// <typeparam name="T">Class to clone.</typeparam>
    public interface IDeepClonable<T>
    {
        /// <summary>
        /// Create a deep clone of this instance.
        /// </summary>
        /// <returns>Deep cloned instance of the object.</returns>
        T DeepClone();
    }
}
