namespace FenraNix.Mvvm
{

    /// <summary>
    /// Interface for Views in the MVVM design pattern.
    /// </summary>
    public interface IView
    {

        /// <summary>
        /// Data context of the view.
        /// </summary>
        object DataContext { get; set; }

    }
}
