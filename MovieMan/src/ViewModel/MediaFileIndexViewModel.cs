using FenraNix.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using FenraNix.Collections;
using log4net;
using MovieMan.Model;
using MovieMan.Model.Interop;
using MovieMan.Model.Monitoring;
using MovieMan.Model.Playlists;
using MovieMan.Model.Updater;
using MovieMan.View;
using MovieMan.ViewModel.Factories;

namespace MovieMan.ViewModel
{
   /// <summary>
   /// The media file index as the main window shows it: its files, its playlists and its series,
   /// and the commands that change them. Commands exist from construction on, since index view
   /// models are also built without a shell (import, exit in readonly mode).
   /// </summary>
   public class MediaFileIndexViewModel : ViewModelBase
   {
      private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

      /// <summary>
      /// Loads the index from the file named in the settings and makes it the current one.
      /// </summary>
      public MediaFileIndexViewModel()
         : this(MediaFileIndex.Load())
      {
      }

      public MediaFileIndexViewModel(MediaFileIndex inner)
      {
         Inner = inner;
         // The hardcoded playlists are not stored with the index; they are attached here, before
         // anything can add or remove files.
         Inner.ApplyHardcodedPlaylists();

         AllFiles = new WrapperObservableCollection<MediaFileListViewModel, MediaFile>(Inner.AllFiles, new MediaFileListViewModelFactory());
         HardcodedPlaylists = new ObservableCollection<MediaFilePlaylistViewModelBase>(
            Inner.HardcodedPlaylists.Cast<AutoElementsPlaylist>().Select(x => new AutoElementsPlaylistViewModel(x)));
         FixedPlaylists = new WrapperObservableCollection<FixedElementsPlaylistViewModel, FixedElementsPlaylist>(Inner.FixedPlaylists, new FixedElementsPlaylistViewModelFactory());
         DynamicPlaylists = new WrapperObservableCollection<AutoElementsPlaylistViewModel, AutoElementsPlaylist>(Inner.DynamicPlaylists, new AutoElementsPlaylistViewModelFactory());

         InitShell();
      }

      #region Properties

      /// <summary>
      /// Gets every file of the index.
      /// </summary>
      public WrapperObservableCollection<MediaFileListViewModel, MediaFile> AllFiles { get; private set; }

      /// <summary>
      /// Gets the built-in automatic playlists; the first one holds all media.
      /// </summary>
      public ObservableCollection<MediaFilePlaylistViewModelBase> HardcodedPlaylists { get; private set; }

      /// <summary>
      /// Gets the playlists the user fills by hand.
      /// </summary>
      public WrapperObservableCollection<FixedElementsPlaylistViewModel, FixedElementsPlaylist> FixedPlaylists { get; private set; }

      /// <summary>
      /// Gets the user's smart playlists, filled by their rules.
      /// </summary>
      public WrapperObservableCollection<AutoElementsPlaylistViewModel, AutoElementsPlaylist> DynamicPlaylists { get; private set; }

      /// <summary>
      /// Gets the series of the index, read anew on each enumeration through the shared series
      /// view models.
      /// </summary>
      public IEnumerable<SeriesViewModel> Series
      {
         get { return Inner.Series.Select(x => SeriesViewModelCache.Current[x.Id]); }
      }

      /// <summary>
      /// Gets the directory monitor; null until <see cref="StartupMonitor"/> has run.
      /// </summary>
      public DirectoryMonitor Monitor
      {
         get { return Inner.Monitor; }
      }

      public InjectionCommand ApplyUpdaterCommand { get; private set; }

      public InjectionCommand CreateDumbPlaylistCommand { get; private set; }

      public InjectionCommand CreateSmartPlaylistCommand { get; private set; }

      public InjectionCommand DeletePlaylistCommand { get; private set; }

      public InjectionCommand DuplicatePlaylistCommand { get; private set; }

      public InjectionCommand ExportPlaylistCommand { get; private set; }

      public InjectionCommand RenamePlaylistCommand { get; private set; }

      public InjectionCommand GetOpenedMediaFilesCommand { get; private set; }

      public InjectionCommand ReadIndexCommand { get; private set; }

      public InjectionCommand RemoveMediaFileCommand { get; private set; }

      public InjectionCommand SerializeIndexCommand { get; private set; }

      public InjectionCommand ShowSeriesCacheCommand { get; private set; }

      private MediaFileIndex Inner { get; set; }

      #endregion

      #region Methods

      public override void InitShell()
      {
         ApplyUpdaterCommand = new InjectionCommand(x => Inner.ApplyUpdate((UpdateItemsEventArgs)x));
         CreateDumbPlaylistCommand = new InjectionCommand(x => CreateDumbPlaylist());
         CreateSmartPlaylistCommand = new InjectionCommand(x => CreateSmartPlaylist());
         // Delete and export get the model playlist, rename and duplicate its view model.
         DeletePlaylistCommand = new InjectionCommand(x => DeletePlaylist((MediaFilePlaylist)x));
         DuplicatePlaylistCommand = new InjectionCommand(x => DuplicatePlaylist((MediaFilePlaylistViewModelBase)x));
         ExportPlaylistCommand = new InjectionCommand(x => ExportPlaylist((MediaFilePlaylist)x));
         // The playlist's view shows an editor for its name while it is renaming.
         RenamePlaylistCommand = new InjectionCommand(x => ((MediaFilePlaylistViewModelBase)x).IsRenaming = true);
         GetOpenedMediaFilesCommand = new InjectionCommand(x => ShowOpenedMediaFiles());
         ReadIndexCommand = new InjectionCommand(x => Controller.Current.ReloadIndexViewModel());
         RemoveMediaFileCommand = new InjectionCommand(x => Inner.RemoveMediaFile((MediaFile)x));
         // Saves synchronously, as it also runs on exit.
         SerializeIndexCommand = new InjectionCommand(x => Inner.Save());
         ShowSeriesCacheCommand = new InjectionCommand(x => Controller.Current.InitAndOpenRegisteredWindowKind(WindowKind.SeriesInfoWindow, false));
      }

      /// <summary>
      /// Gets the paths of all artwork the files and series of the index use.
      /// </summary>
      public IEnumerable<string> GetArtworkFilePaths()
      {
         return Inner.GetArtworkFilePaths();
      }

      /// <summary>
      /// Shows the items of the playlist.
      /// </summary>
      public void RaiseSelectedItemChanged(MediaFilePlaylistViewModelBase playlist)
      {
         Controller.Current.ItemsViewModel.CurrentPlaylist = playlist;
      }

      public bool Save(string file)
      {
         return Inner.Save(file);
      }

      public void StartupMonitor()
      {
         Inner.StartupMonitor();
         OnPropertyChanged("Monitor");
      }

      /// <summary>
      /// Adds the files (e.g. chosen from another index), with the series they refer to, to the
      /// index and to its Imported playlist, and shows that playlist.
      /// </summary>
      public void SupplyNewMediaFilesViaViewModel(IEnumerable<MediaFileViewModel> files, IEnumerable<Series> series)
      {
         FixedElementsPlaylist importedPlaylist = Inner.ImportFiles(files.Select(x => x.Inner).ToList(), series);
         // The view model holds its own playlist objects. The one that wraps the Imported list is
         // selected, so the imported files are shown right away.
         Controller.Current.ItemsViewModel.CurrentPlaylist = FixedPlaylists.First(x => x.IsWrapping(importedPlaylist));
      }

      private void CreateDumbPlaylist()
      {
         var playlist = new FixedElementsPlaylist { Name = "New playlist" };
         Inner.FixedPlaylists.Add(playlist);
         FixedPlaylists.First(x => x.IsWrapping(playlist)).IsRenaming = true;
      }

      /// <summary>
      /// Adds a smart playlist and opens its rules; cancelling the editor removes it again.
      /// </summary>
      private void CreateSmartPlaylist()
      {
         var playlist = new AutoElementsPlaylist { Name = "New smart playlist" };
         Inner.DynamicPlaylists.Add(playlist);

         AutoElementsPlaylistViewModel viewModel = DynamicPlaylists.First(x => x.IsWrapping(playlist));
         viewModel.DeleteOnPlaylistEditFailure = true;
         viewModel.EditPlaylist.Execute(null);
         viewModel.DeleteOnPlaylistEditFailure = false;
      }

      private void DeletePlaylist(MediaFilePlaylist playlist)
      {
         MediaFilePlaylistViewModelBase current = Controller.Current.ItemsViewModel.CurrentPlaylist;

         if (playlist is FixedElementsPlaylist)
            Inner.FixedPlaylists.Remove((FixedElementsPlaylist)playlist);
         else
            Inner.DynamicPlaylists.Remove((AutoElementsPlaylist)playlist);

         // A deleted playlist that was shown gives way to all media.
         if ((current is FixedElementsPlaylistViewModel && ((FixedElementsPlaylistViewModel)current).IsWrapping(playlist as FixedElementsPlaylist))
             || (current is AutoElementsPlaylistViewModel && ((AutoElementsPlaylistViewModel)current).IsWrapping(playlist as AutoElementsPlaylist)))
         {
            RaiseSelectedItemChanged(HardcodedPlaylists.First());
         }
      }

      /// <summary>
      /// Adds a copy of the playlist beside the user's playlists of its kind; a copy of a
      /// hardcoded playlist becomes a smart playlist.
      /// </summary>
      private void DuplicatePlaylist(MediaFilePlaylistViewModelBase source)
      {
         if (source is FixedElementsPlaylistViewModel)
         {
            FixedElementsPlaylist original = ((FixedElementsPlaylistViewModel)source).Inner;
            var copy = new FixedElementsPlaylist { Name = original.Name + " (copy)", View = original.View };
            foreach (MediaFile file in original.Files)
            {
               copy.Files.Add(file);
            }
            Inner.FixedPlaylists.Add(copy);
         }
         else
         {
            AutoElementsPlaylist copy = ((AutoElementsPlaylistViewModel)source).Inner.DeepClone();
            copy.Name += " (copy)";
            Inner.DynamicPlaylists.Add(copy);
         }
      }

      /// <summary>
      /// Writes the paths of the playlist's files, with the further parts of multi-part files, one
      /// a line into a UTF-8 M3U list the user chooses.
      /// </summary>
      private void ExportPlaylist(MediaFilePlaylist playlist)
      {
         IEnumerable<MediaFile> files = playlist is FixedElementsPlaylist
            ? ((FixedElementsPlaylist)playlist).Files
            : ((AutoElementsPlaylist)playlist).Files;

         string target;
         if (UserPromtHelper.Current.PromptFileSave(out target, string.Format("Export playlist {0}", playlist.Name), new Dictionary<string, string>
         {
            { "M3U playlists (UTF-8)", "*.m3u8" },
            { "All files", "*.*" }
         }))
         {
            try
            {
               File.WriteAllLines(target, files.SelectMany(x => new[] { x.File }.Concat(x.AdditionalFiles ?? new List<string>())));
            }
            catch (Exception e)
            {
               Logger.Error(string.Format("Could not export playlist to {0}", target), e);
               UserPromtHelper.Current.PromptError("Export failed", string.Format("The playlist could not be written to {0}: {1}", target, e.Message));
            }
         }
      }

      /// <summary>
      /// Asks Windows in the background which programs hold indexed files open and lists them in
      /// the result window.
      /// </summary>
      private void ShowOpenedMediaFiles()
      {
         List<MediaFile> files = Inner.AllFiles.ToList();
         var worker = new BackgroundWorker();
         worker.DoWork += (s, a) => a.Result = RestartManager.GetOpenedFiles(files);
         // Runs on the thread that started the worker, the UI thread.
         worker.RunWorkerCompleted += (s, a) =>
         {
            if (a.Error != null)
            {
               Logger.Error("Could not find the opened media files", a.Error);
               Controller.Current.MessageQueue.AddMessage(new Message("Could not find out which media files other programs have opened."));
               return;
            }

            var opened = (Dictionary<string, List<MediaFile>>)a.Result;
            if (opened.Count == 0)
            {
               Controller.Current.MessageQueue.AddMessage(new Message("No other program has an indexed media file opened.")
               {
                  AutoDeleteTime = TimeSpan.FromSeconds(5.0)
               });
            }
            else
            {
               Controller.Current.InitAndOpenRegisteredWindowKind(WindowKind.MediaFileResultWindow, false, new HandleResultViewModel(opened));
            }
         };
         worker.RunWorkerAsync();
      }

      #endregion
   }
}
