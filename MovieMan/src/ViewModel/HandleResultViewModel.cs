using MovieMan.Model;

using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

namespace MovieMan.ViewModel
{
    /// <summary>
    /// Lists media files that failed, each tagged with the name of the process that failed on it.
    /// </summary>
    public class HandleResultViewModel : ViewModelBase
    {
        // Fields
        private ObservableCollection<MediaFileHandleViewModel> _ResultCollection;

        /// <summary>
        /// Default ctor
        /// </summary>
        public HandleResultViewModel()
        {
            // Starts with an empty result list, so bindings never see null.
            this.ResultCollection = new ObservableCollection<MediaFileHandleViewModel>();
        }

        /// <summary>
        /// Results the result view model. Use this if you have more than one result per element *process*.
        /// </summary>
        /// <param name="complexInput">A dictionary where the name is the element *process* and the value the mediafiles which had errors.</param>
        public HandleResultViewModel(Dictionary<string, List<MediaFile>> complexInput)
        {
            // Flattens the dictionary into one list: a file that failed in two processes appears
            // twice, once for each process name.
            List<MediaFileHandleViewModel> list = new List<MediaFileHandleViewModel>();

            // An empty dictionary, or empty file lists, give an empty result collection; a null
            // dictionary throws.
            foreach (KeyValuePair<string, List<MediaFile>> processFilePair in complexInput)
            {
                // Each file is wrapped in a new view model and tagged with the key of the pair
                // being processed.
                list.AddRange(processFilePair.Value.Select(file => new MediaFileHandleViewModel(file) { ProcessName = processFilePair.Key }));
            }

            // Builds the collection once from the full list, so no change notification fires for
            // each item.
            this.ResultCollection = new ObservableCollection<MediaFileHandleViewModel>(list);
        }

        #region Properties
        /// <summary>
        /// Collection of mediafiles and processnames, which had errors
        /// </summary>
        public ObservableCollection<MediaFileHandleViewModel> ResultCollection { get { return _ResultCollection; } private set { _ResultCollection = value; } }
        #endregion

        #region Methods

        /// <summary>
        /// Initialize the shell: Everything which should be done NOT in constructor
        /// </summary>
        public override void InitShell()
        {
        }
        #endregion
    }
}
