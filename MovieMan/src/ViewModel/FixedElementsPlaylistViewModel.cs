using FenraNix.Mvvm;
using FenraNix.Collections;
using GongSolutions.Wpf.DragDrop;
using MovieMan.Model;
using MovieMan.Model.Playlists;
using MovieMan.ViewModel.Factories;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace MovieMan.ViewModel
{
    /// <summary>
    /// Wraps a FixedElementsPlaylist for display; totals, name and view are read from and written
    /// to the wrapped playlist, and the file list mirrors its Files collection.
    /// </summary>
    public class FixedElementsPlaylistViewModel : MediaFilePlaylistViewModelBase, FenraNix.Collections.IWrapper<MovieMan.Model.Playlists.FixedElementsPlaylist>
    {
        // Fields
        private FixedElementsPlaylist _Inner;
        /// <summary>
        /// Kept in step with Inner.Files, so adding to or removing from Inner.Files is enough to
        /// update the bound list and the totals.
        /// </summary>
        private WrapperObservableCollection<MediaFileListViewModel, MediaFile> _Files;

        /// <summary>
        /// The commands stay null until InitShell runs; the constructor does not create them.
        /// </summary>
        private InjectionCommand _RaiseDeletePlaylist;
        private InjectionCommand _RaiseExportPlaylist;
        private InjectionCommand _RaiseRenamePlaylist;
        private InjectionCommand _RaiseDuplicatePlaylist;
        private InjectionCommand _AddMediaFileCollectionCommand;
        private InjectionCommand _AddElementsCollectionCommand;

        /// <summary>
        /// Instantiates a new instance of the <see cref="FixedElementsPlaylistViewModel"/> class.
        /// </summary>
        /// <param name="inner">The playlist wrapped by the view model.</param>
        public FixedElementsPlaylistViewModel(FixedElementsPlaylist inner)
        {
            // Set new model
            this.Inner = inner;

            // Create wrapper collection
            this.Files = new WrapperObservableCollection<MediaFileListViewModel, MediaFile>(this.Inner.Files, new MediaFileListViewModelFactory());

            // Add handler for raising a events for collection property
            this.Files.CollectionChanged += (s, a) =>
            {
                // TotalSize and TotalDuration are computed by the playlist, so any change to the
                // file list must raise both.
                this.OnPropertyChanged("TotalSize");
                this.OnPropertyChanged("TotalDuration");
            };
        }

        #region Properties
        /// <summary>
        /// Gets the playlist wrapped by the view model.
        /// </summary>
        public FixedElementsPlaylist Inner { get { return _Inner; } private set { _Inner = value; } }

        #region IPlaylistViewModel
        /// <summary>
        /// Gets the name of the playlist.
        /// </summary>
        public override string Name
        {
            // The name lives only on the wrapped playlist; this view model keeps no copy of its
            // own.
            get { return this.Inner.Name; }
            set
            {
                // Written to the model before the notification, so bindings read the new value.
                this.Inner.Name = value;
                this.OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Gets the total duration of all files inside this <see cref="IPlaylistViewModel"/>.
        /// </summary>
        public TimeSpan TotalDuration { get { return this.Inner.TotalDuration; } }

        /// <summary>
        /// Gets the total filesize in bytes of all files inside this <see cref="IPlaylistViewModel"/>.
        /// </summary>
        public long TotalSize { get { return this.Inner.TotalSize; } }
        #endregion

        /// <summary>
        /// Gets the files inside the playlist.
        /// </summary>
        public WrapperObservableCollection<MediaFileListViewModel, MediaFile> Files { get { return _Files; } private set { _Files = value; } }

        /// <summary>
        /// Gets all cover and fanart files in this playlist
        /// </summary>
        public List<string> AllArtwork { get { return this.Files.SelectMany(file => file.CoverPaths).Concat(this.Files.SelectMany(file => file.FanartPaths)).ToList(); } }

        #region IMediaFilePlaylistViewModel
        /// <summary>
        /// Get or sets the view to be used by the items inside this playlist.
        /// </summary>
        public override MainViewKind View
        {
            // The view kind is stored on the playlist, so each playlist keeps its own view choice.
            get { return this.Inner.View; }
            set
            {
                this.Inner.View = value;
                this.OnPropertyChanged("View");
            }
        }
        #endregion

        /// <summary>
        /// Delete this playlist
        /// </summary>
        public InjectionCommand RaiseDeletePlaylist { get { return _RaiseDeletePlaylist; } private set { _RaiseDeletePlaylist = value; } }

        /// <summary>
        /// Export this playlist
        /// </summary>
        public InjectionCommand RaiseExportPlaylist { get { return _RaiseExportPlaylist; } private set { _RaiseExportPlaylist = value; } }

        /// <summary>
        /// Rename this playlist
        /// </summary>
        public InjectionCommand RaiseRenamePlaylist { get { return _RaiseRenamePlaylist; } private set { _RaiseRenamePlaylist = value; } }

        /// <summary>
        /// Duplicate this playlist
        /// </summary>
        public InjectionCommand RaiseDuplicatePlaylist { get { return _RaiseDuplicatePlaylist; } private set { _RaiseDuplicatePlaylist = value; } }

        /// <summary>
        /// Add the selected mediafiles from the mediafiles browser view to the current playlist
        /// </summary>
        public InjectionCommand AddMediaFileCollectionCommand { get { return _AddMediaFileCollectionCommand; } private set { _AddMediaFileCollectionCommand = value; } }

        /// <summary>
        /// Add the selected elements from the playlists view to the current playlist
        /// </summary>
        public InjectionCommand AddElementCollectionCommand { get { return _AddElementsCollectionCommand; } private set { _AddElementsCollectionCommand = value; } }
        #endregion

        #region Methods
        #region IPlaylistViewModel
        /// <summary>
        /// Initialize the shell: Everything which should be done NOT in constructor
        /// </summary>
        public override void InitShell()
        {
            // Create command list
            this.RaiseDeletePlaylist = new InjectionCommand(param => Controller.Current.IndexViewModel.DeletePlaylistCommand.Execute(this.Inner));
            // Delete and export pass the model, while rename and duplicate pass this view model,
            // so each index command receives a different argument type.
            this.RaiseExportPlaylist = new InjectionCommand(param => Controller.Current.IndexViewModel.ExportPlaylistCommand.Execute(this.Inner));
            this.RaiseRenamePlaylist = new InjectionCommand(param => Controller.Current.IndexViewModel.RenamePlaylistCommand.Execute(this));
            this.RaiseDuplicatePlaylist = new InjectionCommand(param => Controller.Current.IndexViewModel.DuplicatePlaylistCommand.Execute(this));
            // Reads the browser selection when the command runs, not when it is created. The
            // right-click on this playlist shows it and clears the selection; then the selection
            // from before is taken.
            this.AddMediaFileCollectionCommand = new InjectionCommand(x => this.AddMediaFileCollection(Controller.Current.ItemsViewModel.SelectedItems.Count > 0
                ? Controller.Current.ItemsViewModel.SelectedItems.ToList() : Controller.Current.ItemsViewModel.SelectedBefore));
            // The command parameter is cast directly, so a parameter of another type throws
            // InvalidCastException when the command runs.
            this.AddElementCollectionCommand = new InjectionCommand(param => this.AddElementsToPlaylist((IEnumerable<MediaFileListViewModel>)param));
        }

        /// <summary>
        /// Called during drag and drop operation
        /// </summary>
        /// <param name="dropInfo"></param>
        public override void DragOver(DropInfo dropInfo)
        {
            // When dragging over mediafileitemsviewmodel
            if(dropInfo.Data is IEnumerable<MediaFileViewModel>)
            {
                // Set drop cursor
                dropInfo.Effects = DragDropEffects.Move;

                // Create adorner on drop
                dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
            }
        }

        /// <summary>
        /// Called after a drag and drop operation
        /// </summary>
        /// <param name="dropInfo"></param>
        public override void Drop(DropInfo dropInfo)
        {
            // Drop data that is not an IEnumerable of MediaFileViewModel makes
            // AddMediaFileCollection throw; DragOver only offers the drop for that type.
            this.AddMediaFileCollection(dropInfo.Data);
        }
        #endregion

        /// <summary>
        /// Removes the specified files from the playlist
        /// </summary>
        /// <param name="files"></param>
        public void RemoveMediaFiles(IEnumerable<MediaFileListViewModel> files)
        {
            // Removes by the wrapped MediaFile, so files missing from the playlist are skipped
            // and, if a file appears more than once, only its first occurrence is removed.
            foreach (var item in files)
            {
                // Removing from the model is enough; the wrapper collection follows it and raises
                // the total notifications.
                this.Inner.Files.Remove(item.Inner);
            }
        }

        #region IWrapper
        /// <summary>
        /// Check if the provided object is the object wrapped by this object
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool IsWrapping(FixedElementsPlaylist item)
        {
            // Compares wrapped playlists; this is what lets the wrapper collection find the view
            // model for a given model.
            return this.Inner.Equals(item);
        }

        /// <summary>
        /// Check if the provided object is equal to this object
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Two view models are equal when they wrap equal playlists, even if they are different
            // instances.
            if (obj is FixedElementsPlaylistViewModel)
            {
                // The "as" cast cannot return null here because the type check above has already
                // passed.
                return (obj as FixedElementsPlaylistViewModel).Inner.Equals(this.Inner);
            }
            // Returns false for null and for any other type.
            return false;
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Takes object because it serves both the command and drag and drop, which hands over
        /// untyped data.
        /// </summary>
        private void AddMediaFileCollection(object data)
        {
            // An empty sequence passes the check and adds nothing.
            if (data is IEnumerable<MediaFileViewModel>)
            {
                foreach (var item in data as IEnumerable<MediaFileViewModel>)
                {
                    // Duplicates are not filtered, so the same file can be added to the playlist
                    // more than once.
                    this.Inner.Files.Add(item.Inner);
                }
            }
            else
            {
                // Any other type is rejected loudly instead of being ignored.
                throw new InvalidOperationException("Wrong parameter type for add mediafile collection");
            }
        }

        /// <summary>
        /// Adds files taken from another playlist's list view and clears their selection.
        /// </summary>
        private void AddElementsToPlaylist(IEnumerable<MediaFileListViewModel> items)
        {
            // Copies the items first so the loop does not read the source while clearing
            // IsSelected changes it.
            var list = items.ToList();
            foreach (var item in list)
            {
                // Deselects each item before adding it, so a moved item does not stay selected in
                // its source list.
                item.IsSelected = false;
                // Adds the same MediaFile instance rather than a copy, so both playlists share the
                // one model object.
                this.Inner.Files.Add(item.Inner);
            }
        }
        #endregion
        #endregion
    }
}
