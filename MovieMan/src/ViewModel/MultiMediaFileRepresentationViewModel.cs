/*
 * Exposes a MultiMediaFileRepresentation (one or several MediaFile objects edited as one) to the
 * view as bindable properties. Each property reads from Inner and, when set, writes to Inner and
 * raises a change notification under its own name. Inner's own PropertyChanged is also forwarded,
 * so changes made inside the model reach the view too. There are two ways to build it: wrap an
 * existing representation, or start an empty one, let each MediaFileListViewModel put itself in
 * through IntoRepresentation, then call EndInit. InitShell creates ApplyCommand, which calls
 * Inner.Apply and then asks the controller to close the top-level window.
 */
using FenraNix.Mvvm;
using System.Collections.Generic;
using MovieMan.Model;
using System;
using System.Collections.ObjectModel;

namespace MovieMan.ViewModel
{
    /// <summary>
    /// Wraps one or more <see cref="MediaFile"/> objects for media information manipulation.
    /// </summary>
    public class MultiMediaFileRepresentationViewModel: ViewModelBase
    {
        /// <summary>
        /// Backing field for ApplyCommand; it stays null until InitShell runs, so each constructor
        /// calls InitShell last.
        /// </summary>
        private InjectionCommand applyCommand;
        /// <summary>
        /// Backing field for Inner; every property in this class reads and writes through it, so it
        /// must be set before any other member is used.
        /// </summary>
        private MultiMediaFileRepresentation inner;

        /// <summary>
        /// Creates a new instance of a <see cref="MultiMediaFileRepresentationViewModel"/> class.
        /// </summary>
        /// <param name="inner">The <see cref="MultiMediaFileRepresentation"/> to edit.</param>
        public MultiMediaFileRepresentationViewModel(MultiMediaFileRepresentation inner)
        {
            // Inner is assigned before the subscription below, because subscribing to an event on
            // a null reference throws NullReferenceException; a null argument therefore fails
            // here.
            Inner = inner;
            // ReSharper disable once PossibleNullReferenceException
            Inner.PropertyChanged += (sender, args) => OnPropertyChanged(args.PropertyName);
            // InitShell runs after Inner is set, so by the time the constructor returns
            // ApplyCommand exists and can reach Inner.
            InitShell();
        }

        /// <summary>
        /// Creates a new instance of a <see cref="MultiMediaFileRepresentationViewModel"/> class.
        /// </summary>
        /// <param name="items">The items to combine.</param>
        public MultiMediaFileRepresentationViewModel(IEnumerable<MediaFileListViewModel> items)
        {
            // Starts from an empty representation that the items below fill; with no items it
            // stays empty and ItemCount is 0.
            Inner = new MultiMediaFileRepresentation();

            // Each list item is handed this view model rather than Inner. The forwarding handler
            // is attached only after this loop, so change events raised while items are added are
            // not passed on to the view.
            foreach (var item in items)
                item.IntoRepresentation(this);

            // ReSharper disable once PossibleNullReferenceException
            Inner.PropertyChanged += (sender, args) => OnPropertyChanged(args.PropertyName);

            // EndInit runs after all items are added and after the forwarding handler is attached,
            // so any PropertyChanged the model raises here reaches the view.
            Inner.EndInit();
            // Same as the other constructor: InitShell comes last so ApplyCommand sees the filled
            // representation.
            InitShell();
        }

        /// <summary>
        /// The setter notifies even when the value does not change. If the model also raises
        /// "FilmName", the forwarded handler sends a second notification for the same name. The
        /// string passed to OnPropertyChanged must match the property name, or bindings will not
        /// refresh.
        /// </summary>
        public string FilmName
        {
            get { return Inner.FilmName; }
            set
            {
                Inner.FilmName = value;
                OnPropertyChanged("FilmName");
            }
        }

        /// <summary>
        /// Each value property has a Change flag with a matching name that is passed straight to
        /// the model. This class only stores the flags; it never reads them.
        /// </summary>
        public bool ChangeFilmName
        {
            get { return Inner.ChangeFilmName; }
            set
            {
                Inner.ChangeFilmName = value;
                OnPropertyChanged("ChangeFilmName");
            }
        }

        public string Plot
        {
            get { return Inner.Plot; }
            set
            {
                Inner.Plot = value;
                OnPropertyChanged("Plot");
            }
        }

        public bool ChangePlot
        {
            get { return Inner.ChangePlot; }
            set
            {
                Inner.ChangePlot = value;
                OnPropertyChanged("ChangePlot");
            }
        }

        /// <summary>
        /// Popularity is kept as a string here, not a number, so the view can bind a text box to it
        /// with no converter.
        /// </summary>
        public string Popularity
        {
            get { return Inner.Popularity; }
            set
            {
                Inner.Popularity = value;
                OnPropertyChanged("Popularity");
            }
        }

        public bool ChangePopularity
        {
            get { return Inner.ChangePopularity; }
            set
            {
                Inner.ChangePopularity = value;
                OnPropertyChanged("ChangePopularity");
            }
        }

        public string AlternativeName
        {
            get { return Inner.AlternativeName; }
            set
            {
                Inner.AlternativeName = value;
                OnPropertyChanged("AlternativeName");
            }
        }

        /// <summary>
        /// An int passed through unchanged; this class does no range or unit checks, so whatever
        /// the view binds is stored as is.
        /// </summary>
        public int Bitrate
        {
            get { return Inner.Bitrate; }
            set
            {
                Inner.Bitrate = value;
                OnPropertyChanged("Bitrate");
            }
        }

        /// <summary>
        /// Only assigning a whole new list goes through this setter and raises "CastActors". Adding
        /// names to the list returned by the getter does not pass through here. The other Cast
        /// lists below work the same way.
        /// </summary>
        public List<string> CastActors
        {
            get { return Inner.CastActors; }
            set
            {
                Inner.CastActors = value;
                OnPropertyChanged("CastActors");
            }
        }

        public List<string> CastCamera
        {
            get { return Inner.CastCamera; }
            set
            {
                Inner.CastCamera = value;
                OnPropertyChanged("CastCamera");
            }
        }

        public List<string> CastDirectors
        {
            get { return Inner.CastDirectors; }
            set
            {
                Inner.CastDirectors = value;
                OnPropertyChanged("CastDirectors");
            }
        }

        public List<string> CastEditing
        {
            get { return Inner.CastEditing; }
            set
            {
                Inner.CastEditing = value;
                OnPropertyChanged("CastEditing");
            }
        }

        public List<string> CastGuests
        {
            get { return Inner.CastGuests; }
            set
            {
                Inner.CastGuests = value;
                OnPropertyChanged("CastGuests");
            }
        }

        public List<string> CastProducers
        {
            get { return Inner.CastProducers; }
            set
            {
                Inner.CastProducers = value;
                OnPropertyChanged("CastProducers");
            }
        }

        public List<string> CastSound
        {
            get { return Inner.CastSound; }
            set
            {
                Inner.CastSound = value;
                OnPropertyChanged("CastSound");
            }
        }

        public List<string> CastWriters
        {
            get { return Inner.CastWriters; }
            set
            {
                Inner.CastWriters = value;
                OnPropertyChanged("CastWriters");
            }
        }

        public string Certification
        {
            get { return Inner.Certification; }
            set
            {
                Inner.Certification = value;
                OnPropertyChanged("Certification");
            }
        }

        public bool ChangeAlternativeName
        {
            get { return Inner.ChangeAlternativeName; }
            set
            {
                Inner.ChangeAlternativeName = value;
                OnPropertyChanged("ChangeAlternativeName");
            }
        }

        /// <summary>
        /// The pattern continues for every value: getter and setter both go to the Inner member of
        /// the same name, and the setter announces that name.
        /// </summary>
        public bool ChangeBitrate
        {
            get { return Inner.ChangeBitrate; }
            set
            {
                Inner.ChangeBitrate = value;
                OnPropertyChanged("ChangeBitrate");
            }
        }

        public bool ChangeCastActors
        {
            get { return Inner.ChangeCastActors; }
            set
            {
                Inner.ChangeCastActors = value;
                OnPropertyChanged("ChangeCastActors");
            }
        }

        public bool ChangeCastCamera
        {
            get { return Inner.ChangeCastCamera; }
            set
            {
                Inner.ChangeCastCamera = value;
                OnPropertyChanged("ChangeCastCamera");
            }
        }

        public bool ChangeCastDirectors
        {
            get { return Inner.ChangeCastDirectors; }
            set
            {
                Inner.ChangeCastDirectors = value;
                OnPropertyChanged("ChangeCastDirectors");
            }
        }

        public bool ChangeCastEditing
        {
            get { return Inner.ChangeCastEditing; }
            set
            {
                Inner.ChangeCastEditing = value;
                OnPropertyChanged("ChangeCastEditing");
            }
        }

        public bool ChangeCastGuests
        {
            get { return Inner.ChangeCastGuests; }
            set
            {
                Inner.ChangeCastGuests = value;
                OnPropertyChanged("ChangeCastGuests");
            }
        }

        public bool ChangeCastProducers
        {
            get { return Inner.ChangeCastProducers; }
            set
            {
                Inner.ChangeCastProducers = value;
                OnPropertyChanged("ChangeCastProducers");
            }
        }

        public bool ChangeCastSound
        {
            get { return Inner.ChangeCastSound; }
            set
            {
                Inner.ChangeCastSound = value;
                OnPropertyChanged("ChangeCastSound");
            }
        }

        public bool ChangeCastWriters
        {
            get { return Inner.ChangeCastWriters; }
            set
            {
                Inner.ChangeCastWriters = value;
                OnPropertyChanged("ChangeCastWriters");
            }
        }

        public bool ChangeCertification
        {
            get { return Inner.ChangeCertification; }
            set
            {
                Inner.ChangeCertification = value;
                OnPropertyChanged("ChangeCertification");
            }
        }

        /// <summary>
        /// This flag pairs with CodecUrl, which is declared further down; the members are not
        /// grouped in flag/value pairs past this point.
        /// </summary>
        public bool ChangeCodecUrl
        {
            get { return Inner.ChangeCodecUrl; }
            set
            {
                Inner.ChangeCodecUrl = value;
                OnPropertyChanged("ChangeCodecUrl");
            }
        }

        public bool ChangeCountries
        {
            get { return Inner.ChangeCountries; }
            set
            {
                Inner.ChangeCountries = value;
                OnPropertyChanged("ChangeCountries");
            }
        }

        public bool ChangeCoverPaths
        {
            get { return Inner.ChangeCoverPaths; }
            set
            {
                Inner.ChangeCoverPaths = value;
                OnPropertyChanged("ChangeCoverPaths");
            }
        }

        public bool ChangeDuration
        {
            get { return Inner.ChangeDuration; }
            set
            {
                Inner.ChangeDuration = value;
                OnPropertyChanged("ChangeDuration");
            }
        }

        public bool ChangeEpisode
        {
            get { return Inner.ChangeEpisode; }
            set
            {
                Inner.ChangeEpisode = value;
                OnPropertyChanged("ChangeEpisode");
            }
        }

        public bool ChangeFanartPaths
        {
            get { return Inner.ChangeFanartPaths; }
            set
            {
                Inner.ChangeFanartPaths = value;
                OnPropertyChanged("ChangeFanartPaths");
            }
        }

        public bool ChangeFormatProfile
        {
            get { return Inner.ChangeFormatProfile; }
            set
            {
                Inner.ChangeFormatProfile = value;
                OnPropertyChanged("ChangeFormatProfile");
            }
        }

        public bool ChangeFormatUrl
        {
            get { return Inner.ChangeFormatUrl; }
            set
            {
                Inner.ChangeFormatUrl = value;
                OnPropertyChanged("ChangeFormatUrl");
            }
        }

        public bool ChangeFrameRate
        {
            get { return Inner.ChangeFrameRate; }
            set
            {
                Inner.ChangeFrameRate = value;
                OnPropertyChanged("ChangeFrameRate");
            }
        }

        public bool ChangeGenres
        {
            get { return Inner.ChangeGenres; }
            set
            {
                Inner.ChangeGenres = value;
                OnPropertyChanged("ChangeGenres");
            }
        }

        public bool ChangeHomepage
        {
            get { return Inner.ChangeHomepage; }
            set
            {
                Inner.ChangeHomepage = value;
                OnPropertyChanged("ChangeHomepage");
            }
        }

        public bool ChangeImageLocation
        {
            get { return Inner.ChangeImageLocation; }
            set
            {
                Inner.ChangeImageLocation = value;
                OnPropertyChanged("ChangeImageLocation");
            }
        }

        public bool ChangeIncome
        {
            get { return Inner.ChangeIncome; }
            set
            {
                Inner.ChangeIncome = value;
                OnPropertyChanged("ChangeIncome");
            }
        }

        public bool ChangeOnlineRating
        {
            get { return Inner.ChangeOnlineRating; }
            set
            {
                Inner.ChangeOnlineRating = value;
                OnPropertyChanged("ChangeOnlineRating");
            }
        }

        public bool ChangeProductionCode
        {
            get { return Inner.ChangeProductionCode; }
            set
            {
                Inner.ChangeProductionCode = value;
                OnPropertyChanged("ChangeProductionCode");
            }
        }

        public bool ChangeReleased
        {
            get { return Inner.ChangeReleased; }
            set
            {
                Inner.ChangeReleased = value;
                OnPropertyChanged("ChangeReleased");
            }
        }

        public bool ChangeSeason
        {
            get { return Inner.ChangeSeason; }
            set
            {
                Inner.ChangeSeason = value;
                OnPropertyChanged("ChangeSeason");
            }
        }

        public bool ChangeSeasonId
        {
            get { return Inner.ChangeSeasonId; }
            set
            {
                Inner.ChangeSeasonId = value;
                OnPropertyChanged("ChangeSeasonId");
            }
        }

        public bool ChangeSeriesId
        {
            get { return Inner.ChangeSeriesId; }
            set
            {
                Inner.ChangeSeriesId = value;
                OnPropertyChanged("ChangeSeriesId");
            }
        }

        public bool ChangeStudios
        {
            get { return Inner.ChangeStudios; }
            set
            {
                Inner.ChangeStudios = value;
                OnPropertyChanged("ChangeStudios");
            }
        }

        public bool ChangeTagline
        {
            get { return Inner.ChangeTagline; }
            set
            {
                Inner.ChangeTagline = value;
                OnPropertyChanged("ChangeTagline");
            }
        }

        public bool ChangeTrailerLink
        {
            get { return Inner.ChangeTrailerLink; }
            set
            {
                Inner.ChangeTrailerLink = value;
                OnPropertyChanged("ChangeTrailerLink");
            }
        }

        public bool ChangeType
        {
            get { return Inner.ChangeType; }
            set
            {
                Inner.ChangeType = value;
                OnPropertyChanged("ChangeType");
            }
        }

        public bool ChangeVideoCodec
        {
            get { return Inner.ChangeVideoCodec; }
            set
            {
                Inner.ChangeVideoCodec = value;
                OnPropertyChanged("ChangeVideoCodec");
            }
        }

        public bool ChangeVideoFormat
        {
            get { return Inner.ChangeVideoFormat; }
            set
            {
                Inner.ChangeVideoFormat = value;
                OnPropertyChanged("ChangeVideoFormat");
            }
        }

        public bool ChangeVideoLanguage
        {
            get { return Inner.ChangeVideoLanguage; }
            set
            {
                Inner.ChangeVideoLanguage = value;
                OnPropertyChanged("ChangeVideoLanguage");
            }
        }

        public string CodecUrl
        {
            get { return Inner.CodecUrl; }
            set
            {
                Inner.CodecUrl = value;
                OnPropertyChanged("CodecUrl");
            }
        }

        /// <summary>
        /// This is the one property that changes values in both directions, so that the view never
        /// shows an empty field.
        /// </summary>
        public string CommonFile
        {
            get
            {
                var result = Inner.CommonFile;

                // Null or empty both show as the placeholder text. Example: Inner.CommonFile is
                // "", so the getter returns "No common folder.".
                if (string.IsNullOrEmpty(result))
                    return "No common folder.";

                return result;
            }
            set
            {
                // This reverses the getter's substitution. If the binding writes the placeholder
                // back, string.Empty is stored, not the text. A model value of null that was shown
                // as the placeholder comes back as string.Empty, not null.
                Inner.CommonFile = value == "No common folder." ? string.Empty : value;
                OnPropertyChanged("CommonFile");
            }
        }

        /// <summary>
        /// Assigning a new array raises "Countries"; writing into an element of the existing array
        /// does not pass through this setter. Genres and Studios below behave the same way.
        /// </summary>
        public string[] Countries
        {
            get { return Inner.Countries; }
            set
            {
                Inner.Countries = value;
                OnPropertyChanged("Countries");
            }
        }

        /// <summary>
        /// Replacing the collection raises "CoverPaths" here. Items added to or removed from the
        /// ObservableCollection are reported by the collection's own CollectionChanged, not by this
        /// setter.
        /// </summary>
        public ObservableCollection<string> CoverPaths
        {
            get { return Inner.CoverPaths; }
            set
            {
                Inner.CoverPaths = value;
                OnPropertyChanged("CoverPaths");
            }
        }

        /// <summary>
        /// A TimeSpan is a value type, so the getter hands the view a value; edits reach the model
        /// only when a whole TimeSpan is assigned through the setter.
        /// </summary>
        public TimeSpan Duration
        {
            get { return Inner.Duration; }
            set
            {
                Inner.Duration = value;
                OnPropertyChanged("Duration");
            }
        }

        public int Episode
        {
            get { return Inner.Episode; }
            set
            {
                Inner.Episode = value;
                OnPropertyChanged("Episode");
            }
        }

        public ObservableCollection<string> FanartPaths
        {
            get { return Inner.FanartPaths; }
            set
            {
                Inner.FanartPaths = value;
                OnPropertyChanged("FanartPaths");
            }
        }

        public string FormatProfile
        {
            get { return Inner.FormatProfile; }
            set
            {
                Inner.FormatProfile = value;
                OnPropertyChanged("FormatProfile");
            }
        }

        public string FormatUrl
        {
            get { return Inner.FormatUrl; }
            set
            {
                Inner.FormatUrl = value;
                OnPropertyChanged("FormatUrl");
            }
        }

        public double FrameRate
        {
            get { return Inner.FrameRate; }
            set
            {
                Inner.FrameRate = value;
                OnPropertyChanged("FrameRate");
            }
        }

        public string[] Genres
        {
            get { return Inner.Genres; }
            set
            {
                Inner.Genres = value;
                OnPropertyChanged("Genres");
            }
        }

        public string Homepage
        {
            get { return Inner.Homepage; }
            set
            {
                Inner.Homepage = value;
                OnPropertyChanged("Homepage");
            }
        }

        public string ImageLocation
        {
            get { return Inner.ImageLocation; }
            set
            {
                Inner.ImageLocation = value;
                OnPropertyChanged("ImageLocation");
            }
        }

        public string Income
        {
            get { return Inner.Income; }
            set
            {
                Inner.Income = value;
                OnPropertyChanged("Income");
            }
        }

        public double OnlineRating
        {
            get { return Inner.OnlineRating; }
            set
            {
                Inner.OnlineRating = value;
                OnPropertyChanged("OnlineRating");
            }
        }

        public string ProductionCode
        {
            get { return Inner.ProductionCode; }
            set
            {
                Inner.ProductionCode = value;
                OnPropertyChanged("ProductionCode");
            }
        }

        /// <summary>
        /// DateTime is a value type; the view must assign a whole new date for the change to reach
        /// the model.
        /// </summary>
        public DateTime Released
        {
            get { return Inner.Released; }
            set
            {
                Inner.Released = value;
                OnPropertyChanged("Released");
            }
        }

        /// <summary>
        /// Read-only: no setter, so this class never announces a replacement of the collection.
        /// Files are added through AddRepresentedFile, and the ObservableCollection reports those
        /// additions itself.
        /// </summary>
        public ObservableCollection<MediaFile> RepresentedFiles
        {
            get { return Inner.RepresentedFiles; }
        }

        public int Season
        {
            get { return Inner.Season; }
            set
            {
                Inner.Season = value;
                OnPropertyChanged("Season");
            }
        }

        public string SeasonId
        {
            get { return Inner.SeasonId; }
            set
            {
                Inner.SeasonId = value;
                OnPropertyChanged("SeasonId");
            }
        }

        public string SeriesId
        {
            get { return Inner.SeriesId; }
            set
            {
                Inner.SeriesId = value;
                OnPropertyChanged("SeriesId");
            }
        }

        public string[] Studios
        {
            get { return Inner.Studios; }
            set
            {
                Inner.Studios = value;
                OnPropertyChanged("Studios");
            }
        }

        public string Tagline
        {
            get { return Inner.Tagline; }
            set
            {
                Inner.Tagline = value;
                OnPropertyChanged("Tagline");
            }
        }

        /// <summary>
        /// Unlike most values, TotalFileSize and CommonFile have no matching Change flag in this
        /// class.
        /// </summary>
        public long TotalFileSize
        {
            get { return Inner.TotalFileSize; }
            set
            {
                Inner.TotalFileSize = value;
                OnPropertyChanged("TotalFileSize");
            }
        }

        public string TrailerLink
        {
            get { return Inner.TrailerLink; }
            set
            {
                Inner.TrailerLink = value;
                OnPropertyChanged("TrailerLink");
            }
        }

        /// <summary>
        /// Type takes the model's MovieType enum directly; the view needs an enum-aware binding or
        /// converter to edit it.
        /// </summary>
        public MovieType Type
        {
            get { return Inner.Type; }
            set
            {
                Inner.Type = value;
                OnPropertyChanged("Type");
            }
        }

        public string VideoCodec
        {
            get { return Inner.VideoCodec; }
            set
            {
                Inner.VideoCodec = value;
                OnPropertyChanged("VideoCodec");
            }
        }

        public string VideoFormat
        {
            get { return Inner.VideoFormat; }
            set
            {
                Inner.VideoFormat = value;
                OnPropertyChanged("VideoFormat");
            }
        }

        /// <summary>
        /// VideoLanguage takes the model's MediaLanguage type directly; this view model does no
        /// conversion of its own.
        /// </summary>
        public MediaLanguage VideoLanguage
        {
            get { return Inner.VideoLanguage; }
            set
            {
                Inner.VideoLanguage = value;
                OnPropertyChanged("VideoLanguage");
            }
        }

        /// <summary>
        /// Count of files represented by the view model.
        /// </summary>
        public int ItemCount
        {
            // This is derived from the collection's Count on each read. No setter here announces
            // "ItemCount", so a binding refreshes only if the model raises that name through the
            // forwarded handler. Example: with three files added, it reads 3; with none, it reads
            // 0.
            get { return Inner.RepresentedFiles.Count; }
        }


        /// <summary>
        /// Sets the right top corner button command.
        /// </summary>
        public InjectionCommand ApplyCommand
        {
            // Read by the view; the private setter is used only by InitShell.
            get { return applyCommand; }
            private set { applyCommand = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="MultiMediaFileRepresentation"/> represented by the view model.
        /// </summary>
        protected MultiMediaFileRepresentation Inner
        {
            // Protected so derived view models can reach the model. If Inner is replaced after
            // construction, the PropertyChanged handler stays attached to the old instance.
            // ApplyCommand reads Inner only when it runs, so it acts on the new one.
            get { return inner; }
            set { inner = value; }
        }



        /// <summary>
        /// Appends without a null or duplicate check. Adding the same MediaFile twice stores it
        /// twice and counts it twice in ItemCount.
        /// </summary>
        public void AddRepresentedFile(MediaFile file)
        {
            Inner.RepresentedFiles.Add(file);
        }

        /// <summary>
        /// Activates needed events and commands.
        /// </summary>
        public override void InitShell()
        {
            // Calling InitShell again replaces the command object; anything still holding the old
            // command keeps it.
            ApplyCommand = new InjectionCommand(x =>
            {
                // Apply runs first so the model is updated before the window goes away. If Apply
                // throws, the close request on the next line is not reached and the window stays
                // open.
                Inner.Apply();

                // Asks the controller to close the topmost window; this view model holds no
                // reference to the window itself.
                Controller.Current.RequestCloseTopLevelWindow();
            });
        }
    }
}
