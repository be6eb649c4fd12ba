/*
 * Queues movie and series searchers and runs the movie searchers' steps one at a time on a
 * BackgroundWorker. A change to MovieList, or the worker finishing, pokes the worker. It takes the
 * first workable searcher, runs its current step off the UI thread and feeds the result to
 * SetNextStep. The completion handler then pokes again, so steps keep running until no searcher is
 * workable or PleaseStopDownloadingMovies is set. RefreshDoneList gathers finished searchers from
 * both lists.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using log4net;

namespace MovieMan.Updater.WebSearch
{
    public class UpdateHelper
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public UpdateHelper()
        {
            MovieList = new ObservableCollection<MovieWebSearcher>();
            MovieList.CollectionChanged += MovieListChanged;

            SeriesList = new ObservableCollection<WebSearchBase>();
            SeriesList.CollectionChanged += SeriesListChanged;

            MovieStepWorker = new BackgroundWorker();
            MovieStepWorker.DoWork += MovieStepWorkerWorkMethod;
            MovieStepWorker.RunWorkerCompleted += MovieStepWorkerCompletedMethod;
            SeriesStepWorker = new BackgroundWorker();
            SeriesStepWorker.DoWork += SeriesStepWorkerWorkMethod;
            SeriesStepWorker.RunWorkerCompleted += SeriesStepWorkerCompletedMethod;
        }

        public BackgroundWorker MovieStepWorker { get; set; }
        public BackgroundWorker SeriesStepWorker { get; set; }
        /// <summary>
        /// When set, the poke methods start nothing new; a step already running still finishes.
        /// </summary>
        public bool PleaseStopDownloadingMovies { get; set; }
        public bool PleaseStopDownloadingSeries { get; set; }
        public ObservableCollection<MovieWebSearcher> MovieList { get; set; }
        public ObservableCollection<WebSearchBase> SeriesList { get; set; }
        public ObservableCollection<WebSearchBase> DoneList { get; set; }

        /// <summary>
        /// Returns the first searcher in list order whose IsWorkable is true, or null.
        /// </summary>
        public MovieWebSearcher GetNextWorkableMovie()
        {
            return MovieList.FirstOrDefault(x => x.IsWorkable);
        }

        public WebSearchBase GetNextWorkableSeries()
        {
            return SeriesList.FirstOrDefault(x => x.IsWorkable);
        }

        /// <summary>
        /// Starts the worker only when a workable movie exists and the worker is idle. A poke while
        /// the worker is busy starts nothing, and the completion handler picks up the next
        /// searcher.
        /// </summary>
        public void PokeMovieWorker()
        {
            if (PleaseStopDownloadingMovies) return;
            PleaseStopDownloadingMovies = false;
            var webSearcher = GetNextWorkableMovie();
            if (webSearcher != null)
            {
                if (MovieStepWorker.IsBusy == false)
                {
                    MovieStepWorker.RunWorkerAsync(webSearcher);
                }
            }
        }

        public void PokeSeriesWorker()
        {
            if (PleaseStopDownloadingSeries) return;
            PleaseStopDownloadingSeries = false;
        }

        /// <summary>
        /// Builds a new collection on each call, movies before series, so an earlier DoneList
        /// reference does not see later completions.
        /// </summary>
        public void RefreshDoneList()
        {
            var doneMovies = MovieList.Where(x => x.CurrentStep == SearchStep.Completed);
            var doneSeries = SeriesList.Where(x => x.CurrentStep == SearchStep.Completed);
            DoneList = new ObservableCollection<WebSearchBase>(doneMovies.Concat(doneSeries));
        }

        private void MovieStepWorkerWorkMethod(object sender, DoWorkEventArgs e)
        {
            // Throws unless the argument is a MovieWebSearcher, the type PokeMovieWorker passes.
            var search = e.Argument as MovieWebSearcher;
            if (search == null)
            {
                throw new System.ArgumentException("e.Argument");
            }
            // Runs on the worker thread; the step's result goes straight to SetNextStep, so the
            // searcher changes state off the UI thread. A step that throws, e.g. on a network
            // failure, is logged and fails like a step that returns false.
            bool result;
            try
            {
                result = search.PerformStep();
            }
            catch (System.Exception ex)
            {
                Logger.ErrorFormat("Search step error: {0}", ex);
                result = false;
            }
            search.SetNextStep(result);
            e.Result = search;
        }

        /// <summary>
        /// IsBusy is already false when this handler runs, so the poke can start the next step at
        /// once. This loop carries searchers through successive automatic steps.
        /// </summary>
        private void MovieStepWorkerCompletedMethod(object sender, RunWorkerCompletedEventArgs e)
        {
            if (GetNextWorkableMovie() != null)
            {
                PokeMovieWorker();
            }
        }

        /// <summary>
        /// Any change to the list, such as an add, re-checks for work. While the worker is busy,
        /// the poke starts nothing.
        /// </summary>
        private void MovieListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (GetNextWorkableMovie() != null)
            {
                PokeMovieWorker();
            }
        }

        private void SeriesStepWorkerWorkMethod(object sender, DoWorkEventArgs e)
        {
        }

        private void SeriesStepWorkerCompletedMethod(object sender, RunWorkerCompletedEventArgs e)
        {
            if (GetNextWorkableSeries() != null)
            {
                PokeSeriesWorker();
            }
        }

        private void SeriesListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (GetNextWorkableSeries() != null)
            {
                PokeSeriesWorker();
            }
        }
    }
}
