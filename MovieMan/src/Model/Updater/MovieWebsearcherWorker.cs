using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using log4net;
using TMDbLib.Client;
using TMDbLib.Objects.Movies;

namespace MovieMan.Model.Updater
{
    /// <summary>
    /// Runs the movie web search on TMDb for one item per call, one step at a time, chosen by the
    /// item's MovieWebsearchStatus: name suggestions, then a name search, then the chosen
    /// result's details. A completed run raises QueryNextItem so the item can be fed back in for
    /// its next step. Setting the item's TmdbId lets TmdbImageDownloader go on with it.
    /// </summary>
    public class MovieWebsearcherWorker : IUpdateWorker
    {
        /// <summary>
        /// Name suggestions whose Accuracy is at or below this are never tried automatically.
        /// </summary>
        private const double NameSuggestionThreshold = 0.3;

        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The first year, resolution or release tag in a file name and everything after it, as
        /// in "Alien.1979.1080p.BluRay" or "Heat_DVDRip_XviD".
        /// </summary>
        private static readonly Regex ReleaseTags = new Regex(
            @"\b((19|20)\d{2}|\d{3,4}p|x26[45]|h26[45]|xvid|divx|dvdrip|bdrip|brrip|bluray|web-?dl|webrip|hdtv|ac3|dts|german|english|dubbed|extended|unrated)\b.*$",
            RegexOptions.IgnoreCase);

        private readonly BackgroundWorker worker;
        private readonly TMDbClient tmdbClient = new TMDbClient("YOUR_TMDB_API_KEY", true, "api.themoviedb.org");

        public MovieWebsearcherWorker()
        {
            worker = new BackgroundWorker();
            worker.DoWork += (sender, args) => DoWork(args);
            worker.RunWorkerCompleted += (sender, args) => OnQueryNextItem(args);
        }

        public event EventHandler<QueryNextItemEventArgs> QueryNextItem;

        public bool Busy
        {
            get { return worker.IsBusy; }
        }

        public UpdateAction ValidAction
        {
            get { return UpdateAction.MovieWebsearch; }
        }

        public void BeginItemStepProcessing(UpdateItem item)
        {
            worker.RunWorkerAsync(item);
        }

        public bool AcceptsItem(UpdateItem item)
        {
            // Once IsMovieWebsearchDone is set by the information download, the item is no longer
            // taken by this worker.
            return item.IsMovieWebsearchEnabled && !item.IsMovieWebsearchDone;
        }

        /// <summary>
        /// Suggests the file name and then the folder name, each cut before the first year or
        /// release tag and with dots and underscores as spaces, e.g. "Alien.1979.1080p.mkv" in
        /// "Alien (1979)" suggests "Alien" once.
        /// </summary>
        public ISuggestions GetWebsearchSuggestions(UpdateItem item)
        {
            NameSuggestions suggestions = new NameSuggestions();
            foreach (var name in new[] { new KeyValuePair<string, double>(item.Data.FileName, 0.8),
                                         new KeyValuePair<string, double>(item.Data.FileFolderName, 0.5) })
            {
                string suggestion = CleanName(name.Key);
                if (!string.IsNullOrEmpty(suggestion) && suggestions.All(x => x.Suggestion != suggestion))
                {
                    suggestions.Add(new NameSuggestion(suggestion, name.Value));
                }
            }

            item.MovieSuggestions = suggestions;
            return suggestions;
        }

        /// <summary>
        /// Only one state step runs per call. The Initializing step moves the item on to NameSearch
        /// without searching, so the next run does the search.
        /// </summary>
        private void DoWork(DoWorkEventArgs args)
        {
            UpdateItem item = (UpdateItem)args.Argument;
            item.IsBusy = true;

            switch (item.MovieWebsearchStatus)
            {
                case MovieWebsearchState.Initializing:
                    GetWebsearchSuggestions(item);
                    item.MovieWebsearchStatus = MovieWebsearchState.NameSearch;
                    break;
                case MovieWebsearchState.NameSearch:
                    DoNameSearch(item);
                    break;
                case MovieWebsearchState.ResultSelection:
                    DoInformationDownload(item);
                    break;
                case MovieWebsearchState.Finished:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            item.IsBusy = false;
            args.Result = item;

            // The short pause spaces out consecutive requests to the web service.
            Thread.Sleep(300);
        }

        /// <summary>
        /// Searches the typed name or the next untried suggestion. The worker chooses a result
        /// itself when there is only one, or only one whose name or original name equals the
        /// searched name (ignoring case, spaces and punctuation); otherwise the item waits for the
        /// user to choose.
        /// </summary>
        private void DoNameSearch(UpdateItem item)
        {
            // A typed name is used only when it differs from the last one searched. Repeating a
            // run with the same text falls through to the automatic suggestions.
            string suggestion = item.UserMovieSearchName == item.LastUserMovieSearchName
                ? string.Empty
                : item.UserMovieSearchName;

            if (string.IsNullOrEmpty(suggestion))
            {
                foreach (NameSuggestion movieSuggestion in item.MovieSuggestions)
                {
                    if (!movieSuggestion.Tried && movieSuggestion.Accuracy > NameSuggestionThreshold)
                    {
                        suggestion = movieSuggestion.Suggestion;
                        movieSuggestion.Tried = true;
                        break;
                    }
                }
            }
            else
            {
                item.LastUserMovieSearchName = suggestion;
            }

            // With no typed name and no untried suggestion above the threshold, the item waits for
            // the user. Its state stays NameSearch.
            if (string.IsNullOrEmpty(suggestion))
            {
                item.UiActionRequired = "Enter a movie name for search.";
                item.HasIssue = true;
                item.Issue = IssueKind.EnterMovieName;
                return;
            }

            item.UiActionRequired = string.Empty;
            item.Status = "Searching";

            try
            {
                List<MovieWebsearchResult> results = tmdbClient.SearchMovieAsync(suggestion, item.SearchLanguageCode).Result.Results
                    .Select(x => new MovieWebsearchResult
                    {
                        Id = x.Id.ToString(CultureInfo.InvariantCulture),
                        Name = x.Title,
                        OriginalName = x.OriginalTitle,
                        Released = x.ReleaseDate
                    }).ToList();

                // No result keeps the item in NameSearch. The next run then tries the next
                // suggestion or a newly typed name.
                if (results.Count == 0)
                {
                    item.UiActionRequired = "No results. Try again.";
                    return;
                }

                string searched = Simplify(suggestion);
                List<MovieWebsearchResult> matches = results.Count == 1
                    ? results
                    : results.Where(x => Simplify(x.Name) == searched || Simplify(x.OriginalName) == searched).ToList();
                if (matches.Count == 1)
                {
                    matches[0].IsSelected = true;
                }

                // A new collection replaces the shown one, so no list bound to the view is changed
                // from this thread. It is set before the state, whose change refreshes
                // CanChooseMovieResult.
                item.MovieWebsearchResults = new ObservableCollection<MovieWebsearchResult>(results);
                item.MovieWebsearchStatus = MovieWebsearchState.ResultSelection;
                if (matches.Count != 1)
                {
                    item.UiActionRequired = "Select a movie.";
                    item.HasIssue = true;
                    item.Issue = IssueKind.ChooseMovie;
                }
            }
            catch (Exception ex)
            {
                item.Error = "Name search error: " + ex.Message;
                Logger.Error("Name search error: ", ex);
            }
        }

        private void DoInformationDownload(UpdateItem item)
        {
            // If several results are selected, the first one in list order is used.
            MovieWebsearchResult selection = item.MovieWebsearchResults.FirstOrDefault(x => x.IsSelected);
            if (selection == null)
            {
                item.UiActionRequired = "Select a movie.";
                item.HasIssue = true;
                item.Issue = IssueKind.ChooseMovie;
                return;
            }

            item.UiActionRequired = string.Empty;
            item.Status = "Obtaining movie details";

            try
            {
                Movie movie = tmdbClient.GetMovieAsync(int.Parse(selection.Id, CultureInfo.InvariantCulture),
                    item.SearchLanguageCode, MovieMethods.Credits | MovieMethods.Videos).Result;
                TransferInformation(movie, item.Data);
            }
            catch (Exception ex)
            {
                // The state stays ResultSelection, so the next run tries the download again.
                item.Error = "Information download error: " + ex.Message;
                Logger.Error("Information download error: ", ex);
                return;
            }

            // The artwork step starts afresh for this movie, also after a new search.
            item.MovieImageWebsearchStatus = ImageDownloadState.Initializing;
            item.MovieWebsearchStatus = MovieWebsearchState.Finished;
            item.IsMovieWebsearchDone = true;
        }

        /// <summary>
        /// Copies TMDb's details into the record. The crew goes into the cast lists by department;
        /// the first trailer on YouTube becomes the trailer link.
        /// </summary>
        private static void TransferInformation(Movie movie, MediaFile data)
        {
            data.FilmName = movie.Title;
            data.AlternativeName = movie.OriginalTitle;
            data.ImdbId = movie.ImdbId;
            data.TmdbUrl = "https://www.themoviedb.org/movie/" + movie.Id.ToString(CultureInfo.InvariantCulture);
            data.Plot = movie.Overview;
            data.Tagline = movie.Tagline;
            data.Homepage = movie.Homepage;
            data.OnlineRating = movie.VoteAverage;
            data.Popularity = movie.Popularity.ToString(CultureInfo.InvariantCulture);
            data.Income = movie.Revenue.ToString(CultureInfo.InvariantCulture);
            if (movie.ReleaseDate.HasValue)
            {
                data.Released = movie.ReleaseDate.Value;
            }
            data.Genres = movie.Genres.Select(x => x.Name).ToArray();
            data.Studios = movie.ProductionCompanies.Select(x => x.Name).ToArray();
            data.Countries = movie.ProductionCountries.Select(x => x.Name).ToArray();

            var trailer = movie.Videos == null ? null : movie.Videos.Results.FirstOrDefault(x => x.Type == "Trailer" && x.Site == "YouTube");
            if (trailer != null)
            {
                data.TrailerLink = "https://www.youtube.com/watch?v=" + trailer.Key;
            }

            MovieCast cast = new MovieCast();
            if (movie.Credits != null)
            {
                cast.Actors.AddRange(movie.Credits.Cast.Select(x => x.Name));
                foreach (var member in movie.Credits.Crew)
                {
                    switch (member.Department)
                    {
                        case "Directing":
                            cast.Directors.Add(member.Name);
                            break;
                        case "Production":
                            cast.Producers.Add(member.Name);
                            break;
                        case "Writing":
                            cast.Writers.Add(member.Name);
                            break;
                        case "Sound":
                            cast.Sound.Add(member.Name);
                            break;
                        case "Camera":
                            cast.Camera.Add(member.Name);
                            break;
                        case "Editing":
                            cast.Editing.Add(member.Name);
                            break;
                    }
                }
            }
            data.Cast = cast;

            // Set last: a TmdbId makes the item acceptable to the artwork step, which names the
            // images after FilmName.
            data.TmdbId = movie.Id.ToString(CultureInfo.InvariantCulture);
        }

        private static string CleanName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return string.Empty;
            }
            string spaced = name.Replace('.', ' ').Replace('_', ' ');
            Match tags = ReleaseTags.Match(spaced);
            // A name that starts with a year, like "2001 A Space Odyssey", is kept whole.
            if (tags.Success && tags.Index > 0)
            {
                spaced = spaced.Substring(0, tags.Index);
            }
            return Regex.Replace(spaced, @"[\s\-\(\[]+$|\s+(?=\s)", string.Empty).Trim();
        }

        private static string Simplify(string name)
        {
            return name == null ? string.Empty : new string(name.Where(char.IsLetterOrDigit).ToArray()).ToLowerInvariant();
        }

        protected virtual void OnQueryNextItem(RunWorkerCompletedEventArgs args)
        {
            if (QueryNextItem != null)
            {
                QueryNextItem(this, new QueryNextItemEventArgs((UpdateItem)args.Result));
            }
        }
    }
}
