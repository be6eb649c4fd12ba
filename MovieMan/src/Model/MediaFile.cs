/*
 * Holds one indexed media item and tells bound views about every change to it. Each stored
 * property setter writes its backing field and raises PropertyChanged for its own name. Some
 * setters also raise it for a derived property that depends on them: AudioStreams for
 * BestAudioStream, SeriesId for Series, and AdditionalFiles for IsMultiMediaFile. Derived
 * properties keep no state; each read works its value out again from the fields or from the disk.
 * An indexer keyed by property name and Error turn the same rules into validation messages.
 * DeepClone copies every field, gives the copy new collection instances, and keeps the Id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using FenraNix.Mvvm;
using MovieMan.Extensions;

namespace MovieMan.Model
{
   /// <summary>
   /// One indexed media item: the file on disk, its technical data and its details from the web.
   /// It is stored in the index by XmlSerializer, so every stored value is a public read/write
   /// property; values worked out from the file path are read-only and read the disk.
   /// </summary>
   public class MediaFile : INotifyPropertyChanged, IDeepClonable<MediaFile>
   {
      #region Fields

      /// <summary>
      /// Null or empty means the item has no path: the path-derived properties then return
      /// string.Empty, and IsFileMissing, IsFolderMissing and IsDriveUnavailable return true.
      /// </summary>
      private string file;
      private MovieType type;
      private string imageLocation;
      private string videoCodec;
      private string videoFormat;
      private string codecUrl;
      private string formatUrl;
      private string formatProfile;
      private int width;
      private int height;
      private double frameRate;
      private TimeSpan duration;
      private int bitrate;
      /// <summary>
      /// BestAudioStream and DeepClone enumerate this list directly, so they expect it to be
      /// non-null; the constructor starts it empty.
      /// </summary>
      private List<AudioStream> audioStreams;
      private MediaLanguage videoLanguage;
      private string filmName;
      private string alternativeName;
      private string tmdbId;
      private string popularity;
      private string tagline;
      private string certification;
      private string income;
      private string homepage;
      private string trailerLink;
      private string tmdbUrl;
      private string plot;
      private string seriesName;
      /// <summary>
      /// DeepClone copies these three arrays with Clone(), so they are expected to be non-null; the
      /// constructor starts each as an empty array.
      /// </summary>
      private string[] genres;
      private string[] studios;
      private string[] countries;
      private MovieCast cast;
      private double onlineRating;
      private double userRating;
      private DateTime released;
      private int season;
      private int episode;
      /// <summary>
      /// Being observable, adding or removing a path updates bound views without a new
      /// PropertyChanged; FavouriteCover and FavouriteFanart are positions in these two
      /// collections.
      /// </summary>
      private ObservableCollection<string> coverPaths;
      private ObservableCollection<string> fanartPaths;
      private int favouriteCover;
      private int favouriteFanart;
      /// <summary>
      /// XmlSerializer builds each item through the parameterless constructor, which draws a new
      /// Guid, and then sets Id from the stored value, so loaded items keep their stored id.
      /// </summary>
      private Guid id;
      private string seriesId;
      private string seasonId;
      private string thetvdbId;
      private string imdbId;
      private string productionCode;
      private List<string> additionalFiles;

      #endregion

      #region Constructors

      /// <summary>
      /// For XmlSerializer. Every list starts empty and no artwork is chosen.
      /// </summary>
      public MediaFile()
      {
         // Every new item gets its own id; DeepClone overwrites this value so a copy keeps the id
         // of its source.
         id = Guid.NewGuid();
         audioStreams = new List<AudioStream>();
         genres = new string[0];
         studios = new string[0];
         countries = new string[0];
         cast = new MovieCast();
         coverPaths = new ObservableCollection<string>();
         fanartPaths = new ObservableCollection<string>();
         additionalFiles = new List<string>();
         // Neither collection has an entry yet, so -1 marks that no cover or fanart is chosen.
         favouriteCover = -1;
         favouriteFanart = -1;
      }

      /// <summary>
      /// Chains to the parameterless constructor first, so all lists and the id are set up before
      /// the path is stored.
      /// </summary>
      public MediaFile(string file)
         : this()
      {
         // Writes the field rather than File, so no PropertyChanged is raised; nothing can have
         // subscribed to a new object yet.
         this.file = file;
      }

      #endregion

      public event PropertyChangedEventHandler PropertyChanged;

      /// <summary>
      /// A sample item for the designer.
      /// </summary>
      public static MediaFile Sample
      {
         get
         {
            // Builds a new object on every read, so changes made to one sample never reach the
            // next.
            var sample = new MediaFile(@"C:\Movies\Sample Movie\Sample Movie.mkv")
            {
               Type = MovieType.Cinema,
               FilmName = "Sample Movie",
               Plot = "A sample movie shown while designing the views.",
               Genres = new[] { "Drama" },
               Released = new DateTime(2010, 1, 1),
               Duration = TimeSpan.FromMinutes(100),
               Width = 1920,
               Height = 1080,
               OnlineRating = 7.5
            };
            // Adding to the plain list raises no PropertyChanged; BestAudioStream still sees the
            // stream because it is computed on each read.
            sample.AudioStreams.Add(new AudioStream { Codec = "AC-3", Format = "AC-3", Language = MediaLanguage.English, SamplingRate = 48000, Quality = AudioQuality.FiveDotOne });
            return sample;
         }
      }

      #region Stored properties

      [MediaData]
      public string File { get { return file; } set { file = value; OnPropertyChanged("File"); } }

      [MediaData]
      public MovieType Type { get { return type; } set { type = value; OnPropertyChanged("Type"); } }

      [MediaData]
      public string ImageLocation { get { return imageLocation; } set { imageLocation = value; OnPropertyChanged("ImageLocation"); } }

      /// <summary>
      /// The file's system information; setting it moves File to its path.
      /// </summary>
      [XmlIgnore]
      public FileInfo FileInfo
      {
         // A new FileInfo is created on each read, so its data reflects the disk at that moment;
         // an empty path gives null.
         get { return string.IsNullOrEmpty(file) ? null : new FileInfo(file); }
         // Goes through File so that File's change is announced too; a null FileInfo clears the
         // path.
         set { File = value == null ? null : value.FullName; OnPropertyChanged("FileInfo"); }
      }

      [MediaData]
      public string VideoCodec { get { return videoCodec; } set { videoCodec = value; OnPropertyChanged("VideoCodec"); } }

      [MediaData]
      public string VideoFormat { get { return videoFormat; } set { videoFormat = value; OnPropertyChanged("VideoFormat"); } }

      [MediaData]
      public string CodecUrl { get { return codecUrl; } set { codecUrl = value; OnPropertyChanged("CodecUrl"); } }

      [MediaData]
      public string FormatUrl { get { return formatUrl; } set { formatUrl = value; OnPropertyChanged("FormatUrl"); } }

      [MediaData]
      public string FormatProfile { get { return formatProfile; } set { formatProfile = value; OnPropertyChanged("FormatProfile"); } }

      [MediaData]
      public int Width { get { return width; } set { width = value; OnPropertyChanged("Width"); } }

      [MediaData]
      public int Height { get { return height; } set { height = value; OnPropertyChanged("Height"); } }

      [MediaData]
      public double FrameRate { get { return frameRate; } set { frameRate = value; OnPropertyChanged("FrameRate"); } }

      /// <summary>
      /// XmlSerializer cannot write a TimeSpan, so it is stored through DurationTicks.
      /// </summary>
      [MediaData]
      [XmlIgnore]
      public TimeSpan Duration { get { return duration; } set { duration = value; OnPropertyChanged("Duration"); } }

      /// <summary>
      /// Written under the element name "Duration" as a tick count, for example 100 minutes is
      /// 6,000 seconds × 10,000,000 ticks = 60,000,000,000. Its setter writes the field without
      /// raising PropertyChanged.
      /// </summary>
      [XmlElement("Duration")]
      [EditorBrowsable(EditorBrowsableState.Never)]
      public long DurationTicks { get { return duration.Ticks; } set { duration = new TimeSpan(value); } }

      [MediaData]
      public int Bitrate { get { return bitrate; } set { bitrate = value; OnPropertyChanged("Bitrate"); } }

      /// <summary>
      /// BestAudioStream is chosen from this list, so replacing the list also announces that
      /// derived value.
      /// </summary>
      [MediaData(typeof(AudioStream))]
      public List<AudioStream> AudioStreams { get { return audioStreams; } set { audioStreams = value; OnPropertyChanged("AudioStreams"); OnPropertyChanged("BestAudioStream"); } }

      [MediaData]
      public MediaLanguage VideoLanguage { get { return videoLanguage; } set { videoLanguage = value; OnPropertyChanged("VideoLanguage"); } }

      [MediaData]
      public string FilmName { get { return filmName; } set { filmName = value; OnPropertyChanged("FilmName"); } }

      [MediaData]
      public string AlternativeName { get { return alternativeName; } set { alternativeName = value; OnPropertyChanged("AlternativeName"); } }

      [MediaData]
      public string TmdbId { get { return tmdbId; } set { tmdbId = value; OnPropertyChanged("TmdbId"); } }

      [MediaData]
      public string Popularity { get { return popularity; } set { popularity = value; OnPropertyChanged("Popularity"); } }

      [MediaData]
      public string Tagline { get { return tagline; } set { tagline = value; OnPropertyChanged("Tagline"); } }

      [MediaData]
      public string Certification { get { return certification; } set { certification = value; OnPropertyChanged("Certification"); } }

      [MediaData]
      public string Income { get { return income; } set { income = value; OnPropertyChanged("Income"); } }

      [MediaData]
      public string Homepage { get { return homepage; } set { homepage = value; OnPropertyChanged("Homepage"); } }

      [MediaData]
      public string TrailerLink { get { return trailerLink; } set { trailerLink = value; OnPropertyChanged("TrailerLink"); } }

      [MediaData]
      public string TmdbUrl { get { return tmdbUrl; } set { tmdbUrl = value; OnPropertyChanged("TmdbUrl"); } }

      [MediaData]
      public string Plot { get { return plot; } set { plot = value; OnPropertyChanged("Plot"); } }

      [MediaData]
      public string SeriesName { get { return seriesName; } set { seriesName = value; OnPropertyChanged("SeriesName"); } }

      /// <summary>
      /// With typeof(string) as its inner type, MediaDataProvider lists the property as the single
      /// target "Genres" instead of looking into string's properties; Studios and Countries work
      /// the same way.
      /// </summary>
      [MediaData(typeof(string))]
      public string[] Genres { get { return genres; } set { genres = value; OnPropertyChanged("Genres"); } }

      [MediaData(typeof(string))]
      public string[] Studios { get { return studios; } set { studios = value; OnPropertyChanged("Studios"); } }

      [MediaData(typeof(string))]
      public string[] Countries { get { return countries; } set { countries = value; OnPropertyChanged("Countries"); } }

      /// <summary>
      /// MovieCast's own [MediaData] properties are offered to playlists as "Cast.&lt;name&gt;"; if
      /// it has none, the target is just "Cast".
      /// </summary>
      [MediaData(typeof(MovieCast), false)]
      public MovieCast Cast { get { return cast; } set { cast = value; OnPropertyChanged("Cast"); } }

      [MediaData]
      public double OnlineRating { get { return onlineRating; } set { onlineRating = value; OnPropertyChanged("OnlineRating"); } }

      [MediaData]
      public double UserRating { get { return userRating; } set { userRating = value; OnPropertyChanged("UserRating"); } }

      [MediaData]
      public DateTime Released { get { return released; } set { released = value; OnPropertyChanged("Released"); } }

      [MediaData]
      public int Season { get { return season; } set { season = value; OnPropertyChanged("Season"); } }

      [MediaData]
      public int Episode { get { return episode; } set { episode = value; OnPropertyChanged("Episode"); } }

      /// <summary>
      /// This property has no [MediaData], so MediaDataProvider does not offer it as a playlist
      /// criterion; the same holds for FanartPaths and the two favourite indexes.
      /// </summary>
      public ObservableCollection<string> CoverPaths { get { return coverPaths; } set { coverPaths = value; OnPropertyChanged("CoverPaths"); } }

      public ObservableCollection<string> FanartPaths { get { return fanartPaths; } set { fanartPaths = value; OnPropertyChanged("FanartPaths"); } }

      /// <summary>
      /// Index into CoverPaths; -1 means none is chosen.
      /// </summary>
      public int FavouriteCover { get { return favouriteCover; } set { favouriteCover = value; OnPropertyChanged("FavouriteCover"); } }

      /// <summary>
      /// Index into FanartPaths; -1 means none is chosen.
      /// </summary>
      public int FavouriteFanart { get { return favouriteFanart; } set { favouriteFanart = value; OnPropertyChanged("FavouriteFanart"); } }

      [MediaData]
      public Guid Id { get { return id; } set { id = value; OnPropertyChanged("Id"); } }

      /// <summary>
      /// Series is looked up from this item through SeriesHelper, so a new SeriesId announces
      /// Series as well.
      /// </summary>
      [MediaData]
      public string SeriesId { get { return seriesId; } set { seriesId = value; OnPropertyChanged("SeriesId"); OnPropertyChanged("Series"); } }

      [MediaData]
      public string SeasonId { get { return seasonId; } set { seasonId = value; OnPropertyChanged("SeasonId"); } }

      [MediaData]
      public string ThetvdbId { get { return thetvdbId; } set { thetvdbId = value; OnPropertyChanged("ThetvdbId"); } }

      [MediaData]
      public string ImdbId { get { return imdbId; } set { imdbId = value; OnPropertyChanged("ImdbId"); } }

      [MediaData]
      public string ProductionCode { get { return productionCode; } set { productionCode = value; OnPropertyChanged("ProductionCode"); } }

      /// <summary>
      /// The other parts of a multi-part item, such as the VOB files of a DVD folder.
      /// </summary>
      public List<string> AdditionalFiles { get { return additionalFiles; } set { additionalFiles = value; OnPropertyChanged("AdditionalFiles"); OnPropertyChanged("IsMultiMediaFile"); } }

      #endregion

      #region Derived properties

      /// <summary>
      /// A height of 0 gives 0 rather than a division by zero; 1920×1080 gives 1.777….
      /// </summary>
      public double AspectRatio { get { return Height == 0 ? 0 : (double)Width / Height; } }

      /// <summary>
      /// For example "1920x1080"; an item without technical data gives "0x0".
      /// </summary>
      public string Resolution { get { return string.Format("{0}x{1}", Width, Height); } }

      /// <summary>
      /// The extension without its dot, for example "mkv".
      /// </summary>
      public string FileExtension { get { return string.IsNullOrEmpty(file) ? string.Empty : Path.GetExtension(file).TrimStart('.'); } }

      /// <summary>
      /// The last folder of the path, for example "Sample Movie" for the sample item; it is empty
      /// when the path is empty.
      /// </summary>
      public string FileFolderName { get { return Path.GetFileName(FileFolderPath); } }

      public string FileFolderPath { get { return string.IsNullOrEmpty(file) ? string.Empty : Path.GetDirectoryName(file); } }

      public string FileName { get { return string.IsNullOrEmpty(file) ? string.Empty : Path.GetFileNameWithoutExtension(file); } }

      public string FileNameExtension { get { return string.IsNullOrEmpty(file) ? string.Empty : Path.GetFileName(file); } }

      /// <summary>
      /// The size of the file and its additional files in bytes; -1 when the file is missing.
      /// </summary>
      public long FileSize
      {
         get
         {
            // -1 lets callers tell a missing file apart from an empty file of length 0.
            if (IsFileMissing)
            {
               return -1;
            }

            // Parts listed in AdditionalFiles that no longer exist are skipped, so the sum covers
            // only the parts still on disk.
            return new FileInfo(file).Length
               + AdditionalFiles.Where(System.IO.File.Exists).Sum(x => new FileInfo(x).Length);
         }
      }

      public bool IsFileMissing { get { return string.IsNullOrEmpty(file) || !System.IO.File.Exists(file); } }

      public bool IsFolderMissing { get { return string.IsNullOrEmpty(file) || !Directory.Exists(FileFolderPath); } }

      /// <summary>
      /// GetFullPath resolves a relative path against the current directory, and GetPathRoot
      /// reduces it to the drive root, such as "C:\"; a root that does not exist marks the drive as
      /// unavailable.
      /// </summary>
      public bool IsDriveUnavailable { get { return string.IsNullOrEmpty(file) || !Directory.Exists(Path.GetPathRoot(Path.GetFullPath(file))); } }

      public Series Series { get { return SeriesHelper.Instance.GetSeries(this); } }

      /// <summary>
      /// The PCM stream first, then the one with the best speaker setup.
      /// </summary>
      public AudioStream BestAudioStream
      {
         get
         {
            // A bool sorts true first when ordered descending, so any PCM stream, found by codec
            // or by format, beats every non-PCM one. Ties then go to the higher Quality value, and
            // full ties keep list order. An empty list gives null.
            return AudioStreams
               .OrderByDescending(x => IsPcm(x.Codec) || IsPcm(x.Format))
               .ThenByDescending(x => x.Quality)
               .FirstOrDefault();
         }
      }

      /// <summary>
      /// Null-checked, unlike FileSize, so it answers false when AdditionalFiles is null.
      /// </summary>
      public bool IsMultiMediaFile { get { return AdditionalFiles != null && AdditionalFiles.Count > 0; } }

      #endregion

      #region IDataErrorInfo support

      /// <summary>
      /// The validation error of one property, or string.Empty.
      /// </summary>
      public string this[string columnName]
      {
         get
         {
            // Only the five names below are checked; any other name has no rule and gives
            // string.Empty.
            switch (columnName)
            {
               case "File":
                  return string.IsNullOrWhiteSpace(File) ? "The file path must not be empty." : string.Empty;
               case "OnlineRating":
                  // Both ends are allowed, so 0 and 10 pass and 10.5 gives the message.
                  return OnlineRating < 0 || OnlineRating > 10 ? "The rating must lie between 0 and 10." : string.Empty;
               case "UserRating":
                  return UserRating < 0 || UserRating > 10 ? "The rating must lie between 0 and 10." : string.Empty;
               case "Season":
                  return Season < 0 ? "The season must not be negative." : string.Empty;
               case "Episode":
                  return Episode < 0 ? "The episode must not be negative." : string.Empty;
               default:
                  return string.Empty;
            }
         }
      }

      /// <summary>
      /// All validation errors, one a line, or string.Empty.
      /// </summary>
      public string Error
      {
         get
         {
            // Joins the messages of the five checked names and leaves out the empty ones. For
            // example, an empty File together with Season -1 gives two lines, and a valid item
            // gives string.Empty.
            return string.Join(Environment.NewLine,
               new[] { "File", "OnlineRating", "UserRating", "Season", "Episode" }.Select(x => this[x]).Where(x => x.Length > 0));
         }
      }

      #endregion

      /// <summary>
      /// The initializer sets private fields directly, so the copy raises no PropertyChanged. Its
      /// constructor draws a new Guid, which is then replaced by the source's id. Arrays, lists and
      /// observable collections become new instances, while the strings inside them are shared
      /// because they are immutable. Audio streams and the cast are copied through their own
      /// DeepClone.
      /// </summary>
      public MediaFile DeepClone()
      {
         return new MediaFile(file)
         {
            id = id,
            type = type,
            imageLocation = imageLocation,
            videoCodec = videoCodec,
            videoFormat = videoFormat,
            codecUrl = codecUrl,
            formatUrl = formatUrl,
            formatProfile = formatProfile,
            width = width,
            height = height,
            frameRate = frameRate,
            duration = duration,
            bitrate = bitrate,
            audioStreams = audioStreams.Select(x => x.DeepClone()).ToList(),
            videoLanguage = videoLanguage,
            filmName = filmName,
            alternativeName = alternativeName,
            tmdbId = tmdbId,
            popularity = popularity,
            tagline = tagline,
            certification = certification,
            income = income,
            homepage = homepage,
            trailerLink = trailerLink,
            tmdbUrl = tmdbUrl,
            plot = plot,
            seriesName = seriesName,
            genres = (string[])genres.Clone(),
            studios = (string[])studios.Clone(),
            countries = (string[])countries.Clone(),
            cast = cast.DeepClone(),
            onlineRating = onlineRating,
            userRating = userRating,
            released = released,
            season = season,
            episode = episode,
            coverPaths = new ObservableCollection<string>(coverPaths),
            fanartPaths = new ObservableCollection<string>(fanartPaths),
            favouriteCover = favouriteCover,
            favouriteFanart = favouriteFanart,
            seriesId = seriesId,
            seasonId = seasonId,
            thetvdbId = thetvdbId,
            imdbId = imdbId,
            productionCode = productionCode,
            additionalFiles = additionalFiles.DeepClone()
         };
      }

      /// <summary>
      /// Falls back to the file name without its extension when no film name is set; with neither,
      /// it gives string.Empty.
      /// </summary>
      public override string ToString()
      {
         return string.IsNullOrEmpty(FilmName) ? FileName : FilmName;
      }

      /// <summary>
      /// Does nothing when no handler is attached, and runs handlers on the thread that set the
      /// property.
      /// </summary>
      protected virtual void OnPropertyChanged(string propertyName)
      {
         PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
      }

      private static bool IsPcm(string codec)
      {
         // A case-insensitive substring test, so "PCM", "pcm" and "LPCM" all match; a null codec
         // or format counts as not PCM.
         return codec != null && codec.IndexOf("PCM", StringComparison.OrdinalIgnoreCase) >= 0;
      }
   }
}
