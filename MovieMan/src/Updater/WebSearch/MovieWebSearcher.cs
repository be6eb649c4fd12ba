/*
 * Drives one movie's lookup against TheMovieDb's XML API as a step machine. PerformStep dispatches
 * on CurrentStep to one of four steps: analysis of the local file, keyword generation, a title
 * search that fills NewEntry.Suggestions, or a detail download that fills NewEntry.MediaFile and
 * saves artwork. Each step returns whether it succeeded. The keyword-entry and result-choice steps
 * do no work there; the caller advances them through the two Invoke methods. OriginalEntry is read
 * for keywords while NewEntry collects the results, and the detail step builds its URLs from
 * NewEntry.SearchTmdId. A failed web request is logged and reported as false.
 */
using System;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Xml;
using log4net;
using MovieMan.Model;
using MovieMan.Settings;
using MovieMan.Updater.Analyze;

namespace MovieMan.Updater.WebSearch
{
    public class MovieWebSearcher : MovieMan.Updater.WebSearch.WebSearchBase
    {
        /// <summary>
        /// Wraps one library entry. An Unspecified type on the passed-in entry itself is changed to
        /// Cinema, so the caller's object sees the change. NewEntry starts from the same file and
        /// carries the original Id.
        /// </summary>
        public MovieWebSearcher(MediaFile originalEntry)
        {
            OriginalEntry = originalEntry;

            if (OriginalEntry.Type == MovieType.Unspecified)
            {
                OriginalEntry.Type = MovieType.Cinema;
            }

            NewEntry = new SearchResult(originalEntry.File);
            NewEntry.MediaFile.Id = originalEntry.Id;

            // Movie searches use only the first result combo, so the second and third are never
            // marked informative.
            IsResultSecondComboInformative = false;
            IsResultThirdComboInformative = false;
        }

        public override void SetInformativeUiElements()
        {
            // The keyword box counts as informative while keywords may be edited or a result
            // chosen. The first combo counts only while results are shown for choosing.
            IsKeywordTextboxInformative = CurrentStep == SearchStep.EnterKeyWord || CurrentStep == SearchStep.ResultChoose;
            IsResultFirstComboInformative = CurrentStep == SearchStep.ResultChoose;
        }

        public override void SetFirstSearchStep()
        {
            // Starting at FirstSearch means the next PerformStep runs the title search directly,
            // without the Analyze and GenerateKeyWord steps.
            CurrentStep = SearchStep.FirstSearch;
        }

        /// <summary>
        /// Runs the work of the current step and returns its success, which the worker in
        /// UpdateHelper passes to SetNextStep. Initialized succeeds with no work. EnterKeyWord,
        /// ResultChoose and Completed do no work here and return false. An undefined step value
        /// throws.
        /// </summary>
        public override bool PerformStep()
        {
            switch (CurrentStep)
            {
                case SearchStep.Initialized:
                    {
                        return true;
                    }
                case SearchStep.Analyze:
                    {
                        return PerformAnalyzeStep();
                    }
                case SearchStep.GenerateKeyWord:
                    {
                        return PerformGenerateKeyWordStep();
                    }
                case SearchStep.EnterKeyWord:
                    break;
                case SearchStep.FirstSearch:
                    {
                       return PerformFirstSearchStep();
                    }
                case SearchStep.ResultChoose:
                    break;
                case SearchStep.InformationDownload:
                    {
                        return PerformInformationDownloadStep();
                    }
                case SearchStep.Completed:
                    break;
                default:
                    {
                        throw new ArgumentOutOfRangeException();
                    }
            }
            return false;
        }

        /// <summary>
        /// Called when keywords are confirmed. It is valid only in EnterKeyWord and advances as if
        /// that step had succeeded.
        /// </summary>
        public void InvokeEnterKeyWordStep()
        {
            if (CurrentStep != SearchStep.EnterKeyWord)
            {
                throw new InvalidOperationException("InvokeEnterKeyWordStep can only be called if the CurrentStep is EnterKeyWord.");
            }
            SetNextStep(true);
        }

        /// <summary>
        /// Called once a result is chosen. It is valid only in ResultChoose and advances as a
        /// successful step.
        /// </summary>
        public void InvokeResultChooseStep()
        {
            if (CurrentStep != SearchStep.ResultChoose)
            {
                throw new InvalidOperationException("InvokeResultChooseStep can only be called if the CurrentStep is ResultChoose.");
            }
            SetNextStep(true);
        }

        /// <summary>
        /// Converts analysis data into NewEntry.MediaFile. Any exception from the converter is
        /// logged and turns into a failed step instead of propagating to the worker.
        /// </summary>
        private bool PerformAnalyzeStep()
        {
            try
            {
                var converter = new AnalyzeConverter(NewEntry.MediaFile);
                converter.Convert();

                return true;
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat("Analyze error: {0}", ex);
            }

            return false;
        }

        /// <summary>
        /// Fails, leaving NewEntry.Keywords as it was, when no keyword is found for the original
        /// entry.
        /// </summary>
        private bool PerformGenerateKeyWordStep()
        {
            // Search for possible words in filename
            var keyWordHelper = new MovieKeyWordHelper(OriginalEntry);
            var keyWords = keyWordHelper.GetKeyWordsClassified();

            if (keyWords.Count > 0)
            {
                NewEntry.Keywords = keyWords;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Searches by the most important keyword and appends one suggestion per returned movie
        /// element. Returns false for an empty keyword, a failed request, a non-numeric total or a
        /// total of zero. Suggestions already in the list are not cleared first.
        /// </summary>
        private bool PerformFirstSearchStep()
        {
            var keyword = NewEntry.GetMostImportantKeyWord();
            if (keyword != string.Empty)
            {
                var wc = new WebClient();
                // Fills the URL template's placeholders by plain substitution. Example: keyword
                // matrix with locale en gives .../Movie.search/en/xml/<key>/matrix.
                var query = SearchUrl.Replace("APIKEY", ApiKey).Replace("SEARCHTAG", keyword).Replace("LOCALE", ProgramSettings.Current.WebsearchLocale);

                System.IO.Stream dataStream;
                try
                {
                    dataStream = wc.OpenRead(new Uri(query));
                }
                catch (Exception ex)
                {
                    Logger.ErrorFormat("Web client error: {0}", ex);
                    return false;
                }
                finally
                {
                    wc.Dispose();
                }

                var data = new XmlDocument();
                // With no resolver, loading does not fetch external DTDs or entities that the
                // response refers to.
                data.XmlResolver = null;
                using (dataStream)
                {
                    data.Load(dataStream);
                }

                int totalResults;
                // Reads the first opensearch:totalResults element. A count of 0 or non-numeric
                // text makes the step fail with no suggestions added.
                if (int.TryParse(data.GetElementsByTagName("opensearch:totalResults")[0].InnerText, out totalResults))
                {
                    if (totalResults != 0)
                    {
                        // Each movie element, in document order, becomes one suggestion.
                        var movies = data.GetElementsByTagName("movie");
                        foreach (XmlNode result in movies)
                        {
                            NewEntry.Suggestions.Add(CreateMovieSuggestion((XmlElement) result));
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Name and id come from the first matching descendants and must be present.
        /// alternative_name is optional and stays unset when absent.
        /// </summary>
        private MovieSuggestion CreateMovieSuggestion(XmlElement movie)
        {
            var suggestion = new MovieSuggestion
            {
                Name = movie.GetElementsByTagName("name")[0].InnerText,
                Id = movie.GetElementsByTagName("id")[0].InnerText
            };

            var alternativeNames = movie.GetElementsByTagName("alternative_name");

            if (alternativeNames.Count != 0)
            {
                suggestion.AlternativeName = alternativeNames[0].InnerText;
            }

            return suggestion;
        }

        /// <summary>
        /// Fetches the chosen movie's details and maps known child elements of the first movie
        /// element onto NewEntry.MediaFile. It then fetches the image list and downloads up to two
        /// original-size posters and up to two backdrops. If either request fails, the method logs
        /// it and returns false, and fields already set by this call stay set.
        /// </summary>
        private bool PerformInformationDownloadStep()
        {
            var wc = new WebClient();
            System.IO.Stream dataStream;
            // Same placeholder scheme as the search, with ID taking NewEntry.SearchTmdId.
            var queryUri = new Uri(InformationUrl.Replace("APIKEY", ApiKey).Replace("ID", NewEntry.SearchTmdId).Replace("LOCALE", ProgramSettings.Current.WebsearchLocale));

            try
            {
                dataStream = wc.OpenRead(queryUri);
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat("Web client error: {0}", ex);
                return false;
            }

            // Get base information
            var data = new XmlDocument();
            data.XmlResolver = null;
            using (dataStream)
            {
                data.Load(dataStream);
            }
            var movie = data.GetElementsByTagName("movie")[0];
            // Each child element's name selects a target field. Names listed without an action are
            // skipped, and any name not listed is logged at info level and skipped.
            foreach (XmlNode node in movie.ChildNodes)
            {
                switch (node.Name)
                {
                    case "name":
                        NewEntry.MediaFile.FilmName = node.InnerText;
                        break; //movie name
                    case "alternative_name":
                        NewEntry.MediaFile.AlternativeName = node.InnerText;
                        break; //alternative movie name
                    case "id":
                        NewEntry.MediaFile.TmdbId = node.InnerText;
                        break; //tmdb movie id
                    case "url":
                        NewEntry.MediaFile.TmdbUrl = node.InnerText;
                        break; //tmdb movie url
                    case "rating":
                        double rating;
                        // A rating that does not parse as a double leaves OnlineRating unchanged.
                        if (double.TryParse(node.InnerText, out rating))
                        {
                            NewEntry.MediaFile.OnlineRating = rating;
                        }
                        break;
                    case "overview":
                        NewEntry.MediaFile.Plot = node.InnerText;
                        break;
                    case "released":
                        int year, month, day;
                        // Expects yyyy-mm-dd and reads the fixed positions 0-3, 5-6 and 8 to the
                        // end. Example: 2009-12-18 gives year 2009, month 12, day 18. An empty
                        // value leaves Released unchanged.
                        if (node.InnerText != string.Empty && int.TryParse(node.InnerText.Remove(4), out year) &&
                            int.TryParse(node.InnerText.Remove(7).Remove(0, 5), out month) &&
                            int.TryParse(node.InnerText.Remove(0, 8), out day))
                        {
                            NewEntry.MediaFile.Released = new DateTime(year, month, day);
                        }
                        break;
                    case "popularity":
                        NewEntry.MediaFile.Popularity = node.InnerText;
                        break;
                    case "translated":
                        break;
                    case "tagline":
                        NewEntry.MediaFile.Tagline = node.InnerText;
                        break; //the tagline …
                    case "certification":
                        break; //fsk
                    case "revenue":
                        NewEntry.MediaFile.Income = node.InnerText;
                        break; //land income
                    case "homepage":
                        NewEntry.MediaFile.Homepage = node.InnerText;
                        break; //website
                    case "trailer":
                        NewEntry.MediaFile.TrailerLink = node.InnerText;
                        break; //trailer
                    case "categories":
                        // Each child contributes its name attribute, in document order, to an
                        // array sized to the child count. Studios and countries below follow the
                        // same pattern.
                        NewEntry.MediaFile.Genres = new string[node.ChildNodes.Count];
                        for (var j = 0; j < node.ChildNodes.Count; j++)
                        {
                            NewEntry.MediaFile.Genres[j] = node.ChildNodes[j].Attributes["name"].Value;
                        }
                        break;
                    case "studios":
                        NewEntry.MediaFile.Studios = new string[node.ChildNodes.Count];
                        for (var j = 0; j < node.ChildNodes.Count; j++)
                        {
                            NewEntry.MediaFile.Studios[j] = node.ChildNodes[j].Attributes["name"].Value;
                        }
                        break;
                    case "countries":
                        NewEntry.MediaFile.Countries = new string[node.ChildNodes.Count];
                        for (var j = 0; j < node.ChildNodes.Count; j++)
                        {
                            NewEntry.MediaFile.Countries[j] = node.ChildNodes[j].Attributes["name"].Value;
                        }
                        break;
                    case "cast":
                        // A fresh MovieCast replaces any earlier one. Members are grouped by their
                        // department attribute, and departments not listed here are dropped.
                        NewEntry.MediaFile.Cast = new MovieCast();
                        var actors = new System.Collections.Generic.List<string>();
                        var directors = new System.Collections.Generic.List<string>();
                        var producers = new System.Collections.Generic.List<string>();
                        var writers = new System.Collections.Generic.List<string>();
                        var sound = new System.Collections.Generic.List<string>();
                        var camera = new System.Collections.Generic.List<string>();
                        var edit = new System.Collections.Generic.List<string>();
                        for (var j = 0; j < node.ChildNodes.Count; j++)
                        {
                            switch (node.ChildNodes[j].Attributes["department"].Value)
                            {
                                case "Directing":
                                    directors.Add(node.ChildNodes[j].Attributes["name"].Value);
                                    break; //directors
                                case "Production":
                                    producers.Add(node.ChildNodes[j].Attributes["name"].Value);
                                    break; //producers
                                case "Writing":
                                    writers.Add(node.ChildNodes[j].Attributes["name"].Value);
                                    break; //writers
                                case "Actors":
                                    actors.Add(node.ChildNodes[j].Attributes["name"].Value);
                                    break; //actors
                                case "Sound":
                                    sound.Add(node.ChildNodes[j].Attributes["name"].Value);
                                    break; //crew sound
                                case "Camera":
                                    camera.Add(node.ChildNodes[j].Attributes["name"].Value);
                                    break; //crew camera
                                case "Editing":
                                    edit.Add(node.ChildNodes[j].Attributes["name"].Value);
                                    break; //crew editing
                            }
                        }
                        NewEntry.MediaFile.Cast.Actors.AddRange(actors);
                        NewEntry.MediaFile.Cast.Directors.AddRange(directors);
                        NewEntry.MediaFile.Cast.Producers.AddRange(producers);
                        NewEntry.MediaFile.Cast.Writers.AddRange(writers);
                        NewEntry.MediaFile.Cast.Sound.AddRange(sound);
                        NewEntry.MediaFile.Cast.Camera.AddRange(camera);
                        NewEntry.MediaFile.Cast.Editing.AddRange(edit);
                        break;
                    case "last_modified_at":
                        break;
                    case "images":
                    case "language":
                        break;
                    case "adult":
                    case "original_name":
                    case "type":
                    case "votes":
                    case "languages_spoken":
                    case "version":
                        break;
                    case "runtime":
                    case "imdb_id":
                    case "keywords":
                    case "budget":
                        break;
                    default:
                        Logger.InfoFormat("Unknown entry in tmdb movie properties; propertyName: {0}", node.Name);
                        break;
                }
            }

            // The same WebClient is reused for the image-list request.
            var queryImg = ImageUrl.Replace("APIKEY", ApiKey).Replace("ID", NewEntry.SearchTmdId).Replace("LOCALE", ProgramSettings.Current.WebsearchLocale);

            try
            {
                dataStream = wc.OpenRead(queryImg);
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat("Web client error: {0}", ex);
                return false;
            }

            // Get images paths
            var imagesData = new XmlDocument();
            imagesData.XmlResolver = null;
            using (dataStream)
            {
                imagesData.Load(dataStream);
            }
            var posters = new System.Collections.Generic.List<string>();
            var backdrops = new System.Collections.Generic.List<string>();
            // Each poster or backdrop element lists images by size, and only the url of entries
            // with size original is kept.
            foreach (XmlNode node in imagesData.GetElementsByTagName("images")[0].ChildNodes)
            {
                if (node.Name == "poster")
                {
                    posters.AddRange(from XmlNode quality in node.ChildNodes
                                     where quality.Attributes["size"].Value == "original"
                                     select quality.Attributes["url"].Value);
                }
                else if (node.Name == "backdrop")
                {
                    backdrops.AddRange(from XmlNode quality in node.ChildNodes
                                       where quality.Attributes["size"].Value == "original"
                                       select quality.Attributes["url"].Value);
                }
            }

            // Download only two
            var coverPaths = DownloadUris(posters.Take(2).ToList(), true);
            var fanartPaths = DownloadUris(backdrops.Take(2).ToList(), false);
            // Only files that were actually saved are listed, so fewer than two paths, or none, is
            // possible.
            NewEntry.MediaFile.CoverPaths = new System.Collections.ObjectModel.ObservableCollection<string>(coverPaths);
            NewEntry.MediaFile.FanartPaths = new System.Collections.ObjectModel.ObservableCollection<string>(fanartPaths);
            // FavouriteCover indexes CoverPaths: 0 picks the first saved poster, and -1 marks that
            // none exists.
            NewEntry.MediaFile.FavouriteCover = (coverPaths.Count > 0 ? 0 : -1);

            return true;
        }

        /// <summary>
        /// Saves each URI into the folder chosen by the artwork setting and returns the full paths
        /// of those saved, in input order. A single failed download is logged and skipped, so the
        /// list can be shorter than the input. A failure while creating the folder is not caught
        /// here, but the client is disposed either way.
        /// </summary>
        private System.Collections.Generic.List<string> DownloadUris(System.Collections.Generic.ICollection<string> uris, bool isPoster)
        {
            var result = new System.Collections.Generic.List<string>();

            System.Net.WebClient client = null;
            try
            {
                client = new System.Net.WebClient();

                var folderToDownload = GetDownloadFolderName(isPoster);

                // prepare folder
                if (!System.IO.Directory.Exists(folderToDownload))
                {
                    System.IO.Directory.CreateDirectory(folderToDownload);
                }

                var downloadNumber = 0;
                foreach (var uri in uris)
                {
                    var filename = GetFileNameFromUri(uri);
                    var fullpath = System.IO.Path.Combine(folderToDownload, filename);

                    // download image
                    try
                    {
                        // StatusString shows progress counted from 1, e.g. 1 of 2 then 2 of 2, and
                        // is cleared after the loop.
                        StatusString = string.Format("Bilddownload {0} von {1}", ++downloadNumber, uris.Count);
                        client.DownloadFile(uri, fullpath);
                        result.Add(fullpath);
                    }
                    catch (Exception ex)
                    {
                        Logger.ErrorFormat("Image download error: {0}", ex);
                    }
                }
                StatusString = string.Empty;
            }
            finally
            {
                if (client != null)
                {
                    client.Dispose();
                }
            }

            return result;
        }

        /// <summary>
        /// Maps the ImageDownloadLocationBehaviour setting to a folder. The plain BaseFolder case
        /// ignores subFolder, so posters and backdrops share Artwork. The relative cases use the
        /// movie file's folder, e.g. &lt;movie folder&gt;\Posters for RelativeFolderWithSubfolder.
        /// An undefined setting throws.
        /// </summary>
        private string GetDownloadFolderName(bool isPoster)
        {
            var subFolder = isPoster ? "Posters" : "Backdrops";

            switch (ProgramSettings.Current.ImageDownloadLocationBehaviour)
            {
                case ArtworkDownloadBehaviour.BaseFolder:
                    return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Artwork");

                case ArtworkDownloadBehaviour.BaseFolderWithSubfolders:
                    return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Artwork", subFolder);

                case ArtworkDownloadBehaviour.RelativeFolder:
                    return NewEntry.MediaFile.FileFolderPath;

                case ArtworkDownloadBehaviour.RelativeFolderWithSubfolder:
                    return System.IO.Path.Combine(NewEntry.MediaFile.FileFolderPath, subFolder);

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Builds name_segment.ext from three parts. The name is the film name, or the file name
        /// when the film name is blank, with characters invalid in file names replaced by
        /// underscores. The URI supplies its last folder segment and its extension. Example: film
        /// AC/DC and a URI ending in /abc/original.jpg give AC_DC_abc.jpg; a null name gives
        /// _abc.jpg.
        /// </summary>
        private string GetFileNameFromUri(string uri)
        {
            var sb = new StringBuilder();
            var name = string.IsNullOrWhiteSpace(NewEntry.MediaFile.FilmName)
                ? NewEntry.MediaFile.FileName
                : NewEntry.MediaFile.FilmName;
            if (name != null)
            {
                foreach (var invalid in System.IO.Path.GetInvalidFileNameChars())
                {
                    name = name.Replace(invalid, '_');
                }
            }
            sb.Append(name);
            sb.Append("_");
            sb.Append(System.IO.Path.GetFileName(System.IO.Path.GetDirectoryName(uri)));
            sb.Append(System.IO.Path.GetExtension(uri));

            return sb.ToString();
        }

        /// <summary>
        /// Request templates: LOCALE, APIKEY and SEARCHTAG or ID are replaced by plain string
        /// substitution before each request.
        /// </summary>
        private const string SearchUrl = @"http://api.themoviedb.org/2.1/Movie.search/LOCALE/xml/APIKEY/SEARCHTAG";
        private const string ApiKey = @"YOUR_TMDB_API_KEY";
        private const string InformationUrl = @"http://api.themoviedb.org/2.1/Movie.getInfo/LOCALE/xml/APIKEY/ID";
        private const string ImageUrl = @"http://api.themoviedb.org/2.1/Movie.getImages/LOCALE/xml/APIKEY/ID";

        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
