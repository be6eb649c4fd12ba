/*
 * Tests that failed film-search steps move the search on instead of stopping it. An unsuccessful
 * information download goes to Error. A searcher whose first search throws a WebException is run
 * once by UpdateHelper and left at EnterKeyWord.
 */
using System.Net;
using System.Threading;
using MovieMan.Model;
using MovieMan.Updater.WebSearch;
using Xunit;

namespace MovieMan.Tests
{
    /// <summary>The updater window's film searches (WebSearchBase, UpdateHelper).</summary>
    public class WebSearchTests
    {
        private class OfflineSearch : MovieWebSearcher
        {
            /// <summary>
            /// Counts PerformStep calls, and each call throws as a network failure would.
            /// </summary>
            public int Runs;
            public OfflineSearch() : base(new MediaFile("/m/alien.mkv")) { }
            public override bool PerformStep() { Runs++; throw new WebException("offline"); }
        }

        [Fact]
        public void FailedStepsMoveTheSearchOn()
        {
            var download = new MovieWebSearcher(new MediaFile("/m/heat.mkv")) { CurrentStep = SearchStep.InformationDownload };
            download.SetNextStep(false);
            Assert.Equal(SearchStep.Error, download.CurrentStep);

            var search = new OfflineSearch();
            search.SetFirstSearchStep();
            var helper = new UpdateHelper();
            helper.MovieList.Add(search);
            // Waits up to five seconds for the helper's background work to leave FirstSearch.
            SpinWait.SpinUntil(() => search.CurrentStep != SearchStep.FirstSearch, 5000);
            // The extra pause gives time for any retry to show up in Runs before the stop flag is
            // set.
            Thread.Sleep(300);
            helper.PleaseStopDownloadingMovies = true;
            Assert.Equal(SearchStep.EnterKeyWord, search.CurrentStep);
            Assert.Equal(1, search.Runs);
        }
    }
}
