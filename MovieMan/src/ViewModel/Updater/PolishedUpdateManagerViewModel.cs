using FenraNix.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using log4net;
using MovieMan.Model;
using MovieMan.Model.Interop.Vlc;
using MovieMan.Model.Updater;
using MovieMan.Settings;
using MovieMan.View;

namespace MovieMan.ViewModel.Updater
{
   /// <summary>
   /// The updater window's view model. It creates a PolishedUpdateManager and shows its items,
   /// sorted into ready, busy, issue and finished lists, each item as an UpdateItemViewModel.
   /// </summary>
   public class PolishedUpdateManagerViewModel : ViewModelBase
   {
      private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

      /// <summary>
      /// The item properties that UpdateItemViewModel's commands write last. A change to one of
      /// them while the item waits in the issue list means the user has dealt with the issue.
      /// </summary>
      private static readonly string[] ResolvingProperties = { "MovieImageWebsearchStatus", "MovieWebsearchStatus", "SeriesWebsearchStatus", "EpisodeNumber" };

      /// <summary>
      /// One view model per item, so an item keeps its view model while it moves between lists.
      /// </summary>
      private readonly Dictionary<UpdateItem, UpdateItemViewModel> itemViewModels = new Dictionary<UpdateItem, UpdateItemViewModel>();

      /// <summary>
      /// The items the manager holds as issued. HasIssue alone does not tell, because a worker
      /// sets it on its own thread before the manager takes the item off the worker.
      /// </summary>
      private readonly HashSet<UpdateItem> issuedItems = new HashSet<UpdateItem>();

      private readonly ScreenshotReciever screenshotReciever = new ScreenshotReciever();

      private MovieType newItemsType;

      /// <summary>
      /// The manager's constructor registers it as Controller.Current.RegisteredUpdateManager, where
      /// MainWindowViewModel.RegisterUpdater subscribes to its results.
      /// </summary>
      public PolishedUpdateManagerViewModel()
      {
         Manager = new PolishedUpdateManager();
         ReadyItems = new ObservableCollection<UpdateItemViewModel>();
         BusyItems = new ObservableCollection<UpdateItemViewModel>();
         IssueItems = new ObservableCollection<UpdateItemViewModel>();
         FinishedItems = new ObservableCollection<UpdateItemViewModel>();
         NewItemsType = MovieType.Cinema;

         Manager.AllItems.CollectionChanged += (s, a) => AllItemsChanged(a);
         Manager.FinishedItems.CollectionChanged += (s, a) => FinishedItemsChanged(a);
         Manager.ItemIssue += (s, a) =>
         {
            issuedItems.Add(a.Item);
            Sort(GetViewModel(a.Item));
         };
         screenshotReciever.ScreenshotsArrived += (s, a) => AddScreenshots(a.File, a.Screenshots);
      }

      #region Properties

      public PolishedUpdateManager Manager { get; private set; }

      /// <summary>
      /// Items waiting for the next worker.
      /// </summary>
      public ObservableCollection<UpdateItemViewModel> ReadyItems { get; private set; }

      /// <summary>
      /// Items a worker is processing.
      /// </summary>
      public ObservableCollection<UpdateItemViewModel> BusyItems { get; private set; }

      /// <summary>
      /// Items waiting for the user (a name, a result, a series, an episode or artwork).
      /// </summary>
      public ObservableCollection<UpdateItemViewModel> IssueItems { get; private set; }

      /// <summary>
      /// Items with every step done; Apply hands them to the index.
      /// </summary>
      public ObservableCollection<UpdateItemViewModel> FinishedItems { get; private set; }

      /// <summary>
      /// The type that files and folders added with the add commands get.
      /// </summary>
      public MovieType NewItemsType
      {
         get { return newItemsType; }
         set
         {
            newItemsType = value;
            OnPropertyChanged("NewItemsType");
         }
      }

      public IEnumerable<MovieType> MovieTypes
      {
         get { return Enum.GetValues(typeof(MovieType)).Cast<MovieType>(); }
      }

      /// <summary>
      /// False while the manager is stopped.
      /// </summary>
      public bool Working
      {
         get { return Manager.Working; }
      }

      /// <summary>
      /// The window that shows this view model; Apply closes it.
      /// </summary>
      public Window AttatchedWindow { get; set; }

      #endregion

      #region Commands

      public InjectionCommand AddFilesCommand { get; private set; }
      public InjectionCommand AddFolderCommand { get; private set; }
      public InjectionCommand StartCommand { get; private set; }
      public InjectionCommand StopCommand { get; private set; }
      /// <summary>
      /// Takes an UpdateItemViewModel from the issue list back to the ready list.
      /// </summary>
      public InjectionCommand ResolveIssueCommand { get; private set; }
      /// <summary>
      /// Finishes an UpdateItemViewModel as it is, with the steps it has not done left undone.
      /// </summary>
      public InjectionCommand FinishItemCommand { get; private set; }
      public InjectionCommand RemoveItemCommand { get; private set; }
      public InjectionCommand ApplyCommand { get; private set; }

      #endregion

      public override void InitShell()
      {
         AddFilesCommand = new InjectionCommand(param => AddFiles());
         AddFolderCommand = new InjectionCommand(param => AddFolder());
         StartCommand = new InjectionCommand(param =>
         {
            Manager.Start();
            OnPropertyChanged("Working");
         });
         StopCommand = new InjectionCommand(param =>
         {
            Manager.Stop();
            OnPropertyChanged("Working");
         });
         ResolveIssueCommand = new InjectionCommand(param => Resolve((UpdateItemViewModel)param), param => param is UpdateItemViewModel);
         FinishItemCommand = new InjectionCommand(param => Manager.FinishItem(((UpdateItemViewModel)param).Inner), param => param is UpdateItemViewModel);
         RemoveItemCommand = new InjectionCommand(param => Manager.AllItems.Remove(((UpdateItemViewModel)param).Inner), param => param is UpdateItemViewModel);
         ApplyCommand = new InjectionCommand(param => Apply());
      }

      /// <summary>
      /// Adds files for another update; the manager works on copies of them. A file that is not in
      /// the index yet (the monitor's new files come this way) is added to it as a new item.
      /// </summary>
      public void AddExistingFiles(IEnumerable<MediaFileListViewModel> files, bool doAnalyze, bool doWebsearch, bool doImageSearch)
      {
         foreach (var file in files)
         {
            Manager.AddOldItem(file.Inner, doAnalyze, doWebsearch, doImageSearch);
            Manager.AllItems.Last().IsNew = !Controller.Current.IndexViewModel.AllFiles.Any(x => x.Id == file.Id);
         }
      }

      #region Privates

      private void AddFiles()
      {
         List<string> fileNames;
         var extensions = new Dictionary<string, string>
         {
            { "Media files", string.Join(";", ProgramSettings.Current.MediaFileExtensions.Select(x => "*" + x)) },
            { "All files", "*.*" }
         };
         if (UserPromtHelper.Current.PromptOpenFile(out fileNames, true, "Add media files", extensions))
         {
            Manager.AddNewItemsRange(fileNames.Select(x => new MediaFileStructure(x)), NewItemsType);
         }
      }

      private void AddFolder()
      {
         string directory;
         if (UserPromtHelper.Current.PromptOpenFolder(out directory, false, "Add a folder of media files"))
         {
            Manager.AddNewItemsRange(directory, NewItemsType);
         }
      }

      /// <summary>
      /// Offers screenshots for the finished items that found no artwork, then hands the finished
      /// items to the index through the manager's UpdateItems event and closes the window.
      /// </summary>
      private void Apply()
      {
         var withoutArtwork = FinishedItems.Where(x => x.Images.Count == 0 && x.Inner.Data.CoverPaths.Count == 0 && x.Inner.Data.FanartPaths.Count == 0).ToList();
         if (withoutArtwork.Count > 0 && screenshotReciever.DetectVlc() && UserPromtHelper.Current.PromptCreateScreenshots(withoutArtwork))
         {
            // Leftovers of an earlier run would be taken for this run's screenshots.
            ScreenshotReciever.ClearTemporaryDirectory();
            foreach (var item in withoutArtwork)
            {
               // The item's data is the instance the index receives, so the screenshots reach the
               // index even though they arrive after the update is applied.
               screenshotReciever.Enqueue(item.Inner.Data);
            }
         }

         Manager.ApplyUpdate();
         OnPropertyChanged("Working");
         if (AttatchedWindow != null)
         {
            AttatchedWindow.Close();
         }
      }

      /// <summary>
      /// Moves the screenshots out of the temporary folder into the artwork folder and adds each as
      /// a cover and a fanart of the file. Screenshots is null when VLC produced none.
      /// </summary>
      private static void AddScreenshots(MediaFile file, IEnumerable<string> screenshots)
      {
         if (screenshots == null)
         {
            Logger.Warn(string.Format("No screenshots could be taken of {0}", file.File));
            return;
         }

         foreach (var screenshot in screenshots)
         {
            var artwork = Path.Combine(ReadonlyData.Data.ArtworkDirectory, Guid.NewGuid() + Path.GetExtension(screenshot));
            File.Move(screenshot, artwork);
            file.CoverPaths.Add(artwork);
            file.FanartPaths.Add(artwork);
         }

         if (file.FavouriteCover < 0)
         {
            file.FavouriteCover = 0;
         }
         if (file.FavouriteFanart < 0)
         {
            file.FavouriteFanart = 0;
         }
      }

      private void AllItemsChanged(NotifyCollectionChangedEventArgs args)
      {
         if (args.NewItems != null)
         {
            foreach (UpdateItem item in args.NewItems)
            {
               // The manager files an item that comes with an issue as issued straight away.
               if (item.HasIssue)
               {
                  issuedItems.Add(item);
               }
               Sort(GetViewModel(item));
            }
         }
         if (args.OldItems != null)
         {
            foreach (UpdateItem item in args.OldItems)
            {
               issuedItems.Remove(item);
               Sort(GetViewModel(item));
            }
         }
      }

      private void FinishedItemsChanged(NotifyCollectionChangedEventArgs args)
      {
         if (args.NewItems != null)
         {
            foreach (UpdateItem item in args.NewItems)
            {
               FinishedItems.Add(GetViewModel(item));
            }
         }
      }

      private UpdateItemViewModel GetViewModel(UpdateItem item)
      {
         UpdateItemViewModel viewModel;
         if (!itemViewModels.TryGetValue(item, out viewModel))
         {
            viewModel = new UpdateItemViewModel(item);
            viewModel.PropertyChanged += (s, a) => ItemPropertyChanged(viewModel, a.PropertyName);
            itemViewModels.Add(item, viewModel);
         }
         return viewModel;
      }

      /// <summary>
      /// Workers set IsBusy on their own threads, so the lists are sorted again on the UI thread.
      /// The issue commands run on the UI thread, where the issued items are kept.
      /// </summary>
      private void ItemPropertyChanged(UpdateItemViewModel item, string propertyName)
      {
         var dispatcher = Controller.Current.UiDispatcher;
         if (propertyName == "IsBusy")
         {
            dispatcher.BeginInvoke(new Action(() => Sort(item)));
         }
         else if (ResolvingProperties.Contains(propertyName) && dispatcher.CheckAccess() && issuedItems.Contains(item.Inner))
         {
            Resolve(item);
         }
      }

      private void Resolve(UpdateItemViewModel item)
      {
         if (issuedItems.Remove(item.Inner))
         {
            Manager.ItemResolved(item.Inner);
            Sort(item);
         }
      }

      /// <summary>
      /// Puts the item into the list that matches its state, and takes it out of the others. An
      /// item the manager no longer holds (finished or removed) is in none of the three.
      /// </summary>
      private void Sort(UpdateItemViewModel item)
      {
         ObservableCollection<UpdateItemViewModel> target = null;
         if (Manager.AllItems.Contains(item.Inner))
         {
            target = issuedItems.Contains(item.Inner) ? IssueItems : item.IsBusy ? BusyItems : ReadyItems;
         }

         foreach (var list in new[] { ReadyItems, BusyItems, IssueItems }.Where(x => x != target))
         {
            list.Remove(item);
         }
         if (target != null && !target.Contains(item))
         {
            target.Add(item);
         }
      }

      #endregion
   }
}
