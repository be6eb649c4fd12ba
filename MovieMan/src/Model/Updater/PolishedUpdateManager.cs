/*
 * Runs update items through four workers: analysis, movie web search, series web search and image
 * download. Each item added to AllItems is sorted into a ready or an issued list.
 * NotifyWaitingWorkers gives each idle worker the first ready item it accepts and moves that item
 * to the busy list. When a worker raises QueryNextItem, the item moves to issued, finished or back
 * to ready, and idle workers are notified again. Stop pauses the hand-out of new steps, and
 * ApplyUpdate stops and raises UpdateItems with the finished items and the series they need.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using MovieMan.Extensions;
using MovieMan.Model.Updater.Tmdb;
using MovieMan.ViewModel;

namespace MovieMan.Model.Updater
{
    public class PolishedUpdateManager
    {

        /// <summary>
        /// Starts false, so work is handed out as soon as items arrive, without a call to Start.
        /// </summary>
        private bool isPaused;

        public PolishedUpdateManager()
        {
            AllItems = new ObservableCollection<UpdateItem>();
            // Subscribed before any item can be added, so every added item is sorted into the
            // ready or issued list.
            AllItems.CollectionChanged += (s, a) => OnNewItemRecognized(a);
            FinishedItems = new ObservableCollection<UpdateItem>();
            ReadyItems = new List<UpdateItem>();
            BusyItems = new List<UpdateItem>();
            IssuedItems = new List<UpdateItem>();
            ItemsToRemove = new List<UpdateItem>();

            var analyzeWorker = new AnalyzeWorker();

            var websearchWorker = new MovieWebsearcherWorker();

            var seriesWebsearchWorker = new SeriesWebsearcherWorker();

            var imageDownloader = new TmdbImageDownloader();
            // NotifyWaitingWorkers visits workers in this order, so when several idle workers
            // accept the same ready item, the earlier one gets it.
            Workers = new List<IUpdateWorker> { analyzeWorker, 
                                                websearchWorker, 
                                                seriesWebsearchWorker,
                                                imageDownloader };
            InitWorkerEvents();
            Controller.Current.RegisteredUpdateManager = this;
        }

        public event System.EventHandler<UpdateItemsEventArgs> UpdateItems;

        protected virtual void OnUpdateItems()
        {
            if (UpdateItems != null)
            {
                // This is the live FinishedItems collection, not a copy.
                var items = FinishedItems;

                // Looks up, for each finished item, the cached series whose Id matches the item's
                // SeriesId. Items with no match give null, which Distinct keeps once in the list.
                // SingleOrDefault throws if two cached entries share an Id. The cache is read under
                // the lock its workers fill it under.
                List<Series> series;
                lock (SeriesWebsearcherWorker.SeriesParserCache)
                {
                    series = (from item in items
                              select SeriesWebsearcherWorker.SeriesParserCache.Values
                                  .Select(x => x.Series)
                                  .SingleOrDefault(
                                  cachedSeries => cachedSeries.Id.ToString() == item.Data.SeriesId)).Distinct().ToList();
                }
                foreach (var item in items)
                {
                    // Each image of a finished item is queued before the event is raised.
                    foreach (var image in item.Images)
                    {
                        image.AddToQueue();
                    }
                }
                var updateEvent = new UpdateItemsEventArgs
                {
                    NewItems = items.Where(x => x.IsNew).ToList(),
                    ChangedItems = items.Where(x => !x.IsNew).ToList(),
                    RequiredSeries = series,
                };
                UpdateItems(this, updateEvent);
            }
        }

        public ObservableCollection<UpdateItem> AllItems { get; private set; }
        public ObservableCollection<UpdateItem> FinishedItems { get; private set; }
        private List<UpdateItem> ReadyItems { get; set; }
        private List<UpdateItem> BusyItems { get; set; }
        private List<UpdateItem> IssuedItems { get; set; }
        private List<UpdateItem> ItemsToRemove { get; set; }
        private List<IUpdateWorker> Workers { get; set; }



        /// <summary>
        /// Clears the issue and makes the item ready again. If the item was not in the issued list,
        /// it is still added to ready.
        /// </summary>
        public void ItemResolved(UpdateItem item)
        {
            item.HasIssue = false;
            IssuedItems.Remove(item);
            ReadyItems.Add(item);

            NotifyWaitingWorkers();
        }

        public event System.EventHandler<ItemIssueEventArgs> ItemIssue;
        protected void OnItemIssue(UpdateItem item)
        {
            if (ItemIssue != null)
                ItemIssue(this, new ItemIssueEventArgs(item));
        }

        private void InitWorkerEvents()
        {
            foreach (var updateWorker in Workers)
            {
                // The foreach variable is fresh on each pass, so each handler passes its own
                // worker.
                updateWorker.QueryNextItem += (sender, args) => OnWorkerStepComleted(updateWorker, args.UpdatedItem);
            }
        }

        /// <summary>
        /// Frees the item from the busy list and sorts it again. Items marked for removal while
        /// busy are dropped here and not requeued.
        /// </summary>
        private void OnWorkerStepComleted(IUpdateWorker updateWorker, UpdateItem updatedItem)
        {
            BusyItems.Remove(updatedItem);

            if (!ItemsToRemove.Contains(updatedItem))
            {
                // An issue takes precedence, so an item with HasIssue set goes to the issued list
                // even if SeemsFinished is also true.
                if (updatedItem.HasIssue)
                {
                    IssuedItems.Add(updatedItem);
                    OnItemIssue(updatedItem);
                }
                else if (updatedItem.SeemsFinished)
                {
                    updatedItem.IsUpdateFinished = true;
                    FinishedItems.Add(updatedItem);
                    // Removing it raises a Remove change, but the item is no longer in busy, ready
                    // or issued, so OnNewItemRecognized does nothing with it.
                    AllItems.Remove(updatedItem);
                }
                else
                {
                    ReadyItems.Add(updatedItem);
                }
            }

            // Runs even when the item was dropped, so the worker just freed can take its next
            // item, unless paused.
            NotifyWaitingWorkers();
        }

        public bool Working => !isPaused;

        private void OnNewItemRecognized(NotifyCollectionChangedEventArgs collectionArgs)
        {
            switch (collectionArgs.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (UpdateItem updateItem in collectionArgs.NewItems)
                    {
                        if (updateItem.HasIssue)
                        {
                            IssuedItems.Add(updateItem);
                        }
                        else
                        {
                            ReadyItems.Add(updateItem);
                        }
                    }


                    NotifyWaitingWorkers();
                    break;
                // A busy item cannot be taken back from its worker mid-step, so it is only marked
                // and is discarded when the step completes.
                case NotifyCollectionChangedAction.Remove:
                    foreach (UpdateItem updateItem in collectionArgs.OldItems)
                    {
                        if (BusyItems.Contains(updateItem))
                        {
                            ItemsToRemove.Add(updateItem);
                            continue;
                        }
                        if (ReadyItems.Contains(updateItem))
                        {
                            ReadyItems.Remove(updateItem);
                            continue;
                        }
                        if (IssuedItems.Contains(updateItem))
                        {
                            IssuedItems.Remove(updateItem);
                            continue;
                        }



                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // Clear() raises Reset without the old items. Ready and issued items are
                    // dropped, and busy ones are marked to be dropped when their step completes.
                    ItemsToRemove.AddRange(BusyItems);
                    ReadyItems.Clear();
                    IssuedItems.Clear();
                    break;
                // Move and Replace actions on AllItems end up here and throw.
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Gives each idle worker at most one item per call. Example: ready is [A, B], the analysis
        /// worker accepts both and the movie worker accepts only A; analysis takes A, and the movie
        /// worker finds nothing left it accepts.
        /// </summary>
        private void NotifyWaitingWorkers()
        {
            if (isPaused)
                return;
            foreach (var worker in Workers)
            {
                if (!worker.Busy)
                {
                    var item = ReadyItems.FirstOrDefault(x => worker.AcceptsItem(x));
                    if (item != null)
                    {
                        ReadyItems.Remove(item);
                        BusyItems.Add(item);
                        worker.BeginItemStepProcessing(item);
                    }
                }
            }
        }

        public void Start()
        {
            isPaused = false;
            NotifyWaitingWorkers();
        }

        /// <summary>
        /// Only stops new steps; steps already running still finish and their items are sorted, but
        /// they are not handed on until Start.
        /// </summary>
        public void Stop()
        {
            isPaused = true;
        }
        /// <summary>
        /// Stops further steps before reporting, so no worker starts on an item while the finished
        /// list is read.
        /// </summary>
        public void ApplyUpdate()
        {
            Stop();
            OnUpdateItems();
        }

        /// <summary>
        /// Moves an item straight to finished, skipping remaining steps. The Remove drops it from
        /// ready or issued, or marks a busy item so its step result is ignored.
        /// </summary>
        public void FinishItem(UpdateItem item)
        {
            if (AllItems.Contains(item))
            {
                item.IsUpdateFinished = true;
                AllItems.Remove(item);
                FinishedItems.Add(item);
            }
        }



        public void AddNewItem(MovieType type, MediaFileStructure file)
        {
            var data = file.ToMediaFile(type);
            var updateItem = new UpdateItem(data)
            {
                IsAnalyzeEnabled = Settings.ProgramSettings.Current.DoAnalyze,
                IsMovieWebsearchEnabled = type == MovieType.Cinema,
                IsSeriesWebsearchEnabled = type == MovieType.Series,
                IsCoverDownloadEnabled = true
            };
            AllItems.Add(updateItem);
        }

        public void AddOldItem(MediaFile mediaFile, bool doAnalyze, bool doWebsearch, bool doImageSearch)
        {
            // Steps work on the object returned by DeepClone, not on the passed mediaFile.
            var data = mediaFile.DeepClone();
            var updateItem = new UpdateItem(data)
            {
                IsAnalyzeEnabled = doAnalyze,
                IsMovieWebsearchEnabled = doWebsearch && data.Type == MovieType.Cinema,
                IsSeriesWebsearchEnabled = doWebsearch && data.Type == MovieType.Series,
                IsCoverDownloadEnabled = doImageSearch,
                IsNew = false
            };
            AllItems.Add(updateItem);
        }

        public void AddNewItemsRange(string directory, MovieType type)
        {
            var files = FileSystemHelper.Helper.SearchMediaFilesRecursive(directory, true, true);
            AddNewItemsRange(files, type);
        }

        public void AddNewItemsRange(IEnumerable<MediaFileStructure> files, MovieType type)
        {
            foreach (var file in files)
            {
                AddNewItem(type, file);
            }
        }
    }
}
