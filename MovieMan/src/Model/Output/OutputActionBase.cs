namespace MovieMan.Model.Output
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Xml.Serialization;

    #endregion Using Directives

    /// <summary>
    /// Base for output actions. Execute fills '$' variables in a configuration string in two
    /// passes: once for the whole input, then once per item. It hands each result to the abstract
    /// overrides. Derived classes supply the context, their own extra variables and the actual
    /// processing.
    /// </summary>
    public abstract class OutputActionBase
    {
        #region Fields

        #region Multi Input

        /// <summary>
        /// Whole-list variables for media file lists, used in the general pass; "$count" enumerates
        /// the input, so three items give "3".
        /// </summary>
        public static readonly Dictionary<string, Func<IEnumerable<object>, string>> MediaFileListContextDictionary = new Dictionary
            <string, Func<IEnumerable<object>, string>>
            {
                { "$count", input => input.Count().ToString() },
                { "$rootdir", input => OutputDirectory }
            };

        /// <summary>
        /// Per-item media file variables. Each lambda casts its item to MediaFile, so an item of
        /// another type throws InvalidCastException, and list properties are joined with ", ". A
        /// 90-minute Duration gives "1:30:00" for $duration and "90" for $durationMinutes, and
        /// Episode 3 gives "03". $favouriteCover and $favouriteFanart index the path lists with the
        /// favourite numbers, so an index outside the list throws.
        /// </summary>
        public static readonly Dictionary<string, Func<object, string>> MediaFileContextDictionary =
            new Dictionary<string, Func<object, string>>
            {
                { "$alternativeName", input => ((MediaFile)input).AlternativeName },
                { "$aspectRatio", input => ((MediaFile)input).AspectRatio.ToString() },
                { "$bitrate", input => ((MediaFile)input).Bitrate.ToString() },
                { "$castActors", input => string.Join(", ", ((MediaFile)input).Cast.Actors) },
                { "$castCamera", input => string.Join(", ", ((MediaFile)input).Cast.Camera) },
                { "$castDirectors", input => string.Join(", ", ((MediaFile)input).Cast.Directors) },
                { "$castEditing", input => string.Join(", ", ((MediaFile)input).Cast.Editing) },
                { "$castGuests", input => string.Join(", ", ((MediaFile)input).Cast.Guests) },
                { "$castProducers", input => string.Join(", ", ((MediaFile)input).Cast.Producers) },
                { "$castSound", input => string.Join(", ", ((MediaFile)input).Cast.Sound) },
                { "$castWriters", input => string.Join(", ", ((MediaFile)input).Cast.Writers) },
                { "$certification", input => ((MediaFile)input).Certification },
                { "$codecUrl", input => ((MediaFile)input).CodecUrl },
                { "$countries", input => string.Join(", ", ((MediaFile)input).Countries) },
                { "$coverPaths", input => string.Join(", ", ((MediaFile)input).CoverPaths) },
                { "$duration", input => ((MediaFile)input).Duration.ToString(@"h\:mm\:ss") },
                { "$durationMinutes", input => $"{(int)((MediaFile)input).Duration.TotalMinutes}" },
                { "$episode", input => $"{((MediaFile)input).Episode:00}" },
                { "$fanartPaths", input => string.Join(", ", ((MediaFile)input).FanartPaths) },
                { "$favouriteCover", input => ((MediaFile)input).CoverPaths[((MediaFile)input).FavouriteCover] },
                { "$favouriteFanart", input => ((MediaFile)input).FanartPaths[((MediaFile)input).FavouriteFanart] },
                { "$file", input => ((MediaFile)input).File },
                { "$fileExtension", input => ((MediaFile)input).FileExtension },
                { "$fileFolderName", input => ((MediaFile)input).FileFolderName },
                { "$fileFolderPath", input => ((MediaFile)input).FileFolderPath },
                { "$fileName", input => ((MediaFile)input).FileName },
                { "$fileNameExtension", input => ((MediaFile)input).FileNameExtension },
                { "$fileSize", input => ((MediaFile)input).FileSize.ToString() },
                { "$filmName", input => ((MediaFile)input).FilmName },
                { "$formatProfile", input => ((MediaFile)input).FormatProfile },
                { "$formatUrl", input => ((MediaFile)input).FormatUrl },
                { "$frameRate", input => ((MediaFile)input).FrameRate.ToString() },
                { "$genres", input => string.Join(", ", ((MediaFile)input).Genres) },
                { "$height", input => ((MediaFile)input).Height.ToString() },
                { "$homepage", input => ((MediaFile)input).Homepage },
                { "$id", input => ((MediaFile)input).Id.ToString() },
                { "$imageLocation", input => ((MediaFile)input).ImageLocation },
                { "$imdbId", input => ((MediaFile)input).ImdbId },
                { "$income", input => ((MediaFile)input).Income },
                { "$onlineRating", input => ((MediaFile)input).OnlineRating.ToString() },
                { "$plot", input => ((MediaFile)input).Plot },
                { "$popularity", input => ((MediaFile)input).Popularity },
                { "$productionCode", input => ((MediaFile)input).ProductionCode },
                { "$released", input => ((MediaFile)input).Released.ToLongDateString() },
                { "$releasedShort", input => ((MediaFile)input).Released.ToShortDateString() },
                { "$resolution", input => ((MediaFile)input).Resolution },
                { "$season", input => ((MediaFile)input).Season.ToString() },
                { "$seasonId", input => ((MediaFile)input).SeasonId },
                { "$seriesActors", input => string.Join(", ", ((MediaFile)input).Series.Actors) },
                { "$seriesCertification", input => ((MediaFile)input).Series.Certification },
                { "$seriesName", input => ((MediaFile)input).Series.Name },
                { "$seriesGenres", input => string.Join(", ", ((MediaFile)input).Series.Genres) },
                { "$seriesId", input => ((MediaFile)input).Series.Id.ToString() },
                { "$seriesOverview", input => ((MediaFile)input).Series.Overview },
                { "$studios", input => string.Join(", ", ((MediaFile)input).Studios) },
                { "$tagline", input => ((MediaFile)input).Tagline },
                { "$trailerLink", input => ((MediaFile)input).TrailerLink },
                { "$type", input => ((MediaFile)input).Type.ToString() },
                { "$videoCodec", input => ((MediaFile)input).VideoCodec },
                { "$videoFormat", input => ((MediaFile)input).VideoFormat },
                { "$width", input => ((MediaFile)input).Width.ToString() },
                { "$rootdir", input => OutputDirectory }
            };

        /// <summary>
        /// Whole-list variables used when Context is ArtworkList.
        /// </summary>
        public static readonly Dictionary<string, Func<IEnumerable<object>, string>> ArtworkListContextDictionary =
            new Dictionary<string, Func<IEnumerable<object>, string>>
            {
                { "$count", input => input.Count().ToString() },
                { "$rootdir", input => OutputDirectory }
            };

        /// <summary>
        /// Per-item artwork variables, where the item is an image path string. For poster.jpg in a
        /// folder named covers, $imageName is "poster", $imageNameExtension is "poster.jpg" and
        /// $imageFolderName is "covers".
        /// </summary>
        public static readonly Dictionary<string, Func<object, string>> ArtworkContextDictionary = new
        Dictionary
            <string, Func<object, string>>
            {
                { "$imageName", input => Path.GetFileNameWithoutExtension((string)input) },
                { "$imageNameExtension", input => Path.GetFileName((string)input) },
                { "$imageFolderName", input => Path.GetFileName(Path.GetDirectoryName((string)input)) },
                { "$imageFolderPath", input => Path.GetDirectoryName((string)input) },
                { "$image", input => (string)input },
                { "$rootdir", input => OutputDirectory }
            };



        #endregion Multi Input

        /// <summary>
        /// Backing store for Errors, which derived classes can also reach directly.
        /// </summary>
        protected ObservableCollection<string> _Errors;
        #endregion Fields

        #region Events

        public event EventHandler<AdjustmentEventArgs> RequestAdjustment;

        #endregion Events

        #region Properties

        /// <summary>
        /// Selects which shared dictionaries the two replace methods consult; a value outside the
        /// handled cases makes them throw ArgumentOutOfRangeException.
        /// </summary>
        public abstract OutputContext Context
        {
            get; }

        /// <summary>
        /// Derived-class variables for the per-item pass, checked before the shared dictionaries,
        /// so a key here wins over a shared key of the same name.
        /// </summary>
        protected abstract Dictionary<string, Func<object, string>> AdditionalSingleInputVariableDictionary { get;
            set; }

        /// <summary>
        /// Derived-class variables for the general pass, consulted first in the same way; both this
        /// and the per-item dictionary must be set by EnsureDictionariesInitialized, because the
        /// replace methods call ContainsKey on them.
        /// </summary>
        protected abstract Dictionary<string, Func<IEnumerable<object>, string>>
        AdditionalMulitInputVariableDictionary { get; set; }

        /// <summary>
        /// Static, so one value is shared by every action; each $rootdir lambda reads it when
        /// invoked, not when its dictionary is built.
        /// </summary>
        public static string OutputDirectory { get; set; }

        /// <summary>
        /// Left out when the action is serialized with XmlSerializer, so errors are not stored with
        /// the action's settings.
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<string> Errors {
            get => _Errors;
            protected set => _Errors = value;
        }

        #endregion Properties

        #region Constructors

        protected OutputActionBase()
        {
            // Execute clears this collection without a null check, so it has to exist before the
            // first run.
            Errors = new ObservableCollection<string>();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Called at the start of every Execute, before any variable lookup.
        /// </summary>
        protected abstract void EnsureDictionariesInitialized();

        /// <summary>
        /// Receives the configuration after the general pass, once per Execute and before any item;
        /// its result is the starting value of the success flag.
        /// </summary>
        protected abstract bool ProcessGeneralOverride(IEnumerable<object> generalInput, string configuration);

        /// <summary>
        /// Called once per item with that item's fully replaced configuration; its result is ANDed
        /// into the success flag.
        /// </summary>
        protected abstract bool ProcessSingleOverride(object singleInput, string configuration);

        // can be uses by derived classes to request operations in the ui
        protected virtual void OnRequestAdjustment(AdjustmentEventArgs.AdjustmentAction action, string oldvalue,
                                                   string newvalue)
        {
            // The null-conditional call does nothing when no handler is subscribed.
            RequestAdjustment?.Invoke(this, new AdjustmentEventArgs(action, oldvalue, newvalue));
        }

        /// <summary>
        /// Returns true only if the general step and every per-item step return true.
        /// </summary>
        public bool Execute(IEnumerable<object> input, string configuration)
        {
            EnsureDictionariesInitialized();
            // Each run lists only its own errors.
            Errors.Clear();

            // Whole-list variables are resolved first, so each item's configuration is derived
            // from this one shared string in which $count and similar are already values.
            configuration = ReplaceGeneralInputVariables(input, configuration);

            // Hook runs after the general pass and before ProcessGeneralOverride.
            ProcessingStarted(input, configuration);
            var retVal = ProcessGeneralOverride(input, configuration);

            // The input is enumerated again here after the general pass, so a lazily built
            // sequence is evaluated more than once.
            foreach (var item in input)
            {
                var config = ReplaceSingleInputVariables(item, configuration, Context);
                // The non-short-circuit & keeps processing every item after a failure: a general
                // result of true followed by items true, false, true ends as false.
                retVal &= ProcessSingleOverride(item, config);
            }

            // Receives the general-pass configuration, not any per-item one.
            ProcessingCompleted(input, configuration, retVal);

            return retVal;
        }

        /// <summary>
        ///     replaces all variables in the given input string with values from the given items of the current context
        /// </summary>
        /// <param name="items">items representing data for this context</param>
        /// <param name="input">input which needs processing</param>
        /// <returns></returns>
        protected virtual string ReplaceGeneralInputVariables(IEnumerable<object> items, string input)
        {
            // Unlike the per-item pass, every prefix found here is looked up whether or not the
            // text still holds it.
            var variables = FindVariables(input);

            foreach (var variable in variables)
                if (AdditionalMulitInputVariableDictionary.ContainsKey(variable))
                    input = input.Replace(variable, AdditionalMulitInputVariableDictionary[variable].Invoke(items));
                else
                    switch (Context)
                    {
                        // Without a context only derived-class variables are replaced.
                        case OutputContext.NoContext:
                            break;

                        // The artwork list variables mirror the media file list ones, so All
                        // needs only these.
                        case OutputContext.All:
                        case OutputContext.MediaFileList:
                            // string.Replace swaps every occurrence in the whole text, so one
                            // lookup covers repeated uses of a variable.
                            if (MediaFileListContextDictionary.ContainsKey(variable))
                                input = input.Replace(variable, MediaFileListContextDictionary[variable].Invoke(items));
                            break;

                        // An artwork list uses only its own whole-list set.
                        case OutputContext.ArtworkList:
                            if (ArtworkListContextDictionary.ContainsKey(variable))
                                input = input.Replace(variable, ArtworkListContextDictionary[variable].Invoke(items));
                            break;

                        default:
                            // Reached only for a Context value outside the enum cases above.
                            throw new ArgumentOutOfRangeException();
                    }

            return input;
        }

        /// <summary>
        ///     replaces all variables in the given input string with values from the given item of the current context
        /// </summary>
        /// <param name="item">item representing data for this context</param>
        /// <param name="input">input which needs processing</param>
        /// <param name="context">the current context in which this action is running</param>
        /// <returns></returns>
        protected virtual string ReplaceSingleInputVariables(object item, string input, OutputContext context)
        {
            // Tokens come longest first, so "$file" cannot consume the start of "$fileName".
            var variables = FindVariables(input);

            // A leading part the text no longer holds ("$duration" once "$durationMinutes" is
            // replaced) is skipped, so only the variables the template holds are evaluated.
            foreach (var variable in variables.Where(x => input.Contains(x)))
                if (AdditionalSingleInputVariableDictionary.ContainsKey(variable))
                    input = input.Replace(variable, AdditionalSingleInputVariableDictionary[variable].Invoke(item));
                else
                    switch (context)
                    {
                        // As in the general pass, only derived-class variables are replaced here.
                        case OutputContext.NoContext:
                            break;

                        case OutputContext.MediaFileList:
                            if (MediaFileContextDictionary.ContainsKey(variable))
                                input = input.Replace(variable, MediaFileContextDictionary[variable].Invoke(item));
                            break;

                        case OutputContext.ArtworkList:
                            if (ArtworkContextDictionary.ContainsKey(variable))
                                input = input.Replace(variable, ArtworkContextDictionary[variable].Invoke(item));
                            break;

                        // All tries both per-item sets in turn. Only $rootdir is in both; artwork
                        // keys treat the item as a path string while media keys cast it to
                        // MediaFile.
                        case OutputContext.All:
                            if (MediaFileContextDictionary.ContainsKey(variable))
                                input = input.Replace(variable, MediaFileContextDictionary[variable].Invoke(item));
                            if (ArtworkContextDictionary.ContainsKey(variable))
                                input = input.Replace(variable, ArtworkContextDictionary[variable].Invoke(item));
                            break;

                        default:
                            throw new ArgumentOutOfRangeException();
                    }

            return input;
        }

        /// <summary>
        /// Returns each '$' token with every leading part of it, longest first and without
        /// duplicates, so a caller that replaces the known ones in this order replaces the longest
        /// known variable at each '$': "S$seasonE$episode" yields "$season" and "$episode".
        /// </summary>
        protected IEnumerable<string> FindVariables(string input)
        {
            var foundVariables = new List<string>();

            // Each pass removes text up to and including the current token, so the loop always
            // ends.
            while (input.Contains("$"))
            {
                // A token stops at the first non-letter, but a capital letter right after it joins
                // it: "S$seasonE$episode" gives "$seasonE", whose prefix "$season" still matches.
                var index = input.IndexOf("$");
                // A token is '$' and the letters after it, so "$rootdir\$file," gives two tokens.
                var name = "$" + new string(input.Skip(index + 1).TakeWhile(char.IsLetter).ToArray());
                // Adds every prefix of at least two characters, so "$episode" gives "$e", "$ep" up
                // to "$episode". A bare "$" has length 1, the range is empty and nothing is added.
                foundVariables.AddRange(Enumerable.Range(2, name.Length - 1).Select(length => name.Substring(0, length)));
                // Drops the scanned text, including the token, so the next IndexOf finds the
                // following '$'.
                input = input.Remove(0, index + name.Length);
            }

            // Distinct merges prefixes shared by several tokens; OrderByDescending is stable, so
            // tokens of equal length keep their order of first appearance.
            return foundVariables.Distinct().OrderByDescending(x => x.Length).ToList();
        }

        /// <summary>
        /// Hook with an empty default body, for derived classes that need setup with the resolved
        /// configuration.
        /// </summary>
        protected virtual void ProcessingStarted(IEnumerable<object> generalInput, string configuration) {}

        /// <summary>
        /// Hook called after all items with the combined success flag; empty by default.
        /// </summary>
        protected virtual void ProcessingCompleted(IEnumerable<object> generalInput, string configuration,
            bool success) {}

        #endregion Methods
    }
}
