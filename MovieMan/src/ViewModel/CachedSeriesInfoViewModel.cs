/*
 * Keeps an observable list of view models for the cached series of the Thetvdb cache provider,
 * rebuilt from scratch at construction and whenever the provider raises SeriesParserCacheChanged.
 */
namespace MovieMan.ViewModel
{
    using System.Collections.ObjectModel;

    using MovieMan.Model.Updater.Thetvdb;

    public class CachedSeriesInfoViewModel : ViewModelBase
    {
        public CachedSeriesInfoViewModel()
        {
            this.Series = new ObservableCollection<ThetvdbCachedSeriesViewModel>();

            ThetvdbSeriesCacheInfoProvider.Current.SeriesParserCacheChanged += (s, a) => this.RefreshSeries();

            this.RefreshSeries();
        }

        public ObservableCollection<ThetvdbCachedSeriesViewModel> Series { get; private set; }

        public override void InitShell()
        {
        }

        private void RefreshSeries()
        {
            // Clearing and re-adding makes the list match the provider exactly, at the cost of new
            // wrappers for every series on each change.
            this.Series.Clear();

            foreach (ThetvdbCachedSeries series in ThetvdbSeriesCacheInfoProvider.Current.CachedSeries)
			{
			    this.Series.Add(new ThetvdbCachedSeriesViewModel(series));
			}
		}
    }
}
