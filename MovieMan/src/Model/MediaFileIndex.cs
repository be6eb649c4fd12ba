using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using FenraNix.Collections;
using log4net;
using MovieMan.ViewModel;
using MediaFile = MovieMan.Model.MediaFile;

namespace MovieMan.Model
{
    public class MediaFileIndex
    {
        #region Static

        private static readonly XmlSerializer Serializer;
        private static readonly ILog Logger;

        static MediaFileIndex()
        {
            Serializer = new XmlSerializer(typeof (MediaFileIndex));
            Logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

            Serializer.UnknownAttribute += (s, a) => Debug.WriteLine("Unknown attribute: " + a.Attr);
            Serializer.UnknownElement += (s, a) => Debug.WriteLine("Unknown element: " + a.Element);
            Serializer.UnknownNode += (s, a) => Debug.WriteLine("Unknown node: " + a.Name + "\n" + a.Text);
            Serializer.UnreferencedObject += (s, a) => Debug.WriteLine("Unknown object: " + a.UnreferencedId);
        }

        private static MediaFileIndex Backup;
        private static string LocationBackup;

        #endregion
        #region Properties

        private readonly EventHandler<SeriesRequestedEventArgs> SeriesRequestedHandler;
        private readonly EventHandler ImageDownloadHandler;

        public static MediaFileIndex CurrentlyUsed { get; set; }

        /// <summary>
        /// Contains a reference to the directory monitor
        /// </summary>
        [XmlIgnore]
        public Monitoring.DirectoryMonitor Monitor { get; private set; }

        /// <summary>
        /// Collection of all available files in the library
        /// </summary>
        public ItemsObservingObservableCollection<MediaFile> AllFiles { get; set; }

        /// <summary>
        /// Contains all previously saved playlists
        /// </summary>
        public ObservableCollection<Playlists.FixedElementsPlaylist> FixedPlaylists { get; set; }

        /// <summary>
        /// Contains the copy constrained playlists, that have previously been removed from the index
        /// </summary>
        public ObservableCollection<Playlists.AutoElementsPlaylist> DynamicPlaylists { get; set; }

        /// <summary>
        /// Contains all hardcoded playlists
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<Playlists.MediaFilePlaylist> HardcodedPlaylists { get; private set; }

        /// <summary>
        /// Contains a list of all known series, from which the variables under MediaFiles reference
        /// </summary>
        public ObservableCollection<Series> Series { get; set; }

        #endregion

        protected MediaFileIndex()
        {
            // Set before any property is filled, so that playlist entries stored as GUIDs are
            // resolved against this instance while it is being deserialized, not against an
            // earlier index.
            Playlists.MediaFileGuidSerializer.CurrentRepository = this;

            SeriesRequestedHandler = (sender, args) => SeriesRequested(args);
            ImageDownloadHandler = (sender, args) =>
            {
                // The handler reacts only to this exact status text. It saves the index once, then
                // unsubscribes itself, so a later download round needs a new subscription from
                // ApplyUpdate.
                if (Updater.ImageDownloadQueue.Queue.DownloadStatus == "Image download completed.")
                {
                    Controller.Current.MainViewModel.SaveIndexCommand.Execute(null);
                    Updater.ImageDownloadQueue.Queue.DownloadStatusChanged -= ImageDownloadHandler;
                }
            };

            AllFiles = new ItemsObservingObservableCollection<MediaFile>();
            AllFiles.ItemChanged += MediaFileChanged;
            AllFiles.CollectionChanged += OnAllFilesCollectionChanged;
            FixedPlaylists = new ObservableCollection<Playlists.FixedElementsPlaylist>();
            DynamicPlaylists = new ObservableCollection<Playlists.AutoElementsPlaylist>();
            Series = new ObservableCollection<Series>();
        }

        #region STATIC Create & Load

        /// <summary>
        /// Creates or loads the singleton collection of this list from the file specified in the program settings.
        /// This should only be called once in the correct place, as the singleton implementation itself will return
        /// a new empty list on each call rather than the previously loaded one because the singleton's capacity
        /// to cache it has been removed due to deserialisation.
        /// </summary>
        /// <returns>The loaded or newly created singleton</returns>
        public static MediaFileIndex Load()
        {
            return Load(Settings.ProgramSettings.Current.MediaIndexFileLocation, false);
        }

        /// <summary>
        /// Creates or loads the singleton collection of this list from the specified file.
        /// This should only be called once in the correct place, as the singleton implementation itself will return
        /// a new empty list on each call rather than the previously loaded one because the singleton's capacity
        /// to cache it has been removed due to deserialisation.
        /// </summary>
        /// <returns>The loaded or newly created singleton</returns>
        public static MediaFileIndex Load(string filename, bool silent = false)
        {
            // Keeps automatic playlists from refreshing while files are added one by one during
            // deserialization. Every path below sets it back to false before the single full
            // refresh.
            Playlists.AutoElementsPlaylist.SuppressRefresh = true;

            if (File.Exists(filename))
            {
                try
                {
                    using (Stream stream = File.OpenRead(filename))
                    {
                        var index = (MediaFileIndex)Serializer.Deserialize(stream);
                        // A silent load returns the index without making it the current one and
                        // without hooking it to the series lookup.
                        if (!silent)
                            index.SetRepositoryForAccess();

                        Playlists.AutoElementsPlaylist.SuppressRefresh = false;
                        Playlists.AutoElementsPlaylist.RefreshPlaylists();
                        return index;
                    }
                }
                catch (Exception e)
                {
                    Logger.Error("Error deserializing library:", e);
                    // The empty index below is saved over this file later, so the unreadable
                    // library is kept beside it.
                    if (!silent)
                        File.Copy(filename, filename + ".bak", true);
                }
            }

            var newIndex = new MediaFileIndex();
            if (!silent)
                newIndex.SetRepositoryForAccess();

            Playlists.AutoElementsPlaylist.SuppressRefresh = false;
            Playlists.AutoElementsPlaylist.RefreshPlaylists();
            return newIndex;
        }

        public static void BackupCurrentIndex()
        {
            // This keeps a reference, not a copy. Changes to the index after the backup are also
            // visible after a restore.
            Backup = CurrentlyUsed;
            LocationBackup = Settings.ProgramSettings.Current.MediaIndexFileLocation;
        }

        public static void RestoreCurrentIndex()
        {
            // The backup answers series lookups and automatic playlists again, not the index
            // activated since.
            if (Backup != null)
                Backup.SetRepositoryForAccess();
            else
                CurrentlyUsed = null;
            Settings.ProgramSettings.Current.MediaIndexFileLocation = LocationBackup;
        }

        #endregion
        #region SAVE

        public void Save()
        {
            Save(Settings.ProgramSettings.Current.MediaIndexFileLocation);
        }

        /// <returns>false if the save failed; the error is logged</returns>
        public bool Save(string filename)
        {
            Stream stream = null;
            // The index is written beside the file and swapped in only when complete, so a failed
            // save leaves the existing file as it was.
            var temporary = filename + ".tmp";
            try
            {
                stream = File.Open(temporary, FileMode.Create);
                Serializer.Serialize(stream, this);
                stream.Close();
                if (File.Exists(filename))
                    File.Replace(temporary, filename, null);
                else
                    File.Move(temporary, filename);
                return true;
            }
            catch (Exception e)
            {
                Logger.Error("Error saving media index:", e);
                return false;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }
        }

        #endregion

        /// <summary>
        /// An unparsable GUID string returns false with a null file instead of throwing.
        /// </summary>
        public bool TryGetMediaFileByGuid(out MediaFile file, string guidString)
        {
            Guid guid;
            if (Guid.TryParse(guidString, out guid))
            {
                file = AllFiles.FirstOrDefault(x => x.Id.Equals(guid));
                return file != null;
            }
            else
            {
                file = null;
                return false;
            }
        }

        #region Hardcoded Playlists

        /// <summary>
        /// Applies the hardcoded playlist properties from program source
        /// </summary>
        public void ApplyHardcodedPlaylists()
        {
            // HardcodedPlaylists is not serialized. It must be built with this method before files
            // are added, removed or changed, because the playlist handlers enumerate it.
            HardcodedPlaylists = new ObservableCollection<Playlists.MediaFilePlaylist>(GetHardcodedPlaylists());
        }

        /// <summary>
        /// Returns a list of all hardcoded playlists
        /// </summary>
        /// <returns>All hardcoded playlists as a list</returns>
        private IEnumerable<Playlists.MediaFilePlaylist> GetHardcodedPlaylists()
        {
            PropertyInfo[] playlistProperties =
                typeof (Playlists.HardcodedPlaylists).GetProperties(BindingFlags.Public | BindingFlags.Static);

            // Every public static property of HardcodedPlaylists is read. One that is not a
            // MediaFilePlaylist yields a null entry.
            return playlistProperties.Select(playlistProperty => playlistProperty.GetValue(null, null) as Playlists.MediaFilePlaylist);
        }

        #endregion

        /// <summary>
        /// Declares this instance as the active list
        /// </summary>
        public void SetRepositoryForAccess()
        {
            // Only one index may answer SeriesRequested at a time. The previous index's handler is
            // detached before this one attaches.
            if (CurrentlyUsed != null)
                CurrentlyUsed.ClearRepository();

            SeriesHelper.Instance.SeriesRequested += SeriesRequestedHandler;

            CurrentlyUsed = this;
            // Automatic playlists evaluate their rules against this repository from now on.
            Playlists.AutoElementsPlaylist.MediaFileRepository = this;
        }

        /// <summary>
        /// Adds / Changes all files in the index that have been updated from the web
        /// </summary>
        /// <param name="arguments">The event args from the web seeking step</param>
        public void ApplyUpdate(MovieMan.Updater.WebSearch.ApplyUpdateProcessEventArgs arguments)
        {
            // While this is true, OnAllFilesCollectionChanged skips per-item playlist adapting.
            // The single RefreshPlaylists call at the end rebuilds the automatic playlists in one
            // pass.
            Playlists.AutoElementsPlaylist.SuppressRefresh = true;

            foreach (MovieMan.Updater.WebSearch.WebSearchBase item in arguments.NewMedia)
            {
                AllFiles.Add(item.NewEntry.MediaFile);
            }

            foreach (MovieMan.Updater.WebSearch.WebSearchBase item in arguments.ChangedMedia)
            {
                MediaFile originalMediaFile;
                // A changed entry is matched by its Id. The instance in the index is removed and
                // the new instance takes its place. A changed entry whose Id is not in the index
                // aborts the update with refresh still suppressed.
                if (!TryGetMediaFileByGuid(out originalMediaFile, item.NewEntry.MediaFile.Id.ToString()))
                    throw new InvalidOperationException(
                        "An modified media file was not found in the index after update.");

                AllFiles.Remove(originalMediaFile);
                AllFiles.Add(item.NewEntry.MediaFile);
            }

            Playlists.AutoElementsPlaylist.SuppressRefresh = false;
            Playlists.AutoElementsPlaylist.RefreshPlaylists();
        }

        /// <summary>
        /// Adds / Changes all files in the index that have been updated from the web
        /// </summary>
        /// <param name="arguments">The event args from the web seeking step</param>
        public void ApplyUpdate(Updater.UpdateItemsEventArgs arguments)
        {
            Playlists.AutoElementsPlaylist.SuppressRefresh = true;

            foreach (Series copy in arguments.RequiredSeries)
            {
                // Null entries are skipped, and a series whose Id is already known is not added
                // again, so its artwork is not queued a second time.
                if (copy != null && !Series.Any(x => x.Id == copy.Id))
                {
                    Series.Add(copy);
                    // The callback stores the local path on the series only once the download
                    // finishes, so BannerPath, FanartPath and PosterPath can stay unset until
                    // then.
                    Updater.ImageDownloadQueue.Queue.AddImageToDownload(copy.BannerWebPath, Settings.ReadonlyData.Data.SeriesArtworkDirectory, string.Format("{0} - banner", copy.Name), str => copy.BannerPath = str);
                    Updater.ImageDownloadQueue.Queue.AddImageToDownload(copy.FanartWebPath, Settings.ReadonlyData.Data.SeriesArtworkDirectory, string.Format("{0} - fanart", copy.Name), str => copy.FanartPath = str);
                    Updater.ImageDownloadQueue.Queue.AddImageToDownload(copy.PosterWebPath, Settings.ReadonlyData.Data.SeriesArtworkDirectory, string.Format("{0} - poster", copy.Name), str => copy.PosterPath = str);
                }
            }

            foreach (Updater.UpdateItem item in arguments.NewItems)
            {
                // An entry without a film name gets one from its file name. For example,
                // "My_Film.2010" becomes "My Film 2010".
                if (string.IsNullOrEmpty(item.Data.FilmName))
                    item.Data.FilmName = SanitiseFileName(item.Data.FileName);

                AllFiles.Add(item.Data);
            }

            foreach (Updater.UpdateItem item in arguments.ChangedItems)
            {
                MediaFile originalMediaFile;
                if (!TryGetMediaFileByGuid(out originalMediaFile, item.Data.Id.ToString()))
                    throw new InvalidOperationException(
                        "An modified media file was not found in the index after update.");

                AllFiles.Remove(originalMediaFile);
                AllFiles.Add(item.Data);
            }

            // Subscribing here means the index is saved again when the queue reports that the
            // image download has completed.
            Updater.ImageDownloadQueue.Queue.BeginQueueProcessing();
            Updater.ImageDownloadQueue.Queue.DownloadStatusChanged += ImageDownloadHandler;

            Playlists.AutoElementsPlaylist.SuppressRefresh = false;
            Playlists.AutoElementsPlaylist.RefreshPlaylists();
        }

        public void StartupMonitor()
        {
            // The monitor reads the files of the index in use when it needs them, on the UI thread
            // that changes them, so files added later and an index reloaded later count as well. It
            // reloads itself after a settings change.
            Monitor = new Monitoring.DirectoryMonitor
                      {
                          ExistingFiles = () => Controller.Current.UiDispatcher.Invoke(() =>
                              CurrentlyUsed.AllFiles.Select(MediaFileStructure.FromMediaFile).ToList())
                      };
        }

        /// <summary>
        /// Removes a media file entry from the index, also removes the screenshots if the corresponding setting is enabled
        /// </summary>
        /// <param name="mediaFile">The media file to remove.</param>
        public void RemoveMediaFile(MediaFile mediaFile)
        {
            if (mediaFile != null)
            {
                AllFiles.Remove(mediaFile);
                if (Settings.ProgramSettings.Current.DoDeleteUnusedArtworkOnItemRemove)
                {
                    IEnumerable<string> allExistingFiles = Controller.Current.IndexViewModel.GetArtworkFilePaths();
                    IEnumerable<string> deletedFiles =
                        mediaFile.FanartPaths.Concat(mediaFile.CoverPaths);

                    // Except keeps only paths that GetArtworkFilePaths does not list, so artwork
                    // still referenced elsewhere is kept. It also drops duplicate paths.
                    IEnumerable<string> lostFiles = deletedFiles.Except(allExistingFiles);

                    foreach (var lostFile in lostFiles)
                    {
                        try
                        {
                            // A failed delete is logged, and the loop goes on with the next file.
                            File.Delete(lostFile);
                        }
                        catch (Exception e)
                        {
                            Logger.Warn(string.Format("Couldn't delete artwork file {0}", lostFile), e);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns a list of all fanart paths and covers of all views
        /// </summary>
        /// <returns>A list of paths</returns>
        public IEnumerable<string> GetArtworkFilePaths()
        {
            IEnumerable<string> mediaFilePaths =
                Controller.Current.IndexViewModel.AllFiles.SelectMany(
                    x => x.FanartPaths.Concat(x.CoverPaths));
            IEnumerable<string> seriesPaths =
                Controller.Current.IndexViewModel.Series.SelectMany(
                    x => new List<string>(new[] { x.BannerPath, x.FanartPath, x.PosterPath }));

            return mediaFilePaths.Concat(seriesPaths);
        }

        /// <summary>
        /// Imports a bunch of files, adds them to the library and the imported playlist
        /// </summary>
        /// <param name="mediaFiles">The list of media files</param>
        /// <param name="series">The series of the index the files come from</param>
        /// <returns>The imported playlist</returns>
        public Playlists.FixedElementsPlaylist ImportFiles(IEnumerable<MediaFile> mediaFiles, IEnumerable<Series> series)
        {
            // The series the files refer to come with them where this index lacks them.
            foreach (Series copy in series.Where(x => mediaFiles.Any(f => f.SeriesId == x.Id.ToString()) && !Series.Any(y => y.Id == x.Id)))
            {
                Series.Add(copy);
            }

            // This index's own Imported playlist is added only once, matched by name, so repeated
            // imports collect into the same list.
            if (!FixedPlaylists.Any(x => x.Name == Playlists.SemiHardcodedPlaylists.Imported.Name))
            {
                FixedPlaylists.Add(Playlists.SemiHardcodedPlaylists.Imported);
            }

            Playlists.FixedElementsPlaylist list =
                FixedPlaylists.First(x => x.Name == "Imported");

            foreach (MediaFile file in mediaFiles)
            {
                AllFiles.Add(file);
                list.Files.Add(file);
            }

            return list;
        }

        private void SeriesRequested(SeriesRequestedEventArgs args)
        {
            // Result stays null when no series has the requested Id.
            args.Result = Series.FirstOrDefault(x => x.Id == args.Id);
        }

        private void OnAllFilesCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // Adapting is skipped while a bulk operation suppresses refreshes. The full refresh
            // afterwards covers those changes.
            if (!Playlists.AutoElementsPlaylist.SuppressRefresh)
            {
                switch (args.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        AdaptPlaylistsAdd(args.NewItems);
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        AdaptPlaylistsRemoval(args.OldItems);
                        break;
                    // A replace is handled as removal of the old items followed by adding the new
                    // ones.
                    case NotifyCollectionChangedAction.Replace:
                        AdaptPlaylistsRemoval(args.OldItems);
                        AdaptPlaylistsAdd(args.NewItems);
                        break;
                    // Move and Reset leave the playlists untouched. A Reset from Clear therefore
                    // does not empty the playlists.
                    case NotifyCollectionChangedAction.Move:
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        private void AdaptPlaylistsAdd(IList newItems)
        {
            // Every hardcoded playlist is cast to AutoElementsPlaylist here. Only automatic
            // playlists decide for themselves whether a new file belongs to them; fixed playlists
            // are filled explicitly.
            foreach (Playlists.AutoElementsPlaylist playlist in HardcodedPlaylists)
            {
                playlist.Consider(newItems);
            }

            foreach (Playlists.AutoElementsPlaylist playlist in DynamicPlaylists)
            {
                playlist.Consider(newItems);
            }
        }

        private void AdaptPlaylistsRemoval(IList removedItems)
        {
            // A removed file is taken out of every kind of playlist, so no playlist keeps an entry
            // that the library no longer holds.
            foreach (MediaFile removedItem in removedItems)
            {
                foreach (Playlists.FixedElementsPlaylist playlist in FixedPlaylists)
                {
                    if (playlist.Files.Contains(removedItem))
                    {
                        playlist.Files.Remove(removedItem);
                    }
                }

                foreach (Playlists.AutoElementsPlaylist playlist in HardcodedPlaylists)
                {
                    if (playlist.Files.Contains(removedItem))
                    {
                        playlist.Files.Remove(removedItem);
                    }
                }

                foreach (Playlists.AutoElementsPlaylist playlist in DynamicPlaylists)
                {
                    if (playlist.Files.Contains(removedItem))
                    {
                        playlist.Files.Remove(removedItem);
                    }
                }
            }
        }

        private void MediaFileChanged(object sender, ItemChangedEventArgs e)
        {
            // Only playlists whose rules use the changed property re-evaluate the file. e.Index
            // points into AllFiles, where the change occurred.
            foreach (Playlists.AutoElementsPlaylist playlist in HardcodedPlaylists.OfType<Playlists.AutoElementsPlaylist>())
            {
                if (playlist.IsUsing(e.ChangedPropertyName))
                {
                    playlist.Reconsider(AllFiles[e.Index]);
                }
            }

            foreach (Playlists.AutoElementsPlaylist playlist in DynamicPlaylists)
            {
                if (playlist.IsUsing(e.ChangedPropertyName))
                {
                    playlist.Reconsider(AllFiles[e.Index]);
                }
            }
        }

        /// <summary>
        /// Used to detatch the list from the access event, as there can only by one `mediafileindex` at a time
        /// </summary>
        private void ClearRepository()
        {
            SeriesHelper.Instance.SeriesRequested -= SeriesRequestedHandler;
        }

        private string SanitiseFileName(string fileName)
        {
            // Underscores and dots both become spaces, including the dot before the extension.
            return fileName.Replace('_', ' ').Replace('.', ' ');
        }
    }
}
