/*
 * Holds every offered media file and the user's selection, and keeps the combined size of the
 * selection up to date for binding.
 */
namespace MovieMan.ViewModel
{
    using System.Collections.ObjectModel;
    using System.Linq;

    public class ChooseMediaFilesViewModel : ViewModelBase
    {
        public ChooseMediaFilesViewModel()
        {
            this.AllFiles = new ObservableCollection<MediaFileViewModel>();
            this.SelectedItems = new ObservableCollection<MediaFileViewModel>();
            // Any add, remove or reset of the selection makes the view re-read SelectedSize.
            SelectedItems.CollectionChanged += (s, a) => this.OnPropertyChanged("SelectedSize");
        }

        public ObservableCollection<MediaFileViewModel> AllFiles { get; set; }

        public ObservableCollection<MediaFileViewModel> SelectedItems { get; set; }

        public double SelectedSize
        {
            get
            {
                // A FileSize of -1 counts as zero, so sizes 100, -1 and 50 sum to 150.
                return this.SelectedItems.Sum(x => x.FileSize == -1 ? 0 : x.FileSize);
            }
        }

        public override void InitShell()
        {
        }
    }
}
