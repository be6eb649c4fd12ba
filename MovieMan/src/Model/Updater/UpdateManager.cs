/*
 * Runs queued media items through four background workers (file analysis, movie web search, series
 * web search and artwork download) and collects the results. Items added to AllItems enter
 * ReadyItems. Whenever ReadyItems gains an item, or a ready item changes a relevant flag, each
 * idle worker picks an eligible ready item, which moves to BusyItems while that worker holds it.
 * When the worker hands it back, the item returns to ReadyItems and is finished if it seems done,
 * and the same worker is started on its next item. The stopWorking flag halts new starts, and
 * FinishEditing raises UpdateItems with the finished items and the series they need.
 */
using FenraNix;
using FenraNix.Collections;
using log4net;
using MovieMan.Extensions;
using MovieMan.Model.Updater.Tmdb;
using MovieMan.Properties;
using MovieMan.Settings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace MovieMan.Model.Updater
{
	public class UpdateManager
	{
		#region Fields
		/// <summary>
		/// When true, no worker is started from ReadyItems additions, item property changes or
		/// handed-back items. Poke and AllItemsChanged still run regardless. FinishEditing sets it
		/// and ToggleWork flips it.
		/// </summary>
		private bool stopWorking;
		#endregion

		#region Events
		/// <summary>
		/// Raised by FinishEditing with the new and changed finished items and the cached series
		/// they refer to.
		/// </summary>
		public event EventHandler<UpdateItemsEventArgs> UpdateItems;
		/// <summary>
		/// Raised when a worker hands back an item whose HasIssue is set.
		/// </summary>
		public event EventHandler<ItemIssueEventArgs> ItemIssue;
		#endregion

		#region Constructors
		public UpdateManager()
		{
			Analyzer = new AnalyzeWorker();
			// Each worker's hand-back is routed to NextItemQueried together with the worker
			// itself, so the manager knows which worker to start on the next item.
			Analyzer.QueryNextItem += (sender, args) => NextItemQueried(args.UpdatedItem, Analyzer);

			MovieSearcher = new MovieWebsearcherWorker();
			MovieSearcher.QueryNextItem += (sender, args) => NextItemQueried(args.UpdatedItem, MovieSearcher);

			SeriesSearcher = new SeriesWebsearcherWorker();
			SeriesSearcher.QueryNextItem += (sender, args) => NextItemQueried(args.UpdatedItem, SeriesSearcher);

			MovieArtworkDownloader = new TmdbImageDownloader();
			MovieArtworkDownloader.QueryNextItem += (sender, args) => NextItemQueried(args.UpdatedItem, MovieArtworkDownloader);

			AllItems = new ObservableCollection<UpdateItem>();
			// Adding to AllItems is what puts an item into the ready queue, via AllItemsChanged.
			AllItems.CollectionChanged += AllItemsChanged;

			FinishedItems = new ObservableCollection<UpdateItem>();

			ReadyItems = new ItemsObservingObservableCollection<UpdateItem>();
			// Its ItemChanged event, handled by ReInvokeWorkers, lets a property change of a ready
			// item wake idle workers.
			ReadyItems.ItemChanged += ReInvokeWorkers;
			ReadyItems.CollectionChanged += ReadyItemsChanged;

			// Holds items taken by a worker and not yet handed back. The code moves each item so
			// it sits in at most one of ReadyItems and BusyItems.
			BusyItems = new List<UpdateItem>();

			// New items get every step enabled by default.
			DoAnalyzeOnNewItems = true;
			DoImagesearchOnNewItems = true;
			DoWebsearchOnNewItems = true;
		}
		#endregion

		#region Properties
		public ObservableCollection<UpdateItem> AllItems { get; set; }
		public ObservableCollection<UpdateItem> FinishedItems { get; set; }

		public bool DoAnalyzeOnNewItems { get; set; }
		public bool DoWebsearchOnNewItems { get; set; }
		public bool DoImagesearchOnNewItems { get; set; }

		protected ItemsObservingObservableCollection<UpdateItem> ReadyItems { get; set; }
		private List<UpdateItem> BusyItems { get; set; }

		private AnalyzeWorker Analyzer { get; set; }
		private MovieWebsearcherWorker MovieSearcher { get; set; }
		private SeriesWebsearcherWorker SeriesSearcher { get; set; }
		private TmdbImageDownloader MovieArtworkDownloader { get; set; }
		#endregion

		#region Methods
		public void AddNewItem(MovieType type, MediaFileStructure file)
		{
			// The step flags come from the Do...OnNewItems values at the moment of adding, so
			// changing those later does not affect items already added.
			var mediaFile = file.ToMediaFile(type);
			// Movie search is enabled only for Cinema and series search only for Series, so an
			// item of any other type gets neither web search.
			var updateItem = new UpdateItem(mediaFile)
			{
				IsAnalyzeEnabled = DoAnalyzeOnNewItems,
				IsMovieWebsearchEnabled = DoWebsearchOnNewItems && (type == MovieType.Cinema),
				IsSeriesWebsearchEnabled = DoWebsearchOnNewItems && (type == MovieType.Series),
				IsCoverDownloadEnabled = DoImagesearchOnNewItems
			};
			// Adding triggers AllItemsChanged, which queues the item and may start idle workers at
			// once.
			AllItems.Add(updateItem);
		}
		public void AddOldItem(MediaFile mediaFile, bool doAnalyze, bool doWebsearch, bool doImageSearch)
		{
			// The item works on a deep clone. Setting IsNew to false makes it reported among
			// ChangedItems rather than NewItems.
			var clone = mediaFile.DeepClone();
			var updateItem = new UpdateItem(clone)
			{
				IsAnalyzeEnabled = doAnalyze,
				IsMovieWebsearchEnabled = doWebsearch && (clone.Type == MovieType.Cinema),
				IsSeriesWebsearchEnabled = doWebsearch && (clone.Type == MovieType.Series),
				IsCoverDownloadEnabled = doImageSearch,
				IsNew = false
			};
			AllItems.Add(updateItem);
		}
		public void AddNewItemsRange(string directory, MovieType type)
		{
			// Each media file found under the directory is added as a new item of the given type.
			AddNewItemsRange(FileSystemHelper.Helper.SearchMediaFilesRecursive(directory, true, true), type);
		}
		public void AddNewItemsRange(IEnumerable<MediaFileStructure> files, MovieType type)
		{
			foreach (var file in files)
			{
				AddNewItem(type, file);
			}
		}
		/// <summary>
		/// Marks every item in AllItems as finished when the steps named by the true flags are
		/// done; a false flag is not checked. For example, with (true, false, true) an item with
		/// analysis and cover download done is marked even if no web search ran. Marked items stay
		/// in AllItems, and OnUpdateItems picks them up by IsUpdateFinished.
		/// </summary>
		public void SmartMarkFinished(bool analyzeDone, bool movieOrSeriesSearchDone, bool imageSearchDone)
		{
			foreach (var item in AllItems)
			{
				if (analyzeDone && !item.IsAnalyzeDone)
				{
					continue;
				}

				// Either web search being done satisfies this flag.
				if (movieOrSeriesSearchDone && !item.IsMovieWebsearchDone && !item.IsSeriesWebsearchDone)
				{
					continue;
				}

				if (imageSearchDone && !item.IsCoverDownloadDone)
				{
					continue;
				}

				item.IsUpdateFinished = true;
			}
		}

		public void FinishEditing()
		{
			// The flag is set before the event is raised, so items handed back afterwards start no
			// further work. Steps already running are not stopped.
			stopWorking = true;
			OnUpdateItems();
		}
		/// <summary>
		/// Starts each idle worker on its next eligible item, whether or not work is stopped.
		/// </summary>
		public void Poke()
		{
			if (!Analyzer.Busy)
			{
				InvokeAnalyzer();
			}
			if (!MovieSearcher.Busy)
			{
				InvokeMovieWebsearcher();
			}
			if (!SeriesSearcher.Busy)
			{
				InvokeSeriesWebsearcher();
			}
			if (!MovieArtworkDownloader.Busy)
			{
				InvokeMovieArtworkDownloader();
			}
		}
		/// <summary>
		/// Only flips the flag and starts no worker itself. After resuming, work restarts at the
		/// next ReadyItems addition, relevant item property change or Poke.
		/// </summary>
		public void ToggleWork()
		{
			stopWorking = !stopWorking;
		}

		public void Finish(UpdateItem item)
		{
			// Does nothing unless the item is still in AllItems, so finishing an item twice adds
			// it to FinishedItems once. The removal raises AllItemsChanged, which already takes
			// the item out of ReadyItems or BusyItems.
			if (AllItems.Remove(item))
			{
				item.IsUpdateFinished = true;
				FinishedItems.Add(item);
				BusyItems.Remove(item);
				ReadyItems.Remove(item);
			}
		}

		protected virtual void OnUpdateItems()
		{
			if (null != UpdateItems)
			{
				// This query is deferred, so each use below rescans AllItems. Items marked by
				// SmartMarkFinished and items moved by Finish are both included.
				var finishedItems = AllItems.Where(x => x.IsUpdateFinished).Concat(FinishedItems);

				var requiredIds = finishedItems.Select(item => item.Data.SeriesId).Distinct();
				// Only cached series whose Id, as text, matches a SeriesId of a finished item are
				// passed on. The cache is read under the lock its workers fill it under.
				List<Series> requiredSeries;
				lock (SeriesWebsearcherWorker.SeriesParserCache)
				{
					requiredSeries = SeriesWebsearcherWorker.SeriesParserCache.Values.Select(x => x.Series).Where(x => requiredIds.Contains(x.Id.ToString())).ToList();
				}

				foreach (var updateItem in finishedItems)
				{
					// Every image of a finished item is queued before subscribers receive the
					// event.
					foreach (var image in updateItem.Images)
					{
						image.AddToQueue();
					}
				}

				var args = new UpdateItemsEventArgs()
				{
					NewItems = finishedItems.Where(x => x.IsNew).ToList(),
					ChangedItems = finishedItems.Where(x => !x.IsNew).ToList(),
					RequiredSeries = requiredSeries
				};
				UpdateItems(this, args);
			}
		}
		protected void OnItemIssue(UpdateItem item)
		{
			if (null != ItemIssue)
			{
				ItemIssue(this, new ItemIssueEventArgs(item));
			}
		}

		/// <summary>
		/// Keeps ReadyItems in step with AllItems. Move and Reset actions are not handled.
		/// </summary>
		private void AllItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			UpdateItem updateItem;
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
				case NotifyCollectionChangedAction.Replace:
					foreach (var item in e.NewItems)
					{
						updateItem = (UpdateItem)item;
						ReadyItems.Add(updateItem);
					}
					break;
				case NotifyCollectionChangedAction.Remove:
					foreach (var item in e.OldItems)
					{
						updateItem = (UpdateItem)item;
						// A removed item is either waiting or held by a worker. Taking it out of
						// BusyItems keeps NextItemQueried from putting it back when the worker
						// returns it.
						if (ReadyItems.Contains(updateItem))
						{
							ReadyItems.Remove(updateItem);
						}
						else
						{
							BusyItems.Remove(updateItem);
						}
					}
					break;
			}
		}
		private void ReadyItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (stopWorking)
			{
				return;
			}

			// Removals also raise this handler, but only additions and replacements start workers.
			if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
			{
				if (!Analyzer.Busy)
				{
					InvokeAnalyzer();
				}
				if (!MovieSearcher.Busy)
				{
					InvokeMovieWebsearcher();
				}
				if (!SeriesSearcher.Busy)
				{
					InvokeSeriesWebsearcher();
				}
				if (!MovieArtworkDownloader.Busy)
				{
					InvokeMovieArtworkDownloader();
				}
			}
		}

		private void NextItemQueried(UpdateItem item, IUpdateWorker updateWorker)
		{
			// The worker hands the item back when its step is done. It returns to ReadyItems
			// before the finish check, so Finish can take it out of both lists. An item finished
			// or removed meanwhile is no longer in BusyItems and does not return.
			if (BusyItems.Remove(item))
			{
				ReadyItems.Add(item);
			}

			if (item.SeemsFinished)
			{
				Finish(item);
			}
			// The issue event is raised after the finish check, so a finished item with an issue
			// is still reported.
			if (item.HasIssue)
			{
				OnItemIssue(item);
			}

			// While work is stopped, no next item is started. Resuming pokes the workers.
			if (stopWorking)
			{
				return;
			}

			// call appropriate UpdateWorker
			if (updateWorker == Analyzer)
			{
				InvokeAnalyzer();
			}
			else if (updateWorker == MovieSearcher)
			{
				InvokeMovieWebsearcher();
			}
			else if (updateWorker == SeriesSearcher)
			{
				InvokeSeriesWebsearcher();
			}
			else if (updateWorker == MovieArtworkDownloader)
			{
				InvokeMovieArtworkDownloader();
			}
		}

		private void InvokeAnalyzer()
		{
			if (Analyzer.Busy)
			{
				return;
			}

			// Picks the first ready item, among those with analysis enabled and not done, that has
			// the lowest WorkedCount, so items take turns. For example, counts 2, 0, 1, 0 give a
			// minimum of 0 and pick the second item; its count becomes 1, so the next pick is the
			// fourth. Min runs only while the list has an element, so an empty list yields null
			// rather than throwing.
			var filteredList = ReadyItems.Where(x => x.IsAnalyzeEnabled && !x.IsAnalyzeDone);
			var item = filteredList.Where(x => x.WorkedCount == filteredList.Select(k => k.WorkedCount).Min()).FirstOrDefault();
			if (null != item)
			{
				// The item leaves ReadyItems before processing starts, so no other worker can take
				// it while this one holds it.
				ReadyItems.Remove(item);
				BusyItems.Add(item);
				// WorkedCount counts the steps started on this item by any worker.
				item.WorkedCount++;

				// call analyzer async mod
				Analyzer.BeginItemStepProcessing(item);
			}
		}
		private void InvokeMovieWebsearcher()
		{
			if (MovieSearcher.Busy)
			{
				return;
			}

			// Same selection as InvokeAnalyzer, over items needing a movie web search.
			var filteredList = ReadyItems.Where(x => x.IsMovieWebsearchEnabled && !x.IsMovieWebsearchDone);
			var item = filteredList.Where(x => x.WorkedCount == filteredList.Select(k => k.WorkedCount).Min()).FirstOrDefault();
			if (null != item)
			{
				ReadyItems.Remove(item);
				BusyItems.Add(item);
				item.WorkedCount++;

				// call websearcher async mod
				MovieSearcher.BeginItemStepProcessing(item);
			}
		}
		private void InvokeSeriesWebsearcher()
		{
			if (SeriesSearcher.Busy)
			{
				return;
			}

			// Same selection, over items needing a series web search.
			var filteredList = ReadyItems.Where(x => x.IsSeriesWebsearchEnabled && !x.IsSeriesWebsearchDone);
			var item = filteredList.Where(x => x.WorkedCount == filteredList.Select(k => k.WorkedCount).Min()).FirstOrDefault();
			if (null != item)
			{
				ReadyItems.Remove(item);
				BusyItems.Add(item);
				item.WorkedCount++;

				// call websearcher async mod
				SeriesSearcher.BeginItemStepProcessing(item);
			}
		}
		private void InvokeMovieArtworkDownloader()
		{
			if (MovieArtworkDownloader.Busy)
			{
				return;
			}

			// Besides the enable and done flags, an item must allow artwork download and must not
			// be in image selection. A change to any of those properties reaches ReInvokeWorkers
			// and causes a retry.
			var filteredList = ReadyItems.Where(x => x.CanDoMovieArtworkDownload && x.IsCoverDownloadEnabled && !x.IsCoverDownloadDone && (x.MovieImageWebsearchStatus != ImageDownloadState.ImageSelection));
			var item = filteredList.Where(x => x.WorkedCount == filteredList.Select(k => k.WorkedCount).Min()).FirstOrDefault();
			if (null != item)
			{
				ReadyItems.Remove(item);
				BusyItems.Add(item);
				item.WorkedCount++;

				MovieArtworkDownloader.BeginItemStepProcessing(item);
			}
		}
		#endregion

		#region Eventhandlers
		private void ReInvokeWorkers(object sender, ItemChangedEventArgs e)
		{
			// A change to any of these properties can make an item eligible for a worker, so all
			// idle workers are given another try, unless work is stopped. Other property changes
			// are ignored.
			string[] propNames = { "IsAnalyzeEnabled", "IsAnalyzeDone", "IsMovieWebsearchEnabled", "IsMovieWebsearchDone", "IsSeriesWebsearchEnabled", "IsSeriesWebsearchDone", "CanDoMovieArtworkDownload", "IsCoverDownloadDone", "MovieImageWebsearchStatus", "SeriesWebsearchStatus", "IsCoverDownloadEnabled" };
			if (!stopWorking && propNames.Contains(e.ChangedPropertyName))
			{
				Poke();
			}
		}
		#endregion
	}
}
