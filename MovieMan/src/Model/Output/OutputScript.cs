using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using log4net;
using MovieMan.ViewModel;

namespace MovieMan.Model.Output
{
    /// <summary>
    /// Represents an output script, providing addons with multiple settings all in one place.
    /// </summary>
    public class OutputScript : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the context for artwork output containers based on the specified artwork selection options.
        /// </summary>
        /// <param name="options">The options.</param>
        /// <param name="source">The source.</param>
        /// <param name="useCovers">if set to <c>true</c> the container should output the artwork context for covers; otherwise it is the artwork context for fanart.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentOutOfRangeException">options</exception>
        public static IEnumerable<string> GetArtworkContext(ArtworkSelectionOptions options, IEnumerable<MediaFile> source, bool useCovers)
        {
            Func<MediaFile, int, string> artworkObtainer;

            // An index at or past the end of the list yields null, so a movie without that artwork
            // is dropped instead of throwing.
            if (useCovers)
                artworkObtainer = (file, index) => index >= file.CoverPaths.Count ? null : file.CoverPaths[index];
            else
                artworkObtainer = (file, index) => index >= file.FanartPaths.Count ? null : file.FanartPaths[index];

            // We return an enumerable and actually select a new list in the process here; 
            // otherwise we get unexpected results because we modify the source inside this function during processing of the output function
            // because it contains a MediaIdFormatAction modifying the IMDB ID property for example
            List<string> list = new List<string>();

            switch (options)
            {
                case ArtworkSelectionOptions.Favourite:
                    // Favourite uses each movie's stored favourite index; a movie whose index is
                    // past the end of its list contributes nothing.
                    list.AddRange(useCovers ? source.Select(media => artworkObtainer(media, media.FavouriteCover)) : source.Select(media => artworkObtainer(media, media.FavouriteFanart)));
                    break;
                case ArtworkSelectionOptions.First:
                    list.AddRange(source.Select(media => artworkObtainer(media, 0)));
                    break;
                case ArtworkSelectionOptions.All:
                    foreach (MediaFile file in source)
                    {
                        // All takes every path of every movie, without an index lookup.
                        list.AddRange(useCovers ? file.CoverPaths : file.FanartPaths);
                    }

                    break;
                // UserSelect and None both give an empty context, so the artwork container
                // receives no input.
                case ArtworkSelectionOptions.UserSelect:
                    break;
                case ArtworkSelectionOptions.None:
                    break;
                default:
                    throw new ArgumentOutOfRangeException("options");
            }

            // Except drops the null placeholders and also removes duplicates, e.g. {"a.jpg", null,
            // "a.jpg", "b.jpg"} gives {"a.jpg", "b.jpg"}. Artwork shared by several movies is
            // therefore processed once.
            return list.Except(new[] { (string)null });
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private double executionProgress;
        private int executionCount;
        private BackgroundWorker worker;
        private EventHandler<AdjustmentEventArgs> adjustmentListener;

        public OutputScript()
        {
            this.WriteTextFileContainer = new OutputContainer();
            this.MediaFileContainer = new OutputContainer();
            this.CoverContainer = new OutputContainer();
            this.FanartContainer = new OutputContainer();

            this.Errors = new ObservableCollection<string>();
        }

        public string Name { get; set; }

        public double ExecutionProgress
        {
            get
            {
                return this.executionProgress;
            }

            set
            {
                this.executionProgress = value;
                this.OnPropertyChanged("ExecutionProgress");
            }
        }

        public int ExecutionCount
        {
            get
            {
                return this.executionCount;
            }

            set
            {
                this.executionCount = value;
                this.OnPropertyChanged("ExecutionCount");
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public ObservableCollection<string> Errors { get; private set; }

        /// <summary>
        /// Gets or sets the container responsile for producing text output files, i.e. NFO files.
        /// </summary>
        public OutputContainer WriteTextFileContainer { get; set; }

        /// <summary>
        /// Gets or sets the container responsible for producing output checks or actions which target the media file itself.
        /// </summary>
        public OutputContainer MediaFileContainer { get; set; }
        /// <summary>
        /// Gets or sets the container responsible for actions which target the artwork (cover).
        /// </summary>
        public OutputContainer CoverContainer { get; set; }

        /// <summary>
        /// Gets or sets the container responsible for actions which target the artwork (fanart).
        /// </summary>
        public OutputContainer FanartContainer { get; set; }

        /// <summary>
        /// Gets or sets the selection options for cover art which are to be selected in
        /// <see cref="MediaFile.CoverPaths"/> for the execution of this script.
        /// </summary>
        public ArtworkSelectionOptions CoverSelection { get; set; }

        /// <summary>
        /// Gets or sets the selection options for fanart which are to be selected in
        /// <see cref="MediaFile.FanartPaths"/> for the execution of this script.
        /// </summary>
        public ArtworkSelectionOptions FanartSelection { get; set; }

        /// <summary>
        /// Starts executing this output script in a background thread.
        /// </summary>
        /// <param name="files">The files.</param>
        public void BeginExecute(IEnumerable<MediaFile> files)
        {
            // Execute reports through this worker, so Execute only works after BeginExecute has
            // created it.
            this.worker = new BackgroundWorker
                {
                    WorkerReportsProgress = true
                };

            this.worker.DoWork += (sender, args) => this.Execute(files);
            // When the worker is started from the UI thread, ProgressChanged runs there, so Errors
            // is only added to on that thread.
            this.worker.ProgressChanged += (s, a) =>
            {
                // UserState carries a container's error list; the percentage passed with it is
                // always 0 and is not read.
                foreach (string message in (IEnumerable<string>)a.UserState)
                {
                    this.Errors.Add(message);
                }
            };

            this.worker.RunWorkerAsync();
        }

        /// <summary>
        /// Executes this output script.
        /// </summary>
        /// <param name="files">The files.</param>
        /// <returns></returns>
        public bool Execute(IEnumerable<MediaFile> files)
        {
            // files is enumerated once per step, so it should be a collection that does not change
            // during the run.
            this.ExecutionCount = files.Count();
            this.ExecutionProgress = 0.0;

            // Actions in any container may ask to drop library entries or to change artwork paths
            // of the movies being processed. The listener of an earlier run is removed first, so
            // each request is applied once, to this run's movies. The lists show the library, and
            // WPF lets only the UI thread change them, so the requests are applied there.
            foreach (OutputContainer container in new[] { this.CoverContainer, this.FanartContainer, this.MediaFileContainer, this.WriteTextFileContainer })
                container.UnListenOnRequestAdjustments(this.adjustmentListener);
            this.adjustmentListener = (sender, args) => OnUiThread(() => this.Adjustment(args, files));
            this.CoverContainer.ListenOnRequestAdjustments(this.adjustmentListener);
            this.FanartContainer.ListenOnRequestAdjustments(this.adjustmentListener);
            this.MediaFileContainer.ListenOnRequestAdjustments(this.adjustmentListener);
            this.WriteTextFileContainer.ListenOnRequestAdjustments(this.adjustmentListener);

            // Media files go first, so moves and renames have updated each file's path before the
            // artwork and text steps read it.
            bool result = this.MediaFileContainer.Execute(files, string.Empty);
            // Each step sets a fixed share: 50 after media files, then 70, 90 and 100.
            this.ExecutionProgress = 50;
            this.worker.ReportProgress(0, this.MediaFileContainer.Errors);

            // The artwork list is only built now, after the media file step may have changed
            // paths.
            var coverContext = GetArtworkContext(this.CoverSelection, files, true);
            // &= does not short-circuit, so every container runs even after an earlier one has
            // failed.
            result &= this.CoverContainer.Execute(coverContext, string.Empty);
            this.ExecutionProgress = 70;
            this.worker.ReportProgress(0, this.CoverContainer.Errors);

            var fanartContext = GetArtworkContext(this.FanartSelection, files, false);
            result &= this.FanartContainer.Execute(fanartContext, string.Empty);
            this.ExecutionProgress = 90;
            this.worker.ReportProgress(0, this.FanartContainer.Errors);

            result &= this.WriteTextFileContainer.Execute(files, string.Empty);
            this.ExecutionProgress = 100;
            this.worker.ReportProgress(0, this.WriteTextFileContainer.Errors);
            return result;
        }

        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Applies a request from an action to the library, or to the artwork lists of the input
        /// movies only. Other library entries are left alone.
        /// </summary>
        private void Adjustment(AdjustmentEventArgs args, IEnumerable<MediaFile> inputContext)
        {
            switch (args.Action)
            {
                case AdjustmentEventArgs.AdjustmentAction.RemoveEntry:
                {
                    MediaFile mediaToRemove;
                    // OldValue holds the entry's GUID as text; an unknown GUID is ignored.
                    if (MediaFileIndex.CurrentlyUsed.TryGetMediaFileByGuid(out mediaToRemove, args.OldValue))
                    {
                        MediaFileIndex.CurrentlyUsed.RemoveMediaFile(mediaToRemove);
                    }

                    break;
                }
                case AdjustmentEventArgs.AdjustmentAction.AdjustArtworkPath:
                {
                    // Both cover and fanart lists are searched, since the path may be in either.
                    foreach (MediaFile file in inputContext.Where(x => x.CoverPaths.Contains(args.OldValue)))
                    {
                        // Only the first matching path in each list is replaced.
                        file.CoverPaths[file.CoverPaths.IndexOf(args.OldValue)] = args.NewValue;
                    }

                    foreach (MediaFile file in inputContext.Where(x => x.FanartPaths.Contains(args.OldValue)))
                    {
                        file.FanartPaths[file.FanartPaths.IndexOf(args.OldValue)] = args.NewValue;
                    }

                    break;
                }
                case AdjustmentEventArgs.AdjustmentAction.RemoveArtwork:
                {
                    foreach (MediaFile file in inputContext.Where(x => x.CoverPaths.Contains(args.OldValue)))
                    {
                        file.CoverPaths.Remove(args.OldValue);
                    }

                    foreach (MediaFile file in inputContext.Where(x => x.FanartPaths.Contains(args.OldValue)))
                    {
                        file.FanartPaths.Remove(args.OldValue);
                    }
                    break;
                }
                default:
                    // Unknown actions throw back into the action that raised the request.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Runs the action on the UI thread, as the script runs on a worker. A method of its own,
        /// so the steps of a run that request no adjustment do not need the Controller.
        /// </summary>
        private static void OnUiThread(Action action)
        {
            Controller.Current.UiDispatcher.Invoke(action);
        }
    }
}
