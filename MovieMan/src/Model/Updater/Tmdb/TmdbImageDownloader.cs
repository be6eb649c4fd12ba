/*
 * Downloads movie artwork from TMDb for update items, one step per background run.
 * BeginItemStepProcessing starts the worker, and DoWork loads the TMDb configuration if the client
 * has none, then moves the item on by its MovieImageWebsearchStatus. The steps are fetching image
 * URLs, then either waiting for the user to pick artwork or picking some by program settings, and
 * finally queuing download jobs on the item. Found images reach the item's ImageData through
 * progress reports, and when a run completes the QueryNextItem event hands the same item back so
 * the caller can start its next step. One worker and one TMDb client serve every run, so only one
 * item is processed at a time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using log4net;
using MovieMan.Settings;
using static MovieMan.Settings.ReadonlyData;
using TMDbLib.Client;
using TMDbLib.Objects.General;

namespace MovieMan.Model.Updater.Tmdb
{
    public class TmdbImageDownloader : IImageDownloader, IUpdateWorker
    {
        /// <summary>
        /// Single worker reused for every item; RunWorkerAsync throws InvalidOperationException
        /// while it is still busy, which is why Busy is exposed.
        /// </summary>
        private readonly BackgroundWorker worker;
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Shared client whose configuration is filled in once by FetchConfig and then read by
        /// GetImageDetails to build image URLs for every later item.
        /// </summary>
        private TMDbClient tmdbClient = new TMDbClient("YOUR_TMDB_API_KEY", true, "api.themoviedb.org");

        public TmdbImageDownloader()
        {
            worker = new BackgroundWorker();
            worker.RunWorkerCompleted += (sender, args) => OnQueryNextItem(args);
            worker.DoWork += (sender, args) => DoWork(args);
            // Required for ReportProgress in GetImageDetails; without it BackgroundWorker throws
            // InvalidOperationException on the first report.
            worker.WorkerReportsProgress = true;
            // Progress reports carry the item and a found image as UserState; the percentage
            // passed with them is not read here. BackgroundWorker raises this event through the
            // synchronization context captured when the run started, so ImageData is filled there
            // rather than on the worker thread.
            worker.ProgressChanged += (sender, args) =>
            {
                KeyValuePair<UpdateItem, WebImage> msg = (KeyValuePair<UpdateItem, WebImage>)args.UserState;
                msg.Key.ImageData.Add(msg.Value);
            };
        }

        /// <summary>
        /// Loads the TMDb configuration from a cache file in the app data directory when it was
        /// written within the last day, otherwise fetches it from the client and rewrites the file.
        /// Both paths use UTF-16 (Encoding.Unicode), so the file must be read with the same
        /// encoding it was written with. Any failure is only logged, and the client keeps whatever
        /// configuration it had.
        /// </summary>
        private void FetchConfig()
        {
            try
            {
                FileInfo configFile = new FileInfo(Path.Combine(Data.AppDataDirectory, "tmdb_config.xml"));
                if (configFile.Exists && configFile.LastWriteTimeUtc >= DateTime.UtcNow.AddDays(-1))
                {
                    string xml = File.ReadAllText(configFile.FullName, Encoding.Unicode);

                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.LoadXml(xml);
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(TMDbConfig));
                    // The XML is parsed into a document first and the serializer reads from its
                    // root element through an XmlNodeReader.
                    var config = (TMDbConfig)xmlSerializer.Deserialize(new XmlNodeReader(xmlDocument.DocumentElement));
                    tmdbClient.SetConfig(config);
                }
                else
                {
                    Logger.Info("Getting new config");
                    // A file older than a day or a missing file ends up here, so the cache is
                    // refreshed at most once per day while runs keep finding it stale.
                    tmdbClient.GetConfig();
                    Logger.Info("Storing config");
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(TMDbConfig));
                    using (StreamWriter sw = new StreamWriter(configFile.FullName, false, Encoding.Unicode))
                        xmlSerializer.Serialize(sw, tmdbClient.Config);
                }
            }
            catch (Exception e)
            {
                Logger.Error("Cannot save or load tmdb config: {0}", e);
            }
        }

        public bool Busy { get { return worker.IsBusy; } }
        public event EventHandler<QueryNextItemEventArgs> QueryNextItem;

        public UpdateAction ValidAction { get { return UpdateAction.ImageDownload; } }

        public ISuggestions GetWebsearchSuggestions(UpdateItem item)
        {
            return null;
        }

        /// <summary>
        /// Starts one processing step for the item on the worker thread; completion raises
        /// QueryNextItem with the item.
        /// </summary>
        public void BeginItemStepProcessing(UpdateItem item)
        {
            worker.RunWorkerAsync(item);
        }

        public bool AcceptsItem(UpdateItem item)
        {
            // An item qualifies only while cover download is enabled, not yet done, and movie
            // artwork is allowed for it. A movie search still to run (also a new one) comes first,
            // so the artwork is that of the film it finds.
            return item.IsCoverDownloadEnabled && !item.IsCoverDownloadDone && item.CanDoMovieArtworkDownload
                   && (!item.IsMovieWebsearchEnabled || item.IsMovieWebsearchDone);
        }

        /// <summary>
        /// Runs when DoWork returns and passes the item stored in args.Result to subscribers; with
        /// no subscribers nothing happens.
        /// </summary>
        protected virtual void OnQueryNextItem(RunWorkerCompletedEventArgs args)
        {
            if (QueryNextItem != null)
            {
                QueryNextItem(this, new QueryNextItemEventArgs((UpdateItem)args.Result));
            }
        }

        /// <summary>
        /// Checked on each run, so the configuration is only fetched or loaded for the first run,
        /// or again if an earlier attempt left the client without one.
        /// </summary>
        private void DoWork(DoWorkEventArgs args)
        {
            if (!tmdbClient.HasConfig)
            {
                FetchConfig();
            }

            UpdateItem item = (UpdateItem) args.Argument;
            item.IsBusy = true;
            // Each run moves the item through at most one or two states. The caller starts another
            // run for the next step. An item in ImageSelection comes back only when the user
            // continues, which downloads the selected artwork. Finished has nothing left to do.
            switch (item.MovieImageWebsearchStatus)
            {
                case ImageDownloadState.Initializing:
                case ImageDownloadState.ParsingUrls:
                    GetImageDetails(item);
                    break;
                case ImageDownloadState.ThumbCaching:
                    if (item.IsManualCoverSelection)
                    {
                        CacheUrls(item);
                        item.UiActionRequired = "Select artwork";
                        item.HasIssue = true;
                        item.Issue = IssueKind.ChooseArtwork;
                        item.MovieImageWebsearchStatus = ImageDownloadState.ImageSelection;
                    }
                    else
                    {
                        SelectCoversBySettings(item);
                        DoImageDownload(item);
                    }
                    break;
                case ImageDownloadState.ImageSelection:
                case ImageDownloadState.ImageDownload:
                    DoImageDownload(item);
                    break;
                case ImageDownloadState.Finished:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            // OnQueryNextItem reads the item back from Result, so it must be set before the run
            // ends.
            args.Result = item;
            item.IsBusy = false;
            // Runs on the worker thread before completion fires, so every step delays the next
            // QueryNextItem by at least 300 ms.
            System.Threading.Thread.Sleep(300);
        }


        /// <summary>
        /// Collects URLs for all backdrops and posters of the item's TMDb id and moves the state to
        /// ThumbCaching only on success. With no id it just logs a warning and leaves the state as
        /// it is, and on an exception it records the message in Error and Status and also leaves
        /// the state unchanged.
        /// </summary>
        private void GetImageDetails(UpdateItem item)
        {
            if (string.IsNullOrEmpty(item.Data.TmdbId))
            {
                Logger.Warn("Updater did not find a valid id.");
            }
            else
            {
                item.Status = "Getting image details";

                try
                {
                    // int.Parse throws on a non-numeric id, and waiting on Result wraps a failed
                    // request in an AggregateException; both land in the catch below.
                    var movieImages = tmdbClient.GetMovieImagesAsync(int.Parse(item.Data.TmdbId)).Result;

                    // Negating VoteAverage sorts highest-rated first. Backdrops are reported
                    // before posters, and SelectCoversBySettings takes images from the front of
                    // ImageData, so this order decides what First and Two pick.
                    foreach (var backdrop in movieImages.Backdrops.OrderBy(x => -x.VoteAverage))
                    {
                        var image = new WebImage();
                        var backdropSizes = tmdbClient.Config.Images.BackdropSizes;
                        // Size indexes are picked by a quarter of the list length. With 6 sizes,
                        // quarter is 1.5, so Small uses index 1 and Mid uses index ceil(3.0) = 3. With
                        // 4 sizes, Small uses index 1 and Mid uses index 2. Thumb is always the
                        // first size and Original is always the last.
                        double quarter = backdropSizes.Count / 4.0;
                        image.ThumbUrl = tmdbClient.GetImageUrl(backdropSizes.First(), backdrop.FilePath, true).ToString();
                        image.SmallUrl = tmdbClient.GetImageUrl(backdropSizes[(int)Math.Floor(quarter)], backdrop.FilePath, true).ToString();
                        image.MidUrl = tmdbClient.GetImageUrl(backdropSizes[(int)Math.Ceiling(quarter * 2)], backdrop.FilePath, true).ToString();
                        image.OriginalUrl = tmdbClient.GetImageUrl(backdropSizes.Last(), backdrop.FilePath, true).ToString();
                        image.IsCover = false;
                        // Hands the image to the ProgressChanged handler instead of adding it
                        // here, so ImageData is only touched through that handler.
                        worker.ReportProgress(42, new KeyValuePair<UpdateItem, WebImage>(item, image));
                    }

                    foreach (var poster in movieImages.Posters.OrderBy(x => -x.VoteAverage))
                    {
                        var image = new WebImage();
                        var posterSizes = tmdbClient.Config.Images.PosterSizes;
                        double quarter = posterSizes.Count / 4.0;
                        image.ThumbUrl = tmdbClient.GetImageUrl(posterSizes.First(), poster.FilePath, true).ToString();
                        image.SmallUrl = tmdbClient.GetImageUrl(posterSizes[(int)Math.Floor(quarter)], poster.FilePath, true).ToString();
                        image.MidUrl = tmdbClient.GetImageUrl(posterSizes[(int)Math.Ceiling(quarter * 2)], poster.FilePath, true).ToString();
                        image.OriginalUrl = tmdbClient.GetImageUrl(posterSizes.Last(), poster.FilePath, true).ToString();
                        image.IsCover = true;
                        worker.ReportProgress(42, new KeyValuePair<UpdateItem, WebImage>(item, image));
                    }
                }
                catch (Exception ex)
                {
                    Logger.ErrorFormat("Web client error: {0}", ex);
                    item.Error = "Error: " + ex.Message;
                    item.Status = "Error: " + ex.Message;
                    return;
                }

                item.MovieImageWebsearchStatus = ImageDownloadState.ThumbCaching;
            }
        }

        /// <summary>
        /// Loads the thumbnail of every found image so the user has previews to choose from in the
        /// ImageSelection state.
        /// </summary>
        private void CacheUrls(UpdateItem item)
        {
            item.Status = "Caching images";
            foreach (WebImage image in item.ImageData)
            {
                image.CacheThumb();
            }
        }

        /// <summary>
        /// Only sets IsSelectedCover flags, counted over backdrops and posters alike;
        /// DoImageDownload then acts on whatever is flagged. For example, Two with a single image
        /// flags just that one, because Take stops at the list's end.
        /// </summary>
        private void SelectCoversBySettings(UpdateItem item)
        {
            // A movie TMDb has no images for finishes without artwork.
            if (item.ImageData.Count == 0)
            {
                return;
            }

            switch (ProgramSettings.Current.ImageQuantityDownloadBehaviour)
            {
                case AutomaticArtworkQuantityDownloadBehaviour.First:
                    item.ImageData.First().IsSelectedCover = true;
                    break;
                case AutomaticArtworkQuantityDownloadBehaviour.Two:
                    foreach (var image in item.ImageData.Take(2))
                    {
                        image.IsSelectedCover = true;
                    }
                    break;
                case AutomaticArtworkQuantityDownloadBehaviour.All:
                    foreach (var image in item.ImageData)
                    {
                        image.IsSelectedCover = true;
                    }
                    break;
                case AutomaticArtworkQuantityDownloadBehaviour.OneRandom:
                    // Next(count) returns an index from 0 to count minus 1, and the empty list has
                    // already returned, so the index is always valid.
                    Random random = new Random();
                    item.ImageData[random.Next(item.ImageData.Count)].IsSelectedCover = true;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Turns each selected image into an ImageUriJob on item.Images; nothing is fetched here.
        /// It then marks the item Finished and done, even when no image was selected, so
        /// AcceptsItem no longer takes it.
        /// </summary>
        private void DoImageDownload(UpdateItem item)
        {
            // Deferred query: Count and ElementAt below each run the Where filter again over
            // ImageData.
            var selectedCovers = item.ImageData.Where(x => x.IsSelectedCover);
            item.UiActionRequired = string.Empty;
            item.Status = "Adding " + selectedCovers.Count() + " images to the queue";
            for (int i = 0; i < selectedCovers.Count(); i++)
            {
                WebImage image = selectedCovers.ElementAt(i);

                // An image whose IsCover is neither true nor false keeps this empty name, and
                // Path.Combine with an empty second part returns the first, so the subfolder modes
                // then use the base folder itself.
                string folderBase = string.Empty;
                if (image.IsCover == true)
                {
                    folderBase = "Posters";
                }
                else if (image.IsCover == false)
                {
                    folderBase = "Backdrops";
                }

                string folder;
                switch (ProgramSettings.Current.ImageDownloadLocationBehaviour)
                {
                    case ArtworkDownloadBehaviour.BaseFolder:
                        folder = Data.ArtworkDirectory;
                        break;
                    case ArtworkDownloadBehaviour.BaseFolderWithSubfolders:
                        folder = Path.Combine(Data.ArtworkDirectory, folderBase);
                        break;
                    case ArtworkDownloadBehaviour.RelativeFolder:
                        folder = item.Data.FileFolderPath;
                        break;
                    case ArtworkDownloadBehaviour.RelativeFolderWithSubfolder:
                        folder = Path.Combine(item.Data.FileFolderPath, folderBase);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                // The film name found by the web search is preferred; the file's own name is used
                // when there is none.
                var filename = (string.IsNullOrEmpty(item.Data.FilmName) ? item.Data.FileName : item.Data.FilmName);
                bool fallbackImageSize = ProgramSettings.Current.ImageQualityDownloadBehaviour ==
                                         AutomaticArtworkQualityDownloadBehaviour.FixedSizeAndBelowIfUnavailable;
                // With fallback on and, say, Mid requested but no MidUrl, the job gets SmallUrl
                // instead; without fallback the job may get an empty URL.
                var url = GetUri(image, ProgramSettings.Current.ImageDownloadSizeBehaviour, fallbackImageSize);

                // The callback receives the saved file's path and records it on the item's data;
                // it stays a no-op for an image that is neither cover nor fanart.
                Action<string> action = (path) => { /* noop */ };
                if (image.IsCover == true)
                {
                    action = (path =>
                    {
                        if (item.Data.CoverPaths == null)
                        {
                            item.Data.CoverPaths = new System.Collections.ObjectModel.ObservableCollection<string>();
                        }
                        item.Data.CoverPaths.Add(path);

                        // The first cover path added becomes the favourite cover at index 0; later
                        // additions leave the favourite unchanged.
                        if (item.Data.CoverPaths.Count == 1)
                        {
                            item.Data.FavouriteCover = 0;
                        }
                    });
                }
                else if (image.IsCover == false)
                {
                    action = (path =>
                    {
                        if (item.Data.FanartPaths == null)
                        {
                            item.Data.FanartPaths = new System.Collections.ObjectModel.ObservableCollection<string>();
                        }
                        item.Data.FanartPaths.Add(path);

                        // Same rule for fanart: the first path added sets the favourite fanart to
                        // index 0.
                        if (item.Data.FanartPaths.Count == 1)
                        {
                            item.Data.FavouriteFanart = 0;
                        }
                    });
                }
                else
                {
                    Logger.Error("Image is neither cover nor fanart.");
                }
                item.Images.Add(new ImageUriJob
                {
                    JobKind = image.IsCover == true ? JobKind.Cover : JobKind.Fanart,
                    Action = action,
                    FileName = filename,
                    Folder = folder,
                    Url = url
                });
            }
            item.MovieImageWebsearchStatus = ImageDownloadState.Finished;
            item.IsCoverDownloadDone = true;
        }

        /// <summary>
        /// The fallback goes Original to Mid to Small and stops there, because a Thumb fallback is
        /// never followed. Thumb itself yields ThumbUrl. For example, with Original
        /// requested, an empty OriginalUrl and fallback on, MidUrl is returned, or SmallUrl if
        /// MidUrl is also empty.
        /// </summary>
        private string GetUri(WebImage webImage, ImageSize imageDownloadSizeBehaviour, bool fallbackImageSize)
        {
            ImageSize fallbackSize;
            string ret;
            switch (imageDownloadSizeBehaviour)
            {
                case ImageSize.Original:
                    ret = webImage.OriginalUrl;
                    fallbackSize = ImageSize.Mid;
                    break;
                case ImageSize.Mid:
                    ret = webImage.MidUrl;
                    fallbackSize = ImageSize.Small;
                    break;
                case ImageSize.Small:
                    ret = webImage.SmallUrl;
                    fallbackSize = ImageSize.Thumb;
                    break;
                case ImageSize.Thumb:
                    ret = webImage.ThumbUrl;
                    fallbackSize = ImageSize.Thumb;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("imageDownloadSizeBehaviour");
            }

            // The recursive call always passes true, so the chain continues until a non-empty URL
            // is found or the Thumb stop is reached.
            if (string.IsNullOrEmpty(ret) && fallbackSize != ImageSize.Thumb && fallbackImageSize)
            {
                return GetUri(webImage, fallbackSize, true);
            }
            return ret;
        }
    }
}
