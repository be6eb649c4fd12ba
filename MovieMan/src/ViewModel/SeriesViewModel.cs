/*
 * Presents a Series model for binding and editing. Each property passes straight through to Inner
 * and raises a change notification under its own name. EditSeries takes a snapshot via BeginEdit,
 * shows the series-editing window bound to this object and then calls EndEdit, which restores the
 * snapshot unless the dialog returned true. ChangeArtwork uses a numeric command parameter to
 * choose which image path a file picked by the user replaces.
 */
using FenraNix.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using MovieMan.Model;
using MovieMan.View;

namespace MovieMan.ViewModel
{
    public class SeriesViewModel : ViewModelBase, IEditable
    {
        /// <summary>
        /// Set by BeginEdit and read only by EndEdit(true). A revert therefore needs BeginEdit to
        /// have run first, or GetValue is called on a null target.
        /// </summary>
        private Series revertChangesClone;
        protected Series Inner { get; set; }

        /// <summary>
        /// A null inner is only reported to the debug output and is still stored.
        /// </summary>
        public SeriesViewModel(Series inner)
        {
            if (inner == null)
            {
                Debug.WriteLine("Inner series is null!!");
            }
            Inner = inner;
            // Called here so that both commands exist as soon as the object is built.
            InitShell();
        }

        /// <summary>
        /// The property names raised in these setters are the same names EndEdit re-announces after
        /// a revert, so a new property needs an entry in both places.
        /// </summary>
        public ObservableCollection<string> Actors
        {
            get { return Inner.Actors; }
            set
            {
                Inner.Actors = value;
                OnPropertyChanged("Actors");
            }
        }
        public string BannerPath
        {
            get { return Inner.BannerPath; }
            set
            {
                Inner.BannerPath = value;
                OnPropertyChanged("BannerPath");
            }
        }
        public string Certification
        {
            get { return Inner.Certification; }
            set
            {
                Inner.Certification = value;
                OnPropertyChanged("Certification");
            }
        }
        public string FanartPath
        {
            get { return Inner.FanartPath; }
            set
            {
                Inner.FanartPath = value;
                OnPropertyChanged("FanartPath");
            }
        }
        public DateTime FirstAired
        {
            get { return Inner.FirstAired; }
            set
            {
                Inner.FirstAired = value;
                OnPropertyChanged("FirstAired");
            }
        }
        public ObservableCollection<string> Genres
        {
            get { return Inner.Genres; }
            set
            {
                Inner.Genres = value;
                OnPropertyChanged("Genres");
            }
        }
        public int Id
        {
            get { return Inner.Id; }
            set
            {
                Inner.Id = value;
                OnPropertyChanged("Id");
            }
        }
        public string ImdbId
        {
            get { return Inner.ImdbId; }
            set
            {
                Inner.ImdbId = value;
                OnPropertyChanged("ImdbId");
            }
        }
        public int LastUpdate
        {
            get { return Inner.LastUpdate; }
            set
            {
                Inner.LastUpdate = value;
                OnPropertyChanged("LastUpdate");
            }
        }
        public string Name
        {
            get { return Inner.Name; }
            set
            {
                Inner.Name = value;
                OnPropertyChanged("Name");
            }
        }
        public string NetworkAired
        {
            get { return Inner.NetworkAired; }
            set
            {
                Inner.NetworkAired = value;
                OnPropertyChanged("NetworkAired");
            }
        }
        public string Overview
        {
            get { return Inner.Overview; }
            set
            {
                Inner.Overview = value;
                OnPropertyChanged("Overview");
            }
        }
        public string PosterPath
        {
            get { return Inner.PosterPath; }
            set
            {
                Inner.PosterPath = value;
                OnPropertyChanged("PosterPath");
            }
        }
        public double Rating
        {
            get { return Inner.Rating; }
            set
            {
                Inner.Rating = value;
                OnPropertyChanged("Rating");
            }
        }
        public string Runtime
        {
            get { return Inner.Runtime; }
            set
            {
                Inner.Runtime = value;
                OnPropertyChanged("Runtime");
            }
        }
        public string Status
        {
            get { return Inner.Status; }
            set
            {
                Inner.Status = value;
                OnPropertyChanged("Status");
            }
        }

        public InjectionCommand EditSeriesCommand { get; private set; }
        public InjectionCommand ChangeArtworkCommand { get; private set; }

        public override void InitShell()
        {
            EditSeriesCommand = new InjectionCommand(x => EditSeries());
            // The command parameter is turned into a string and parsed as an integer, so it must
            // not be null. Both "1" and the number 1 select the poster.
            ChangeArtworkCommand = new InjectionCommand(x => ChangeArtwork(x.ToString()));
        }

        /// <summary>
        /// On revert, the BeginEdit snapshot's values are copied back into Inner and every property
        /// is re-announced so bindings reread it. Otherwise the edited Inner is kept.
        /// </summary>
        public void EndEdit(bool revertChanges)
        {
            if (revertChanges)
            {
                // Inner stays the object the index holds; only its values are put back.
                foreach (PropertyInfo pi in typeof(Series).GetProperties())
                {
                    // Every public property of Series is copied from the snapshot into Inner by
                    // reflection. Reference-typed values, such as the Actors and Genres
                    // collections, are assigned as references, so after a revert Inner holds the
                    // snapshot's collection objects.
                    pi.SetValue(Inner, pi.GetValue(revertChangesClone, null), null);
                }
                // These names must match the property names above so that every binding rereads
                // its value.
                OnPropertyChanged("Actors");
                OnPropertyChanged("BannerPath");
                OnPropertyChanged("Certification");
                OnPropertyChanged("FanartPath");
                OnPropertyChanged("FirstAired");
                OnPropertyChanged("Genres");
                OnPropertyChanged("Id");
                OnPropertyChanged("ImdbId");
                OnPropertyChanged("LastUpdate");
                OnPropertyChanged("Name");
                OnPropertyChanged("NetworkAired");
                OnPropertyChanged("Overview");
                OnPropertyChanged("PosterPath");
                OnPropertyChanged("Rating");
                OnPropertyChanged("Runtime");
                OnPropertyChanged("Status");
            }
        }

        /// <summary>
        /// Called again for each edit, so each EditSeries call reverts only to the state in which
        /// that dialog opened.
        /// </summary>
        public void BeginEdit()
        {
            revertChangesClone = Inner.DeepClone();
        }

        /// <summary>
        /// Parameters that are not numeric, or numbers other than 1, 2 and 3, do nothing. The
        /// filter maps each label shown in the dialog to its semicolon-separated patterns.
        /// </summary>
        private void ChangeArtwork(string param)
        {
            int artworkKind;
            if (int.TryParse(param, out artworkKind))
            {
                var filter = new Dictionary<string, string>
                {
                    {"Images", "*.jpg;*.jpeg;*.png;*.bmp"},
                    {"All files", "*.*"}
                };

                if (artworkKind == 1)
                {
                    List<string> files;
                    // Because of the &&, a cancelled prompt never reaches files[0]. Only the first
                    // returned path is used, and only if that file exists.
                    if (UserPromtHelper.Current.PromptOpenFile(out files, false, "Select a new poster.", filter) && File.Exists(files[0]))
                        PosterPath = files[0];
                }
                else if (artworkKind == 2)
                {
                    List<string> files;
                    if (UserPromtHelper.Current.PromptOpenFile(out files, false, "Select a new fanart.", filter) && File.Exists(files[0]))
                        FanartPath = files[0];
                }
                else if (artworkKind == 3)
                {
                    List<string> files;
                    if (UserPromtHelper.Current.PromptOpenFile(out files, false, "Select a new banner.", filter) && File.Exists(files[0]))
                        BannerPath = files[0];
                }
            }
        }
        /// <summary>
        /// Bindings write into Inner while the modal dialog is open, and ShowDialog blocks until
        /// the window closes. This is why the snapshot must be taken before the window opens.
        /// </summary>
        private void EditSeries()
        {
            BeginEdit();
            var window = Controller.Current.InitRegisteredWindowKind(WindowKind.SeriesEditingWindow);
            window.DataContext = this;
            // OK (dialog result true) keeps the edits; Cancel or closing the window reverts them.
            EndEdit(window.ShowDialog() != true);
        }
    }
}
