/*
 * Abstract base for playlist view models that accept drag and drop: it adds a renaming flag that
 * raises change notifications and leaves the name, view kind, shell setup and drop handling to
 * subclasses.
 */
using MovieMan.Model;
using GongSolutions.Wpf.DragDrop;

namespace MovieMan.ViewModel
{
    public abstract class MediaFilePlaylistViewModelBase : ViewModelBase, IDropTarget
    {
        private bool isRenaming;

        public bool IsRenaming
        {
            get { return isRenaming; }
            set
            {
                isRenaming = value;
                OnPropertyChanged("IsRenaming");
            }
        }

        public abstract string Name { get; set; }

        public abstract MainViewKind View { get; set; }

        public abstract override void InitShell();

        protected MediaFilePlaylistViewModelBase()
        {
            InitShell();
        }

        public abstract void DragOver(DropInfo dropInfo);

        public abstract void Drop(DropInfo dropInfo);
    }
}
