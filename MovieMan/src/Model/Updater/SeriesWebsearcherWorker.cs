/*
 * Moves an update item through a web search for its series, one step per background run. Each step
 * reads the item's SeriesWebsearchStatus, does the work for that state, may move the state on, and
 * hands the item back through QueryNextItem so the owner can start the next step. The states go
 * from suggesting names, to a name search whose hits are reported to the item, to downloading and
 * caching the chosen series' archive, to copying one episode's details into the item. When a step
 * needs user input it sets UiActionRequired, HasIssue and Issue and leaves the state as it is, so
 * the same step runs again later. The providers and the parser cache are static and shared by
 * every worker.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Threading;
using System.Xml;
using log4net;
using MovieMan.Model.Extern;
using MovieMan.Model.Updater.Thetvdb;
using MovieMan.Settings;

namespace MovieMan.Model.Updater
{
    public class SeriesWebsearcherWorker : IUpdateWorker
    {
        /// <summary>
        /// A suggestion is searched automatically only when its accuracy is above this value: 0.3
        /// itself is skipped, 0.31 is tried.
        /// </summary>
        private const double NameSuggestionThreshold = 0.3;
        /// <summary>
        /// These ReportProgress values are message tags, not percentages; the ProgressChanged
        /// handler chooses its action by the tag or by the type of UserState.
        /// </summary>
        private const int CacheRefreshedProgress = -2;
        private const int SearchResultProgress = 42;
        private const int SeriesSelectionProgress = 43;
        /// <summary>
        /// Set by InitializeComponents and shared by every worker instance.
        /// </summary>
        private static ThetvdbSeriesCacheInfoProvider cachedSeriesProvider;
        private static ThetvdbMirrorProvider mirrorProvider;
        private static bool componentsInitialized;
        private readonly BackgroundWorker worker;

        public SeriesWebsearcherWorker()
        {
            worker = new BackgroundWorker();

            // Each RunWorkerAsync runs exactly one step in DoWork; when it ends,
            // RunWorkerCompleted passes the item on through QueryNextItem.
            worker.DoWork += (sender, args) => DoWork(args);
            worker.RunWorkerCompleted += (sender, args) => OnQueryNextItem(args);
            worker.WorkerReportsProgress = true;
            // Progress reports let the background step change data on the thread that started the
            // worker, because BackgroundWorker raises ProgressChanged on the synchronization
            // context captured by RunWorkerAsync.
            worker.ProgressChanged += (sender, args) =>
            {
                if (args.ProgressPercentage == CacheRefreshedProgress)
                {
                    // The cache is reloaded before the action runs, because the action looks up
                    // the files that ParseSelection has just extracted.
                    cachedSeriesProvider.ReloadCache();
                    ((Action)args.UserState).Invoke();
                }
                else if (args.UserState is KeyValuePair<UpdateItem, ThetvdbCachedSeries>)
                {
                    KeyValuePair<UpdateItem, ThetvdbCachedSeries> pair = (KeyValuePair<UpdateItem, ThetvdbCachedSeries>)args.UserState;
                    SetSeries(pair.Key, pair.Value);
                }
                else
                {
                    // Any other UserState has to be a search-result pair, or this cast throws.
                    KeyValuePair<UpdateItem, SeriesWebsearchResult> pair =
                        (KeyValuePair<UpdateItem, SeriesWebsearchResult>)args.UserState;
                    pair.Key.SeriesWebsearchResults.Add(pair.Value);
                }
            };
        }

        /// <summary>
        /// Matches the signature of SetSeries so it can be passed to Dispatcher.BeginInvoke.
        /// </summary>
        private delegate void Del(UpdateItem item, ThetvdbCachedSeries series);

        public event EventHandler<QueryNextItemEventArgs> QueryNextItem;

        /// <summary>
        /// Runs on the worker thread. The Initializing state only builds suggestions and moves to
        /// NameSearch; the search itself waits for the next step.
        /// </summary>
        private void DoWork(DoWorkEventArgs args)
        {
            UpdateItem item = (UpdateItem)args.Argument;
            item.IsBusy = true;

            // The flag is static, so only the first step of any worker fetches the providers.
            if (!componentsInitialized)
            {
                item.Status = "Initializing components...";
                InitializeComponents();
                item.Status = "Continuing";
            }

            switch (item.SeriesWebsearchStatus)
            {
                case SeriesWebsearchState.Initializing:
                    GetWebsearchSuggestions(item);
                    item.SeriesWebsearchStatus = SeriesWebsearchState.NameSearch;
                    break;
                case SeriesWebsearchState.NameSearch:
                    DoNameSearch(item);
                    break;
                case SeriesWebsearchState.ParseSelection:
                    ParseSelection(item);
                    break;
                case SeriesWebsearchState.InformationDownload:
                    try
                    {
                        DoInformationDownload(item);
                    }
                    catch (Exception ex)
                    {
                        // A record that cannot be read or transferred makes the item wait for the
                        // user instead of failing on the UI thread.
                        item.Error = "Information download error: " + ex.Message;
                        item.UiActionRequired = "Select a season and episode, or another series";
                        item.HasIssue = true;
                        item.Issue = IssueKind.SelectEpisode;
                        Logger.Error("Information download error: ", ex);
                    }
                    break;
                case SeriesWebsearchState.Finished:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            item.IsBusy = false;

            // The item is stored as the result so OnQueryNextItem can pass it on.
            args.Result = item;

            Thread.Sleep(100);
        }

        /// <summary>
        /// Picks one name per call: a newly typed user name first, otherwise the next untried
        /// suggestion above the threshold. The choice is marked as tried, or remembered as the last
        /// user name, before the request is made, so a failed or empty search moves on to the next
        /// candidate on the following step.
        /// </summary>
        private void DoNameSearch(UpdateItem item)
        {
            try
            {
                // A user name equal to the last one searched counts as nothing new, so it is not
                // searched twice in a row.
                string suggestion = item.UserSeriesSearchName == item.LastUserSeriesSearchName
                    ? string.Empty
                    : item.UserSeriesSearchName;

                if (string.IsNullOrEmpty(suggestion))
                {
                    // Example: suggestions with accuracy 0.8 (already tried), 0.2 and 0.5 in that
                    // order give the 0.5 one; the 0.2 one is never used automatically.
                    foreach (NameSuggestion seriesSuggestion in item.SeriesSuggestions)
                    {
                        if (!seriesSuggestion.Tried && seriesSuggestion.Accuracy > NameSuggestionThreshold)
                        {
                            suggestion = seriesSuggestion.Suggestion;
                            seriesSuggestion.Tried = true;
                            break;
                        }
                    }
                }
                else
                {
                    item.LastUserSeriesSearchName = suggestion;
                }

                // No candidate is left, so the state stays NameSearch until the user types a name.
                if (string.IsNullOrEmpty(suggestion))
                {
                    item.UiActionRequired = "Enter a series name for search.";
                    item.HasIssue = true;
                    item.Issue = IssueKind.EnterSeriesName;
                    return;
                }

                item.UiActionRequired = string.Empty;
                item.Status = "Searching";

                ThetvdbMirror mirror = mirrorProvider.GetMirror(ThetvdbMirrorType.Xml);
                // The series name is escaped with Uri.EscapeDataString because it goes into the
                // query string; the language comes from the program settings.
                string finalUrl = ThetvdbConstants.SeriesSearchUrl
                    .Replace("<mirrorpath>", mirror.Path)
                    .Replace("<seriesname>", Uri.EscapeDataString(suggestion))
                    .Replace("<language>", ProgramSettings.Current.SeriesWebsearchLocale);

                WebClient client = new WebClient();
                using (Stream xmlStream = client.OpenRead(finalUrl))
                {
                    XmlDocument document = new XmlDocument();
                    // With XmlResolver set to null, Load does not fetch external DTDs or entities.
                    document.XmlResolver = null;
                    document.Load(xmlStream);

                    // Every child of the root has to be an element, or this cast throws and the
                    // catch below records a name-search error. Tag names are lowercased, so the
                    // three tags match in any case; tags that are absent leave their property
                    // null.
                    foreach (XmlElement seriesRecord in document.DocumentElement.ChildNodes)
                    {
                        SeriesWebsearchResult result = new SeriesWebsearchResult();
                        foreach (XmlElement tvdbData in seriesRecord.ChildNodes)
                        {
                            switch (tvdbData.Name.ToLower())
                            {
                                case "seriesid":
                                    result.Id = tvdbData.InnerText;
                                    break;
                                case "language":
                                    result.Language = ThetvdbLanguage.FromCode(tvdbData.InnerText);
                                    break;
                                case "seriesname":
                                    result.Name = tvdbData.InnerText;
                                    break;
                            }
                        }

                        // Each hit is reported rather than added here, so SeriesWebsearchResults
                        // changes only on the thread that started the worker.
                        worker.ReportProgress(SearchResultProgress,
                            new KeyValuePair<UpdateItem, SeriesWebsearchResult>(item, result));
                    }

                    // With hits, the next step waits for a selection; with none, the state stays
                    // NameSearch and the next step tries another candidate.
                    item.SeriesWebsearchStatus = document.DocumentElement.ChildNodes.Count > 0
                        ? SeriesWebsearchState.ParseSelection
                        : SeriesWebsearchState.NameSearch;
                    item.UiActionRequired = item.SeriesWebsearchStatus == SeriesWebsearchState.NameSearch
                        ? "No results. Try again."
                        : string.Empty;
                    Debug.WriteLine(document.DocumentElement.ChildNodes.Count + " results found on " + suggestion);
                }
            }
            catch (Exception ex)
            {
                // The state is left unchanged, so the next step searches again with the next
                // candidate.
                item.Error = "Name search error: " + ex.Message;
                Logger.Error("Name search error: ", ex);
            }
        }

        /// <summary>
        /// The first result marked IsSelected is used. Its archive is downloaded from a zip mirror
        /// and two entries are extracted into the series cache. The selection is then applied
        /// through a progress report, after the cache has been reloaded.
        /// </summary>
        private void ParseSelection(UpdateItem item)
        {
            SeriesWebsearchResult selection = item.SeriesWebsearchResults.FirstOrDefault(x => x.IsSelected);
            if (selection == null)
            {
                item.UiActionRequired = "Select a series.";
                item.HasIssue = true;
                item.Issue = IssueKind.ChooseSeries;
                return;
            }

            item.UiActionRequired = string.Empty;
            item.Status = "Obtaining series details";

            try
            {
                ThetvdbMirror mirror = mirrorProvider.GetMirror(ThetvdbMirrorType.Zip);
                // The hit's language code sets both the archive URL and the entry to extract: code
                // de fetches de.zip and extracts de.xml. A hit without a language throws here and
                // ends up in the parsing-error branch.
                string language = selection.Language.Code;

                string finalUrl = ThetvdbConstants.SeriesDetailUrl
                    .Replace("<mirrorpath>", mirror.Path)
                    .Replace("<apikey>", ThetvdbConstants.ApiKey)
                    .Replace("<seriesid>", selection.Id)
                    .Replace("<language>", language);

                WebClient wc = new WebClient();
                // The response is buffered in memory because a zip archive keeps its central
                // directory at its end, and reading it needs a seekable stream.
                using (MemoryStream ms = new MemoryStream())
                {
                    wc.OpenRead(finalUrl).CopyTo(ms);
                    item.Status = "Caching series details";
                    ZipStorer storer = ZipStorer.Open(ms, FileAccess.Read);
                    foreach (
                        ZipStorer.ZipFileEntry entry in storer.ReadCentralDir())
                    {
                        // Only two entries are kept: the language record, cached as FullRecord,
                        // and banners.xml. Any other entry is skipped.
                        if (entry.FilenameInZip == string.Format("{0}.xml", language))
                        {
                            string cachePath = ThetvdbSeriesCacheInfoProvider.GetCachePath(selection.Name, language,
                                "FullRecord", "xml", true);
                            storer.ExtractFile(entry, cachePath);
                        }
                        else if (entry.FilenameInZip == "banners.xml")
                        {
                            string cachePath = ThetvdbSeriesCacheInfoProvider.GetCachePath(selection.Name,
                                "banners", string.Empty, "xml", true);
                            storer.ExtractFile(entry, cachePath);
                        }
                    }
                    storer.Close();
                }

                // The lambda rebuilds the record path from the same name, language and kind, and
                // looks for the reloaded entry whose RecordFile equals it. If none matches,
                // SelectedSeries becomes null and the next step asks for a series again.
                worker.ReportProgress(CacheRefreshedProgress, new Action(() =>
                {
                    string selectedRecordFile = ThetvdbSeriesCacheInfoProvider.GetCachePath(selection.Name, language,
                                "FullRecord", "xml", false);

                    ThetvdbCachedSeries series = cachedSeriesProvider.CachedSeries.FirstOrDefault(x => x.RecordFile == selectedRecordFile);

                    SetSeries(item, series);

                    item.Data.SeriesId = selection.Id;
                    // The state moves on only here, so if the download throws, the item stays in
                    // ParseSelection.
                    item.SeriesWebsearchStatus = SeriesWebsearchState.InformationDownload;
                }));
            }
            catch (Exception ex)
            {
                // The item waits for the user to choose again, rather than retrying the download
                // at once.
                item.Error = "Parsing error: " + ex.Message;
                item.UiActionRequired = "Select a series.";
                item.HasIssue = true;
                item.Issue = IssueKind.ChooseSeries;
                Logger.Error("Parsing error: ", ex);
            }
        }

        /// <summary>
        /// Needs SelectedSeries, an EpisodeNumber of at least 1 and a SeasonNumber of at least 0,
        /// so season 0 is accepted. It gets the cached parser for the series, finds the episode and
        /// copies it into the item.
        /// </summary>
        private void DoInformationDownload(UpdateItem item)
        {
            if (item.SelectedSeries == null)
            {
                item.UiActionRequired = "Select a series";
                item.HasIssue = true;
                item.Issue = IssueKind.ChooseSeries;
                return;
            }

            if (item.EpisodeNumber < 1 || item.SeasonNumber < 0)
            {
                item.UiActionRequired = "Select a season and episode";
                item.HasIssue = true;
                item.Issue = IssueKind.SelectEpisode;
                return;
            }

            item.UiActionRequired = string.Empty;
            item.Status = "Parsing information";

            // Parsing the full record is costly, so parsers are kept in a static cache keyed by
            // series name. Two series with the same name share one entry. Workers share the cache,
            // so it is locked while it is looked up and filled.
            ThetvdbCachedSeriesParser seriesParser;
            lock (SeriesParserCache)
            {
                if (!SeriesParserCache.ContainsKey(item.SelectedSeries.Name))
                {
                    item.Status = "Init. This may take a while";
                    SeriesParserCache.Add(item.SelectedSeries.Name, ThetvdbCachedSeriesParser.FromCachedSeries(item.SelectedSeries));
                    item.Status = "Parsing information";
                }

                seriesParser = SeriesParserCache[item.SelectedSeries.Name];
            }

            // Episodes is indexed by season number, so a season is valid only when its number is
            // below the array length.
            if (seriesParser.Episodes.Length <= item.SeasonNumber)
            {
                item.UiActionRequired = string.Format("The selected season does not exist. (Max: {0})", seriesParser.Episodes.Length);
                item.HasIssue = true;
                item.Issue = IssueKind.SelectEpisode;
                return;
            }

            // Episode numbers start at 1: a season with 10 slots lets EpisodeNumber 10 read index
            // 9 and rejects 11.
            if (seriesParser.Episodes[item.SeasonNumber].Length < item.EpisodeNumber)
            {
                item.UiActionRequired = string.Format("The selected episode does not exist in the selected series. (Max: {0})", seriesParser.Episodes[item.SeasonNumber].Length);
                item.HasIssue = true;
                item.Issue = IssueKind.SelectEpisode;
                return;
            }

            // A slot is null when that number is absent from the record; Transport then throws,
            // and DoWork turns that into a SelectEpisode issue.
            XmlEpisode episodeInformation = seriesParser.Episodes[item.SeasonNumber][item.EpisodeNumber - 1];

            item.UiActionRequired = string.Empty;
            item.Status = "Transfering information";

            ThetvdbInformationTransferer informationTransferer = new ThetvdbInformationTransferer();
            informationTransferer.Transport(item, episodeInformation, item.SelectedSeries.Name);

            item.SeriesWebsearchStatus = SeriesWebsearchState.Finished;
            // Once this flag is set, AcceptsItem rejects the item.
            item.IsSeriesWebsearchDone = true;

            // Cover download is marked done whenever it is enabled, whether or not Transport
            // queued an image job.
            if (item.IsCoverDownloadEnabled)
            {
                item.IsCoverDownloadDone = true;
            }
        }

        /// <summary>
        /// Sets SelectedSeries directly when the current dispatcher has access; otherwise it queues
        /// the same call through BeginInvoke with Del.
        /// </summary>
        private void SetSeries(UpdateItem item, ThetvdbCachedSeries series)
        {
            if (Dispatcher.CurrentDispatcher.CheckAccess())
            {
                item.SelectedSeries = series;
            }
            else
            {
                Dispatcher.CurrentDispatcher.BeginInvoke(new Del(SetSeries), item, series);
            }
        }

        /// <summary>
        /// Fills the item's name suggestions and its suggested episode and season from
        /// EpisodeDataSuggestor, and always returns null.
        /// </summary>
        public ISuggestions GetWebsearchSuggestions(UpdateItem item)
        {
            item.SeriesSuggestions = episodeSuggestor.SuggestSeriesName(item);
            item.SuggestedEpisodeNumber = episodeSuggestor.SuggestEpisode(item);
            item.SuggestedSeasonNumber = episodeSuggestor.SuggestSeason(item);
            return null;
        }

        private readonly EpisodeDataSuggestor episodeSuggestor = new EpisodeDataSuggestor();

        /// <summary>
        /// Starts one step. BackgroundWorker throws InvalidOperationException while a step is still
        /// running, which Busy reports.
        /// </summary>
        public void BeginItemStepProcessing(UpdateItem item)
        {
            worker.RunWorkerAsync(item);
        }

        /// <summary>
        /// DoInformationDownload sets the done flag, after which this worker no longer takes the
        /// item.
        /// </summary>
        public bool AcceptsItem(UpdateItem item)
        {
            return item.IsSeriesWebsearchEnabled &&
                   !item.IsSeriesWebsearchDone;
        }

        protected virtual void OnQueryNextItem(RunWorkerCompletedEventArgs args)
        {
            if (QueryNextItem != null)
            {
                QueryNextItem(this, new QueryNextItemEventArgs((UpdateItem)args.Result));
            }
        }

        /// <summary>
        /// log4net logger named after the type that declares the current method.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Fetches the shared Current instances of the mirror provider and the cache provider, then
        /// sets the flag that DoWork checks.
        /// </summary>
        private static void InitializeComponents()
        {
            mirrorProvider = ThetvdbMirrorProvider.Current;
            cachedSeriesProvider = ThetvdbSeriesCacheInfoProvider.Current;
            componentsInitialized = true;
        }

        #region Implementation of IUpdateWorker


        public bool Busy
        {
            get
            {
                return worker.IsBusy;
            }
        }


        public UpdateAction ValidAction
        {
            get
            {
                return UpdateAction.SeriesWebsearch;
            }
        }
        #endregion

        /// <summary>
        /// Shared by all workers and keyed by series name; DoInformationDownload fills it while
        /// holding a lock on the dictionary itself.
        /// </summary>
        public static readonly Dictionary<string, ThetvdbCachedSeriesParser> SeriesParserCache = new Dictionary<string, ThetvdbCachedSeriesParser>();
    }
}
