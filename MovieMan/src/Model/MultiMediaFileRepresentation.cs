/*
 * Presents several media files as one editable object. Each value property is paired by name with
 * a bool Change flag and with a same-named, same-typed property on MediaFile, or on MovieCast for
 * Cast-prefixed names, and the static constructor records these triples in the shared Properties
 * table. EndInit does several things: it sums file sizes, finds a folder holding all files, and,
 * for each property equal across every file, copies that value in and records it in commonValues,
 * recording null where files differ. Setters then turn a Change flag on when a new non-null value
 * differs from the recorded one, and Apply writes every flagged property to all represented files.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using MovieMan.Extensions;

namespace MovieMan.Model
{
    /// <summary>
    /// A value property takes part in multi-editing only under two conditions: the class has a
    /// public bool named Change plus its name, and the target type has a property of that name with
    /// exactly the same type. Anything else is skipped at type load with only a Debug message, so
    /// adding a property means adding its flag too.
    /// </summary>
    public class MultiMediaFileRepresentation : INotifyPropertyChanged
    {
        /// <summary>
        /// Keyed by value property name, e.g. "Season", each entry holding the property here, its
        /// Change flag and the matching MediaFile or MovieCast property; built once by the static
        /// constructor and shared by every instance.
        /// </summary>
        private static readonly Dictionary<string, PropertyBag> Properties;

        /// <summary>
        /// Each value field backs a property edited for all files at once; each bool change field
        /// records whether Apply will write that property to every represented file.
        /// </summary>
        private string alternativeName;
        private string filmName;
        private bool changeFilmName;
        private int bitrate;
        private List<string> castActors;
        private List<string> castCamera;
        private List<string> castDirectors;
        private List<string> castEditing;
        private List<string> castGuests;
        private List<string> castProducers;
        private List<string> castSound;
        private List<string> castWriters;
        private string certification;
        private string popularity;
        private bool changePopularity;
        private bool changeAlternativeName;
        private bool changeBitrate;
        private bool changeCastActors;
        private bool changeCastCamera;
        private bool changeCastDirectors;
        private bool changeCastEditing;
        private bool changeCastGuests;
        private bool changeCastProducers;
        private bool changeCastSound;
        private bool changeCastWriters;
        private bool changeCertification;
        private bool changeCodecUrl;
        private bool changeCountries;
        private bool changeCoverPaths;
        private bool changeDuration;
        private bool changeEpisode;
        private bool changeFanartPaths;
        private string plot;
        private bool changePlot;
        private bool changeFormatProfile;
        private bool changeFormatUrl;
        private bool changeFrameRate;
        private bool changeGenres;
        private bool changeHomepage;
        private bool changeImageLocation;
        private bool changeIncome;
        private bool changeOnlineRating;
        private bool changeProductionCode;
        private bool changeReleased;
        private bool changeSeason;
        private bool changeSeasonId;
        private bool changeSeriesId;
        private bool changeStudios;
        private bool changeTagline;
        private bool changeTrailerLink;
        private bool changeType;
        private bool changeVideoCodec;
        private bool changeVideoFormat;
        private bool changeVideoLanguage;
        private string codecUrl;
        private string[] countries;
        private ObservableCollection<string> coverPaths;
        private TimeSpan duration;
        private int episode;
        private ObservableCollection<string> fanartPaths;
        private string formatProfile;
        private string formatUrl;
        private double frameRate;
        private string[] genres;
        private string homepage;
        private string imageLocation;
        private string income;
        private double onlineRating;
        private string productionCode;
        private DateTime released;
        private int season;
        private string seasonId;
        private string seriesId;
        private string[] studios;
        private string tagline;
        private string trailerLink;
        private MovieType type;
        private string videoCodec;
        private string videoFormat;
        private MediaLanguage videoLanguage;

        /// <summary>
        /// Runs once before the type is first used. Change properties themselves never enter the
        /// table, and neither do properties with no Change twin, such as CommonFile,
        /// RepresentedFiles or TotalFileSize.
        /// </summary>
        static MultiMediaFileRepresentation()
        {
            Properties = new Dictionary<string, PropertyBag>();

            var properties = typeof (MultiMediaFileRepresentation).GetProperties(BindingFlags.Public | BindingFlags.Instance);

            // The split is by name prefix alone, so a value property whose own name began with
            // "Change" would be taken for a flag.
            var displayProperties = properties.Where(x => !x.Name.StartsWith("Change"));
            var changingProperties = properties.Where(x => x.Name.StartsWith("Change"));

            foreach (var propertyInfo in displayProperties)
            {
                // Finds the flag by exact name, e.g. Genres pairs with ChangeGenres.
                var changeProperty = changingProperties.SingleOrDefault(x => x.Name == "Change" + propertyInfo.Name);
                var mediafileProperty = typeof (MediaFile).GetProperty(propertyInfo.Name);

                // A skipped property stays editable here but is never copied in by PrepareCommons
                // nor written out by Apply.
                if (changeProperty == null)
                {
                    Debug.WriteLine("MultiEdit: No changeProperty found for " + propertyInfo.Name);
                    continue;
                }

                if (mediafileProperty == null)
                {
                    // Cast values are looked up on MovieCast instead.
                    if (propertyInfo.Name.StartsWith("Cast"))
                    {
                        // Replace strips every occurrence of "Cast", so CastActors maps to Actors
                        // and CastWriters to Writers.
                        mediafileProperty = typeof (MovieCast).GetProperty(propertyInfo.Name.Replace("Cast", String.Empty));
                        if (mediafileProperty == null)
                        {
                            Debug.WriteLine("MultiEdit: No mediafileProperty found for " + propertyInfo.Name);

                            continue;
                        }
                    }
                    else
                    {
                        Debug.WriteLine("MultiEdit: No mediafileProperty found for " + propertyInfo.Name);

                        continue;
                    }
                }

                // Types are compared for identity, not assignability: a List<string> here against
                // a string[] or IEnumerable<string> on the target is logged and skipped.
                if (mediafileProperty.PropertyType != propertyInfo.PropertyType)
                {
                    Debug.WriteLine(String.Format(
                        "MultiEdit: Type mismatch on property {0}: property: {1}, mediafileProperty: {2}",
                            propertyInfo.Name, propertyInfo.PropertyType, mediafileProperty.PropertyType));
                    continue;
                }

                // From here on Apply and PrepareCommons reach this property only through the bag.
                Properties.Add(propertyInfo.Name, new PropertyBag(propertyInfo, changeProperty, mediafileProperty));
            }
        }

        /// <summary>
        ///     Stores the original values for comparison within the 'OnPropertyChanged' event.
        /// </summary>
        private readonly Dictionary<string, object> commonValues = new Dictionary<string, object>();

        public MultiMediaFileRepresentation()
        {
            // No files and no EndInit call here, so commonValues stays empty and edits set no
            // Change flag until files are added and EndInit runs.
            RepresentedFiles = new ObservableCollection<MediaFile>();
            // InitializeFields goes through the setters while commonValues is still empty, so it
            // raises PropertyChanged without turning any flag on.
            InitializeFields();
        }

        public MultiMediaFileRepresentation(IEnumerable<MediaFile> files)
        {
            // The sequence is copied into a new collection, so later changes to the caller's
            // sequence are not seen here.
            RepresentedFiles = new ObservableCollection<MediaFile>(files);
            InitializeFields();
            // Runs after InitializeFields so that values shared by all files overwrite the empty
            // defaults; properties whose values differ keep those defaults.
            EndInit();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every setter raises the notification on each assignment, even when the value is
        /// unchanged; OnPropertyChanged then decides whether the matching Change flag turns on.
        /// </summary>
        public string AlternativeName
        {
            get { return alternativeName; }
            set
            {
                alternativeName = value;
                OnPropertyChanged("AlternativeName");
            }
        }

        public int Bitrate
        {
            get { return bitrate; }
            set
            {
                bitrate = value;
                OnPropertyChanged("Bitrate");
            }
        }

        /// <summary>
        /// Replacing the list goes through the setter and may set ChangeCastActors; adding to or
        /// removing from the current list in place does not, and leaves the flag as it was.
        /// </summary>
        public List<string> CastActors
        {
            get { return castActors; }
            set
            {
                castActors = value;
                OnPropertyChanged("CastActors");
            }
        }

        public List<string> CastCamera
        {
            get { return castCamera; }
            set
            {
                castCamera = value;
                OnPropertyChanged("CastCamera");
            }
        }

        public List<string> CastDirectors
        {
            get { return castDirectors; }
            set
            {
                castDirectors = value;
                OnPropertyChanged("CastDirectors");
            }
        }

        public List<string> CastEditing
        {
            get { return castEditing; }
            set
            {
                castEditing = value;
                OnPropertyChanged("CastEditing");
            }
        }

        public List<string> CastGuests
        {
            get { return castGuests; }
            set
            {
                castGuests = value;
                OnPropertyChanged("CastGuests");
            }
        }

        public List<string> CastProducers
        {
            get { return castProducers; }
            set
            {
                castProducers = value;
                OnPropertyChanged("CastProducers");
            }
        }

        public List<string> CastSound
        {
            get { return castSound; }
            set
            {
                castSound = value;
                OnPropertyChanged("CastSound");
            }
        }

        public List<string> CastWriters
        {
            get { return castWriters; }
            set
            {
                castWriters = value;
                OnPropertyChanged("CastWriters");
            }
        }

        public string Certification
        {
            get { return certification; }
            set
            {
                certification = value;
                OnPropertyChanged("Certification");
            }
        }

        /// <summary>
        /// Flag setters also pass through OnPropertyChanged, but no Change name is ever a
        /// commonValues key, so they only raise the event and cannot set further flags.
        /// </summary>
        public bool ChangeAlternativeName
        {
            get { return changeAlternativeName; }
            set
            {
                changeAlternativeName = value;
                OnPropertyChanged("ChangeAlternativeName");
            }
        }

        public bool ChangeBitrate
        {
            get { return changeBitrate; }
            set
            {
                changeBitrate = value;
                OnPropertyChanged("ChangeBitrate");
            }
        }

        public bool ChangeCastActors
        {
            get { return changeCastActors; }
            set
            {
                changeCastActors = value;
                OnPropertyChanged("ChangeCastActors");
            }
        }

        public bool ChangeCastCamera
        {
            get { return changeCastCamera; }
            set
            {
                changeCastCamera = value;
                OnPropertyChanged("ChangeCastCamera");
            }
        }

        public bool ChangeCastDirectors
        {
            get { return changeCastDirectors; }
            set
            {
                changeCastDirectors = value;
                OnPropertyChanged("ChangeCastDirectors");
            }
        }

        public bool ChangeCastEditing
        {
            get { return changeCastEditing; }
            set
            {
                changeCastEditing = value;
                OnPropertyChanged("ChangeCastEditing");
            }
        }

        public bool ChangeCastGuests
        {
            get { return changeCastGuests; }
            set
            {
                changeCastGuests = value;
                OnPropertyChanged("ChangeCastGuests");
            }
        }

        public bool ChangeCastProducers
        {
            get { return changeCastProducers; }
            set
            {
                changeCastProducers = value;
                OnPropertyChanged("ChangeCastProducers");
            }
        }

        public bool ChangeCastSound
        {
            get { return changeCastSound; }
            set
            {
                changeCastSound = value;
                OnPropertyChanged("ChangeCastSound");
            }
        }

        public bool ChangeCastWriters
        {
            get { return changeCastWriters; }
            set
            {
                changeCastWriters = value;
                OnPropertyChanged("ChangeCastWriters");
            }
        }

        public bool ChangeCertification
        {
            get { return changeCertification; }
            set
            {
                changeCertification = value;
                OnPropertyChanged("ChangeCertification");
            }
        }

        public bool ChangeCodecUrl
        {
            get { return changeCodecUrl; }
            set
            {
                changeCodecUrl = value;
                OnPropertyChanged("ChangeCodecUrl");
            }
        }

        public bool ChangeCountries
        {
            get { return changeCountries; }
            set
            {
                changeCountries = value;
                OnPropertyChanged("ChangeCountries");
            }
        }

        public bool ChangeCoverPaths
        {
            get { return changeCoverPaths; }
            set
            {
                changeCoverPaths = value;
                OnPropertyChanged("ChangeCoverPaths");
            }
        }

        public bool ChangeDuration
        {
            get { return changeDuration; }
            set
            {
                changeDuration = value;
                OnPropertyChanged("ChangeDuration");
            }
        }

        public bool ChangeEpisode
        {
            get { return changeEpisode; }
            set
            {
                changeEpisode = value;
                OnPropertyChanged("ChangeEpisode");
            }
        }

        public bool ChangeFanartPaths
        {
            get { return changeFanartPaths; }
            set
            {
                changeFanartPaths = value;
                OnPropertyChanged("ChangeFanartPaths");
            }
        }

        public bool ChangeFormatProfile
        {
            get { return changeFormatProfile; }
            set
            {
                changeFormatProfile = value;
                OnPropertyChanged("ChangeFormatProfile");
            }
        }

        public bool ChangeFormatUrl
        {
            get { return changeFormatUrl; }
            set
            {
                changeFormatUrl = value;
                OnPropertyChanged("ChangeFormatUrl");
            }
        }

        public bool ChangeFrameRate
        {
            get { return changeFrameRate; }
            set
            {
                changeFrameRate = value;
                OnPropertyChanged("ChangeFrameRate");
            }
        }

        public bool ChangeGenres
        {
            get { return changeGenres; }
            set
            {
                changeGenres = value;
                OnPropertyChanged("ChangeGenres");
            }
        }

        public bool ChangeHomepage
        {
            get { return changeHomepage; }
            set
            {
                changeHomepage = value;
                OnPropertyChanged("ChangeHomepage");
            }
        }

        public bool ChangeImageLocation
        {
            get { return changeImageLocation; }
            set
            {
                changeImageLocation = value;
                OnPropertyChanged("ChangeImageLocation");
            }
        }

        public bool ChangeIncome
        {
            get { return changeIncome; }
            set
            {
                changeIncome = value;
                OnPropertyChanged("ChangeIncome");
            }
        }

        public bool ChangeOnlineRating
        {
            get { return changeOnlineRating; }
            set
            {
                changeOnlineRating = value;
                OnPropertyChanged("ChangeOnlineRating");
            }
        }

        public bool ChangeProductionCode
        {
            get { return changeProductionCode; }
            set
            {
                changeProductionCode = value;
                OnPropertyChanged("ChangeProductionCode");
            }
        }

        public bool ChangeReleased
        {
            get { return changeReleased; }
            set
            {
                changeReleased = value;
                OnPropertyChanged("ChangeReleased");
            }
        }

        public bool ChangeSeason
        {
            get { return changeSeason; }
            set
            {
                changeSeason = value;
                OnPropertyChanged("ChangeSeason");
            }
        }

        public bool ChangeSeasonId
        {
            get { return changeSeasonId; }
            set
            {
                changeSeasonId = value;
                OnPropertyChanged("ChangeSeasonId");
            }
        }

        public bool ChangeSeriesId
        {
            get { return changeSeriesId; }
            set
            {
                changeSeriesId = value;
                OnPropertyChanged("ChangeSeriesId");
            }
        }

        public bool ChangeStudios
        {
            get { return changeStudios; }
            set
            {
                changeStudios = value;
                OnPropertyChanged("ChangeStudios");
            }
        }

        public bool ChangeTagline
        {
            get { return changeTagline; }
            set
            {
                changeTagline = value;
                OnPropertyChanged("ChangeTagline");
            }
        }

        public bool ChangeTrailerLink
        {
            get { return changeTrailerLink; }
            set
            {
                changeTrailerLink = value;
                OnPropertyChanged("ChangeTrailerLink");
            }
        }

        public bool ChangeType
        {
            get { return changeType; }
            set
            {
                changeType = value;
                OnPropertyChanged("ChangeType");
            }
        }

        public bool ChangeVideoCodec
        {
            get { return changeVideoCodec; }
            set
            {
                changeVideoCodec = value;
                OnPropertyChanged("ChangeVideoCodec");
            }
        }

        public bool ChangeVideoFormat
        {
            get { return changeVideoFormat; }
            set
            {
                changeVideoFormat = value;
                OnPropertyChanged("ChangeVideoFormat");
            }
        }

        public bool ChangeVideoLanguage
        {
            get { return changeVideoLanguage; }
            set
            {
                changeVideoLanguage = value;
                OnPropertyChanged("ChangeVideoLanguage");
            }
        }

        public string CodecUrl
        {
            get { return codecUrl; }
            set
            {
                codecUrl = value;
                OnPropertyChanged("CodecUrl");
            }
        }

        /// <summary>
        /// Plain auto property with no notification; PrepareCommons sets it to the folder shared by
        /// all files, a folder path rather than a file path.
        /// </summary>
        public string CommonFile { get; set; }

        public string[] Countries
        {
            get { return countries; }
            set
            {
                countries = value;
                OnPropertyChanged("Countries");
            }
        }

        /// <summary>
        /// Like the Cast lists, in-place Add or Remove on this collection bypasses the setter and
        /// so never sets ChangeCoverPaths.
        /// </summary>
        public ObservableCollection<string> CoverPaths
        {
            get { return coverPaths; }
            set
            {
                coverPaths = value;
                OnPropertyChanged("CoverPaths");
            }
        }

        public TimeSpan Duration
        {
            get { return duration; }
            set
            {
                duration = value;
                OnPropertyChanged("Duration");
            }
        }

        /// <summary>
        /// A value type is never null once boxed, so when files differed any assignment, even 0,
        /// sets ChangeEpisode; when all files shared 4, assigning 4 leaves the flag off and 5 sets
        /// it.
        /// </summary>
        public int Episode
        {
            get { return episode; }
            set
            {
                episode = value;
                OnPropertyChanged("Episode");
            }
        }

        public ObservableCollection<string> FanartPaths
        {
            get { return fanartPaths; }
            set
            {
                fanartPaths = value;
                OnPropertyChanged("FanartPaths");
            }
        }

        public string FilmName
        {
            get { return filmName; }
            set
            {
                filmName = value;
                OnPropertyChanged("FilmName");
            }
        }

        public bool ChangeFilmName
        {
            get { return changeFilmName; }
            set
            {
                changeFilmName = value;
                OnPropertyChanged("ChangeFilmName");
            }
        }

        public string FormatProfile
        {
            get { return formatProfile; }
            set
            {
                formatProfile = value;
                OnPropertyChanged("FormatProfile");
            }
        }

        public string FormatUrl
        {
            get { return formatUrl; }
            set
            {
                formatUrl = value;
                OnPropertyChanged("FormatUrl");
            }
        }

        public double FrameRate
        {
            get { return frameRate; }
            set
            {
                frameRate = value;
                OnPropertyChanged("FrameRate");
            }
        }

        public string[] Genres
        {
            get { return genres; }
            set
            {
                genres = value;
                OnPropertyChanged("Genres");
            }
        }

        public string Homepage
        {
            get { return homepage; }
            set
            {
                homepage = value;
                OnPropertyChanged("Homepage");
            }
        }

        public string ImageLocation
        {
            get { return imageLocation; }
            set
            {
                imageLocation = value;
                OnPropertyChanged("ImageLocation");
            }
        }

        public string Income
        {
            get { return income; }
            set
            {
                income = value;
                OnPropertyChanged("Income");
            }
        }

        public double OnlineRating
        {
            get { return onlineRating; }
            set
            {
                onlineRating = value;
                OnPropertyChanged("OnlineRating");
            }
        }

        public string Plot
        {
            get { return plot; }
            set
            {
                plot = value;
                OnPropertyChanged("Plot");
            }
        }

        public bool ChangePlot
        {
            get { return changePlot; }
            set
            {
                changePlot = value;
                OnPropertyChanged("ChangePlot");
            }
        }

        public string Popularity
        {
            get { return popularity; }
            set
            {
                popularity = value;
                OnPropertyChanged("Popularity");
            }
        }

        public bool ChangePopularity
        {
            get { return changePopularity; }
            set
            {
                changePopularity = value;
                OnPropertyChanged("ChangePopularity");
            }
        }

        public string ProductionCode
        {
            get { return productionCode; }
            set
            {
                productionCode = value;
                OnPropertyChanged("ProductionCode");
            }
        }

        public DateTime Released
        {
            get { return released; }
            set
            {
                released = value;
                OnPropertyChanged("Released");
            }
        }

        /// <summary>
        /// Private setter, but the collection itself stays mutable. PrepareCommons reads it only
        /// when EndInit runs, while Apply writes to whatever files it holds at that moment.
        /// </summary>
        public ObservableCollection<MediaFile> RepresentedFiles { get; private set; }

        public int Season
        {
            get { return season; }
            set
            {
                season = value;
                OnPropertyChanged("Season");
            }
        }

        public string SeasonId
        {
            get { return seasonId; }
            set
            {
                seasonId = value;
                OnPropertyChanged("SeasonId");
            }
        }

        public string SeriesId
        {
            get { return seriesId; }
            set
            {
                seriesId = value;
                OnPropertyChanged("SeriesId");
            }
        }

        public string[] Studios
        {
            get { return studios; }
            set
            {
                studios = value;
                OnPropertyChanged("Studios");
            }
        }

        public string Tagline
        {
            get { return tagline; }
            set
            {
                tagline = value;
                OnPropertyChanged("Tagline");
            }
        }

        /// <summary>
        /// Public and settable; PrepareCommons adds to its current value rather than resetting it.
        /// </summary>
        public long TotalFileSize { get; set; }

        public string TrailerLink
        {
            get { return trailerLink; }
            set
            {
                trailerLink = value;
                OnPropertyChanged("TrailerLink");
            }
        }

        public MovieType Type
        {
            get { return type; }
            set
            {
                type = value;
                OnPropertyChanged("Type");
            }
        }

        public string VideoCodec
        {
            get { return videoCodec; }
            set
            {
                videoCodec = value;
                OnPropertyChanged("VideoCodec");
            }
        }

        public string VideoFormat
        {
            get { return videoFormat; }
            set
            {
                videoFormat = value;
                OnPropertyChanged("VideoFormat");
            }
        }

        public MediaLanguage VideoLanguage
        {
            get { return videoLanguage; }
            set
            {
                videoLanguage = value;
                OnPropertyChanged("VideoLanguage");
            }
        }

        /// <summary>
        ///     Applies possible changes in this object to the represented media files.
        /// </summary>
        public void Apply()
        {
            // Only flagged properties are written; unflagged ones leave each file's value as it
            // is. Flags are not cleared afterwards, so a second Apply writes the same properties
            // again.
            foreach (var pair in Properties)
            {
                if ((bool)pair.Value.ChangeProperty.GetValue(this, null))
                {
                    var value = pair.Value.Property.GetValue(this, null);
                    // A string is IEnumerable<char>, not IEnumerable<string>, so strings and value
                    // types give null here and are passed on as they are; so is a null value.
                    var list = value as IEnumerable<string>;
                    // Arrays are copied with ToArray, and other lists by calling their own type's
                    // constructor with the items, e.g. a List<string> of A and B becomes a
                    // separate new List<string> of A and B for each of three files. This relies on
                    // the type having a constructor taking an IEnumerable<string>, as List<string>
                    // and ObservableCollection<string> do.
                    foreach (var file in RepresentedFiles)
                    {
                        // Each file gets its own copy of a list, so a later edit of one file's list
                        // leaves the others alone.
                        pair.Value.SetMediaFileValue(file, list == null ? value
                            : value is string[] ? list.ToArray() : Activator.CreateInstance(value.GetType(), list));
                    }
                }
            }
        }

        /// <summary>
        /// Computes the total size, shared folder and common values from the files present at the
        /// call. Common values go into commonValues with Dictionary.Add, which throws on a
        /// duplicate key, so a second call on an instance with files fails.
        /// </summary>
        public void EndInit()
        {
            PrepareCommons();
        }

        /// <summary>
        /// Compares the property's new value with what PrepareCommons recorded: if all files had
        /// Season 2, then Season = 2 leaves ChangeSeason alone and Season = 3 sets it. A recorded
        /// null means the files differed, so any non-null value sets the flag.
        /// </summary>
        protected virtual void OnPropertyChanged(string name)
        {
            // Names become keys only in PrepareCommons, and each key comes from Properties, so the
            // lookups below always find an entry.
            if (commonValues.ContainsKey(name))
            {
                var newval = Properties[name].Property.GetValue(this, null);
                // Assigning null never sets a flag, and nothing here ever clears one. Lists and
                // arrays compare by reference, so a new list with the same items still counts as a
                // change.
                if (newval != null && !newval.Equals(commonValues[name]))
                {
                    // Setting the flag by reflection runs its setter, which raises the event for
                    // the flag's name as well.
                    Properties[name].ChangeProperty.SetValue(this, true, null);
                }
            }

            // Raised after the flag update, so listeners already see the flag set.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Gives list and collection properties empty, non-null starting values, which remain in
        /// place for any property whose files disagree.
        /// </summary>
        private void InitializeFields()
        {
            CastActors = new List<string>();
            CastCamera = new List<string>();
            CastDirectors = new List<string>();
            CastEditing = new List<string>();
            CastGuests = new List<string>();
            CastProducers = new List<string>();
            CastSound = new List<string>();
            CastWriters = new List<string>();

            Countries = new string[0];

            CoverPaths = new ObservableCollection<string>();
            FanartPaths = new ObservableCollection<string>();

            Genres = new string[0];
            Studios = new string[0];
        }

        private void PrepareCommons()
        {
            // With no files nothing is computed: commonValues stays empty, so edits never turn
            // flags on by themselves.
            if (RepresentedFiles.Count == 0)
            {
                return;
            }

            foreach (var file in RepresentedFiles)
            {
                // A size of -1 adds nothing, e.g. sizes 100, -1 and 50 give 150.
                TotalFileSize += (file.FileSize == -1 ? 0 : file.FileSize);
            }

            // Walks up from the first file's folder until every folder lies in it, compared up to
            // a separator. For example, C:\Media\A and C:\Media\B give C:\Media, and so do
            // C:\Media\A and C:\Media\AB. At a root, where GetParent returns null, the loop stops
            // even if some folders still do not lie in it, as with files on two drives.
            var commonPath = RepresentedFiles.First().FileFolderPath;
            while (RepresentedFiles.Any(x => !FileSystemHelper.Helper.IsInFolder(x.FileFolderPath, commonPath)))
            {
                if (Directory.GetParent(commonPath) == null)
                {
                    break;
                }

                commonPath = Directory.GetParent(commonPath).FullName;
            }

            // At a root the loop above may stop before every file lies under this folder.
            CommonFile = commonPath;

            foreach (var pair in Properties)
            {
                // The first file serves as the reference value for each property.
                var firstValue = pair.Value.GetMediaFileValue(RepresentedFiles.First());
                var allSame = true;
                // Pairs where both values are null are dropped, so files all holding null count as
                // the same. Otherwise the scan ends on a null first value or on another file's
                // value that Equals rejects: "A" against null differs, as do two distinct lists
                // with equal items.
                foreach (var value in from file in RepresentedFiles.Skip(1) let value = pair.Value.GetMediaFileValue(file)
                                      where (firstValue != null || value != null)
                                      select value)
                {
                    if (firstValue == null || !firstValue.Equals(value))
                    {
                        // Null marks the property as differing, so in OnPropertyChanged any later
                        // non-null assignment sets its flag.
                        commonValues.Add(pair.Key, null);
                        allSame = false;
                        break;
                    }
                }

                // Reached whenever no other file differed, so a single-file selection always takes
                // this branch.
                if (allSame)
                {
                    // Runs before the key is added, so OnPropertyChanged does not compare it; the
                    // flag is then reset explicitly and the shared value recorded.
                    pair.Value.Property.SetValue(this, firstValue, null);
                    pair.Value.ChangeProperty.SetValue(this, false, null);
                    commonValues.Add(pair.Key, firstValue);
                }
            }
        }
    }
}
