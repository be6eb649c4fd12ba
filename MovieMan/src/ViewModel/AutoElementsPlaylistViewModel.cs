/*
 * Wraps a playlist model whose files come from filter rules, so a WPF view can bind to its name,
 * view kind, totals, files, artwork and filter. The files are shown through an observable wrapper
 * collection that re-announces TotalSize and TotalDuration on every change, and that collection is
 * rebuilt whenever the model reports a new Files list. Editing follows a fixed order: BeginEdit
 * saves a deep clone, a modal editor window binds to this object, and EndEdit then either deletes
 * the playlist, restores name and filter from the clone, or keeps the edit and refreshes. The
 * command properties stay null until InitShell has run.
 */
using FenraNix.Mvvm;
namespace MovieMan.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows;

    using FenraNix.Collections;

    using GongSolutions.Wpf.DragDrop;

    using MovieMan.Model;
    using MovieMan.Model.Playlists;
    using MovieMan.View;
    using MovieMan.ViewModel.Factories;

    public class AutoElementsPlaylistViewModel : MediaFilePlaylistViewModelBase, IWrapper<AutoElementsPlaylist>, IEditable
    {
        public AutoElementsPlaylistViewModel(AutoElementsPlaylist inner)
        {
            Inner = inner;
            // Each MediaFile in Inner.Files is wrapped in a MediaFileListViewModel built by the
            // factory.
            Files = new WrapperObservableCollection<MediaFileListViewModel, MediaFile>(Inner.Files, new MediaFileListViewModelFactory());
            // The handler ignores its sender and arguments, so the rebuild below can reuse it and
            // call it directly with null to announce the new totals.
            NotifyCollectionChangedEventHandler totalsChanged = (s, a) =>
            {
                OnPropertyChanged("TotalSize");
                OnPropertyChanged("TotalDuration");
            };
            Files.CollectionChanged += totalsChanged;

            // This wrapper is built only once; unlike Files, it is not rebuilt when the model
            // raises PropertyChanged.
            ManualFileBaseList = new WrapperObservableCollection<MediaFileListViewModel, MediaFile>(Inner.ManualFileBaseList, new MediaFileListViewModelFactory());

            // When the model swaps its whole Files list, the old wrapper still points at the old
            // list, so a fresh wrapper is built, listened to and announced with its totals.
            Inner.PropertyChanged += (s, a) =>
            { 
                if (a.PropertyName == "Files")
                {
                    Files = new WrapperObservableCollection<MediaFileListViewModel, MediaFile>(Inner.Files, new MediaFileListViewModelFactory());
                    Files.CollectionChanged += totalsChanged;
                    totalsChanged(Files, null);
                    OnPropertyChanged("Files");
                }
            };
        }

        /// <summary>
        /// Set only by BeginEdit and read by the restoring branch of EndEdit(true), so BeginEdit
        /// has to run before that branch.
        /// </summary>
        private AutoElementsPlaylist revertChangesClone;

        public AutoElementsPlaylist Inner { get; private set; }

        /// <summary>
        /// When true, discarding an edit deletes the whole playlist through RaiseDeletePlaylist
        /// instead of restoring the clone.
        /// </summary>
        public bool DeleteOnPlaylistEditFailure { get; set; }

        public override string Name
        {
            get
            {
                return Inner.Name;
            }
            set
            {
                Inner.Name = value;
                OnPropertyChanged("Name");
            }
        }

        public bool IsPatternValid
        {
            get
            {
                // Debug.WriteLine calls are compiled only into debug builds, so the message never
                // affects the returned value.
                bool valid = Inner.IsPatternValid;

                if (!valid)
                {
                    Debug.WriteLine("{0} is invalid.", Name);
                }
                
                return valid;
            }
        }

        public TimeSpan TotalDuration
        {
            get
            {
                return Inner.TotalDuration;
            }
        }

        public long TotalSize
        {
            get
            {
                return Inner.TotalSize;
            }
        }

        public WrapperObservableCollection<MediaFileListViewModel, MediaFile> Files { get; private set; }

        /// <summary>
        /// Each read builds a new FilterContainerViewModel over Inner.Filter, so two reads return
        /// different instances. The setter hands the value's container to Inner through
        /// SetFilterContainer and announces IsPatternValid because new rules can change it.
        /// </summary>
        public FilterContainerViewModel Filter
        {
            get
            {
                return new FilterContainerViewModel(Inner.Filter);
            }
            set
            {
                value.SetFilterContainer(Inner);
                OnPropertyChanged("Filter");
                OnPropertyChanged("IsPatternValid");
            }
        }

        public WrapperObservableCollection<MediaFileListViewModel, MediaFile> ManualFileBaseList { get; set; }

        public List<string> AllArtwork
        {
            get
            {
                // Gives all cover paths first and then all fanart paths, as a new list on each
                // read. With two files that each have one cover and one fanart, the result is
                // cover1, cover2, fanart1, fanart2. The value is re-announced only by
                // TriggerRefreshCommand.
                return Files.SelectMany(file => file.CoverPaths).Concat(Files.SelectMany(file => file.FanartPaths)).ToList();
            }
        }

		public override MainViewKind View
		{
			get
			{
                return Inner.View;
			}
			set
			{
                Inner.View = value;
                OnPropertyChanged("View");
			}
		}

        public InjectionCommand RaiseDeletePlaylist { get; private set; }

        public InjectionCommand RaiseExportPlaylist { get; private set; }

        public InjectionCommand RaiseRenamePlaylist { get; private set; }

        public InjectionCommand EditPlaylist { get; private set; }

        public InjectionCommand RaiseDuplicatePlaylist { get; private set; }

        public InjectionCommand TriggerRefreshCommand { get; private set; }

        public override void InitShell()
        {
            // Delete and rename are disabled for playlists in HardcodedPlaylists. Contains relies
            // on the Equals override below, which compares Inner. Delete and export pass the
            // model, while rename and duplicate pass this view model.
            RaiseDeletePlaylist = new InjectionCommand(param => Controller.Current.IndexViewModel.DeletePlaylistCommand.Execute(Inner), param => !Controller.Current.IndexViewModel.HardcodedPlaylists.Contains(this));
            RaiseExportPlaylist = new InjectionCommand(param => Controller.Current.IndexViewModel.ExportPlaylistCommand.Execute(Inner));
            RaiseRenamePlaylist = new InjectionCommand(param => Controller.Current.IndexViewModel.RenamePlaylistCommand.Execute(this), param => !Controller.Current.IndexViewModel.HardcodedPlaylists.Contains(this));
            RaiseDuplicatePlaylist = new InjectionCommand(param => Controller.Current.IndexViewModel.DuplicatePlaylistCommand.Execute(this));
            EditPlaylist = new InjectionCommand(param => this.EditSmartPlaylist());

            TriggerRefreshCommand = new InjectionCommand(param =>
            {
                // Refresh runs on the model first, so that AllArtwork reads the updated Files when
                // the view re-queries it.
                this.Inner.Refresh();
                this.OnPropertyChanged("AllArtwork");
            });
        }

        public override void DragOver(DropInfo dropInfo)
        {
            // Setting Effects to None refuses every drop, so Drop is not expected to be reached.
            dropInfo.Effects = DragDropEffects.None;
        }

        public override void Drop(DropInfo dropInfo)
        {
            throw new InvalidOperationException("Cannot drop here. This method should never be called");
        }

        public bool IsWrapping(AutoElementsPlaylist item)
        {
            // Compares with the model's Equals, the same test the Equals override uses.
            return this.Inner.Equals(item);
        }

        public override bool Equals(object obj)
        {
            // Two view models are equal when their wrapped models are equal, whatever instance
            // wraps them.
            return obj is AutoElementsPlaylistViewModel ? ((AutoElementsPlaylistViewModel)obj).Inner.Equals(this.Inner) : false;
        }

        /// <summary>
        /// Called with true to discard the edit: a new playlist marked for deletion is removed,
        /// otherwise the clone from BeginEdit gives Inner back its name and rules. Called with
        /// false, the edited rules are kept and the playlist refreshed.
        /// </summary>
        public void EndEdit(bool revertChanges)
        {
            if (revertChanges)
            {
                if (this.DeleteOnPlaylistEditFailure)
                {
                    this.RaiseDeletePlaylist.Execute(null);
                }
                else
                {
                    // Inner stays the playlist the index holds; the editor changes only its name
                    // and rules, so those are put back and the files chosen by them again.
                    this.Inner.Name = this.revertChangesClone.Name;
                    this.Inner.Filter = this.revertChangesClone.Filter;
                    this.Inner.Refresh();
                    this.OnPropertyChanged("Filter");
                    this.OnPropertyChanged("Name");
                }
            }
            else
            {
                // Keeping the edit can change whether the pattern is valid, so the view re-reads
                // IsPatternValid before the files are re-chosen.
                this.OnPropertyChanged("IsPatternValid");
                this.Inner.Refresh();
            }
		}

        public void BeginEdit()
        {
            // A deep clone keeps the saved name and filter apart from the objects the editor goes
            // on to change on Inner.
            this.revertChangesClone = this.Inner.DeepClone();
        }

        private void EditSmartPlaylist()
        {
            this.BeginEdit();

            SmartPlaylistEditingWindow view = new SmartPlaylistEditingWindow()
            {
                DataContext = this
            };
            
            // ShowDialog returns bool?. A result of true gives revert false, false gives revert
            // true, and null gives !null = null, so ?? false keeps the edit.
            bool revertChanges = !view.ShowDialog() ?? false;
            this.EndEdit(revertChanges);
		}
    }
}
