/*
 * Groups the episode files of one series under a single placeholder series item, runs the series
 * web search on that placeholder step by step, and copies its state onto every episode item.
 * StartWork begins the first step and starts the timer, and each tick calls Poke, which begins
 * another step whenever the worker is idle, until the placeholder reaches InformationDownload.
 * AddDirectory turns files into episode items and SuggestItems fills in their season and episode
 * numbers. InvokeCompleted stops the timer, copies the selected series onto each episode and
 * raises Completed with the episode list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using MovieMan.Extensions;
using MovieMan.ViewModel;

namespace MovieMan.Model.Updater
{
    public class MultiEpisodesSeriesWebsearcher
    {
        /// <summary>
        /// A worker owned by this searcher alone, which processes only the placeholder SeriesItem.
        /// </summary>
        private readonly SeriesWebsearcherWorker worker;
        private readonly DispatcherTimer pokeHelper;
        /// <summary>
        /// Set by the first StartWork call and never cleared; until then Poke does nothing.
        /// </summary>
        private bool started;
        /// <summary>
        /// Private backing event for Completed; the public accessors only forward to it.
        /// </summary>
        private event System.EventHandler<CompletedEventArgs> _Completed;

        public event System.EventHandler<CompletedEventArgs> Completed
        {
            add { _Completed += value; }
            remove { _Completed -= value; }
        }

        private UpdateItem seriesItem;
        private ObservableCollection<UpdateItem> singleItems;
        private bool doAnalyzeOnNewItems;
        private bool applyNumberSuggestions;
        private MultiEpisodeDataSuggestor.AdditionalParseInformation additionalPathInformation;
        public MultiEpisodesSeriesWebsearcher()
        {
            // The placeholder wraps a MediaFile with a fixed dummy path and type Series and starts
            // in NameSearch, so the first worker step is the name search.
            SeriesItem = new UpdateItem(new MediaFile("invalid file") { Type = MovieType.Series }) { SeriesWebsearchStatus = SeriesWebsearchState.NameSearch };
            // Every status or selected-series change on the placeholder is pushed to the episode
            // items through SeriesItemChanged.
            SeriesItem.PropertyChanged += (sender, args) => SeriesItemChanged(args.PropertyName);

            SingleItems = new ObservableCollection<UpdateItem>();
            DoAnalyzeOnNewItems = true;
            ApplyNumberSuggestions = true;
            worker = new SeriesWebsearcherWorker { };
            AdditionalPathInformation = MultiEpisodeDataSuggestor.AdditionalParseInformation.None;
            // Once started, the worker is re-triggered every 700 ms. Tick runs on the UI thread that
            // builds the searcher, so the worker starts there and adds its results to the bound
            // lists there.
            pokeHelper = new DispatcherTimer { Interval = System.TimeSpan.FromMilliseconds(700) };
            pokeHelper.Tick += (sender, args) => Poke();

            // Makes this instance reachable through Controller.Current.
            Controller.Current.RegisteredMultiSeriesSearcher = this;
        }

        public UpdateItem SeriesItem
        {
            get => seriesItem;
            private set => seriesItem = value;
        }

        public ObservableCollection<UpdateItem> SingleItems
        {
            get => singleItems;
            private set => singleItems = value;
        }

        public bool DoAnalyzeOnNewItems
        {
            get => doAnalyzeOnNewItems;
            set => doAnalyzeOnNewItems = value;
        }

        public bool ApplyNumberSuggestions
        {
            get => applyNumberSuggestions;
            set => applyNumberSuggestions = value;
        }

        public MultiEpisodeDataSuggestor.AdditionalParseInformation AdditionalPathInformation
        {
            get => additionalPathInformation;
            set => additionalPathInformation = value;
        }


        public void InvokeCompleted()
        {
            // The handler is copied to a local so that the null check and the call use the same
            // delegate.
            var completed = _Completed;
            // The episodes are handed over, so the search is not poked any further.
            pokeHelper.Stop();
            // If no series was selected, the episodes are handed over with their status and series
            // left unchanged.
            if (SeriesItem.SelectedSeries != null)
            {
                foreach (var item in SingleItems)
                {
                    item.SeriesWebsearchStatus = SeriesWebsearchState.InformationDownload;
                    item.SelectedSeries = SeriesItem.SelectedSeries;
                    // The Id is stored as a string; PolishedUpdateManager.OnUpdateItems matches
                    // cached series against this string.
                    item.Data.SeriesId = SeriesItem.SelectedSeries.Id.ToString();
                }
            }
            if (completed != null)
                completed(this, new CompletedEventArgs(SingleItems));
        }
        public void AddDirectory(string directory)
        {
            var files = FileSystemHelper.Helper.SearchMediaFilesRecursive(directory, false, false);
            AddFiles(files);
        }

        public void SuggestItems()
        {
            // A new suggestor is fed the whole list before any item is asked, so each suggestion
            // can depend on every episode present, and each call recomputes the numbers for all
            // items.
            var suggestor = new MultiEpisodeDataSuggestor();
            suggestor.InputForAccuracy(SingleItems, AdditionalPathInformation);

            foreach (var item in SingleItems)
            {
                // When true, the suggestions overwrite SeasonNumber and EpisodeNumber. When false,
                // only the Suggested properties are filled and the current numbers stay as they
                // are.
                if (ApplyNumberSuggestions)
                {
                    item.SeasonNumber = suggestor.SuggestSeason(item);
                    item.EpisodeNumber = suggestor.SuggestEpisode(item);
                }
                else
                {
                    item.SuggestedSeasonNumber = suggestor.SuggestSeason(item);
                    item.SuggestedEpisodeNumber = suggestor.SuggestEpisode(item);
                }
            }
        }

        /// <summary>
        /// Only the first call has any effect; later calls neither restart the worker nor the
        /// timer.
        /// </summary>
        public void StartWork()
        {
            if (!started)
            {
                started = true;
                worker.BeginItemStepProcessing(SeriesItem);
                pokeHelper.Start();
            }
        }

        /// <summary>
        /// Runs on each 700 ms tick. A tick that finds the worker mid-step does nothing, so the
        /// next step begins on the first tick after the step ends.
        /// </summary>
        public void Poke()
        {
            if (!started)
                return;
            if (worker.Busy)
                return;

            // InformationDownload is the end state for the placeholder here, so the timer stops
            // and no further steps begin.
            if (SeriesItem.SeriesWebsearchStatus == SeriesWebsearchState.InformationDownload) //is it done yet?
            {
                pokeHelper.Stop();
            }
            else worker.BeginItemStepProcessing(SeriesItem);
        }
        private void AddFiles(IEnumerable<MediaFileStructure> files)
        {
            foreach (var fileStructure in files)
            {
                // Every file is taken as type Series, whatever it would otherwise be.
                var mediaFile = fileStructure.ToMediaFile(MovieType.Series);

                // The analysis flag is read when the file is added, so changing
                // DoAnalyzeOnNewItems later does not affect items already in the list.
                var updateItem = new UpdateItem(mediaFile)
                {
                    IsAnalyzeEnabled = DoAnalyzeOnNewItems,
                    IsMovieWebsearchEnabled = false,
                    IsSeriesWebsearchEnabled = true,
                    IsCoverDownloadEnabled = true
                };
                SingleItems.Add(updateItem);
            }
            // Suggestions are rerun over all items, so with ApplyNumberSuggestions set, numbers
            // already on earlier items are overwritten.
            SuggestItems();

        }

        /// <summary>
        /// Only episodes present at the time of a change receive it; items added later keep their
        /// own status until the next change on the placeholder.
        /// </summary>
        private void SeriesItemChanged(string propertyName)
        {
            switch (propertyName)
            {
                case nameof(SeriesItem.SeriesWebsearchStatus):
                    foreach (var item in SingleItems)
                        item.SeriesWebsearchStatus = SeriesItem.SeriesWebsearchStatus;
                    break;
                case nameof(SeriesItem.SelectedSeries):
                    foreach (var item in SingleItems)
                    {
                        item.SelectedSeries = SeriesItem.SelectedSeries;
                        // A null selection is still copied to SelectedSeries, but Data.SeriesId
                        // keeps its previous value.
                        if (SeriesItem.SelectedSeries != null)
                        {
                            item.Data.SeriesId = SeriesItem.SelectedSeries.Id.ToString();
                        }
                    }
                    break;
                // These three properties, and any name not listed, cause no action.
                case nameof(SeriesItem.CanChooseSeriesResult):
                    break;
                case nameof(SeriesItem.CanSelectSeasonAndEpisode):
                    break;
                case nameof(SeriesItem.CanDoSeriesDetailDownload):
                    break;
            }
        }


    }
}
