using FenraNix.Mvvm;
using FenraNix.Collections;
using MovieMan.Extensions;
using MovieMan.Model;
using MovieMan.Settings;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;

namespace MovieMan.ViewModel
{
    /// <summary>
    /// Exposes a MediaFile for binding and passes validation and equality through to it.
    /// </summary>
    public class MediaFileViewModel : ViewModelBase, IDataErrorInfo, IWrapper<MediaFile>, IEditable
    {
        // Fields
        private MediaFile _Inner;
        /// <summary>
        /// Deep copy taken by BeginEdit; EndEdit(true) copies its values back into Inner. A Move
        /// sets its File too, as the file has really moved.
        /// </summary>
        protected MediaFile revertChangesClone;

        /// <summary>
        /// Created in InitShell, which the constructor calls, so it is set as soon as construction
        /// finishes.
        /// </summary>
        private InjectionCommand _RemoveCommand;

        /// <summary>
        /// Default ctor
        /// </summary>
        public MediaFileViewModel(MediaFile source)
        {
            // Check source
            if(source == null)
            {
                // Fails early because every member reads Inner without a null check.
                throw new ArgumentException("Source is null", "source");
            }

            // Set new model
            this.Inner = source;

            // Add event handler
            this.Inner.PropertyChanged += (s, a) => this.OnPropertyChanged(a.PropertyName);

            // Initialize shell
            this.InitShell();
        }

        #region Properties
        /// <summary>
        /// Gets the movie wrapped by the view model.
        /// </summary>
        public MediaFile Inner { get { return _Inner; } private set { _Inner = value; } }

        #region IMediaFile
        /// <summary>
        /// Gets or sets the complete file path
        /// </summary>
        public string File
        {
            // The path setter also raises every property derived from the path, because the model
            // computes those from File.
            get { return this.Inner.File; }
            set
            {
                // Written to the model first so the notifications that follow read the new path.
                this.Inner.File = value;
                this.OnPropertyChanged("File");
                this.OnPropertyChanged("FileInfo");
                this.OnPropertyChanged("FileExtension");
                this.OnPropertyChanged("FileFolderName");
                this.OnPropertyChanged("FileFolderPath");
                this.OnPropertyChanged("FileName");
                this.OnPropertyChanged("FileNameExtension");
                this.OnPropertyChanged("FileSize");
                this.OnPropertyChanged("IsFileMissing");
                this.OnPropertyChanged("IsFolderMissing");
                this.OnPropertyChanged("IsDriveUnavailable");
                // Error is raised as well, because changing the path can change the validation
                // result.
                this.OnPropertyChanged("Error");
            }
        }

        /// <summary>
        /// Gets or sets the type of the movie
        /// </summary>
        public MovieType Type
        {
            get { return this.Inner.Type; }
            set
            {
                this.Inner.Type = value;
                this.OnPropertyChanged("Type");
            }
        }

        /// <summary>
        /// Gets or set the picture of the movie
        /// </summary>
        public string ImageLocation
        {
            get { return this.Inner.ImageLocation; }
            set
            {
                this.Inner.ImageLocation = value;
                this.OnPropertyChanged("ImageLocation");
                // Error is raised because validation depends on the image location.
                this.OnPropertyChanged("Error");
            }
        }

        /// <summary>
        /// Gets or sets the file information.
        /// </summary>
        public FileInfo FileInfo
        {
            get { return this.Inner.FileInfo; }
            set
            {
                this.Inner.FileInfo = value;
                this.OnPropertyChanged("FileInfo");
            }
        }

        /// <summary>
        /// Gets or set the video codec.
        /// </summary>
        public string VideoCodec
        {
            get { return this.Inner.VideoCodec; }
            set
            {
                this.Inner.VideoCodec = value;
                this.OnPropertyChanged("VideoCodec");
            }
        }

        /// <summary>
        /// Gets or sets the video format.
        /// </summary>
        public string VideoFormat
        {
            get { return this.Inner.VideoFormat; }
            set
            {
                this.Inner.VideoFormat = value;
                this.OnPropertyChanged("VideoFormat");
            }
        }

        /// <summary>
        /// Gets or sets the URL of the online codec infos.
        /// </summary>
        public string CodecUrl
        {
            get { return this.Inner.CodecUrl; }
            set
            {
                this.Inner.CodecUrl = value;
                this.OnPropertyChanged("CodecUrl");
            }
        }

        /// <summary>
        /// Gets or sets the URL of the online video format infos.
        /// </summary>
        public string FormatUrl
        {
            get { return this.Inner.FormatUrl; }
            set
            {
                this.Inner.FormatUrl = value;
                this.OnPropertyChanged("FormatUrl");
            }
        }

        /// <summary>
        /// Gets or sets the format profile.
        /// </summary>
        public string FormatProfile
        {
            get { return this.Inner.FormatProfile; }
            set
            {
                this.Inner.FormatProfile = value;
                this.OnPropertyChanged("FormatProfile");
            }
        }

        /// <summary>
        /// Gets or sets the width of the movie
        /// </summary>
        public int Width
        {
            get { return this.Inner.Width; }
            set
            {
                this.Inner.Width = value;
                this.OnPropertyChanged("Width");
            }
        }

        /// <summary>
        /// Gets or sets the height of the movie
        /// </summary>
        public int Height
        {
            get { return this.Inner.Height; }
            set
            {
                this.Inner.Height = value;
                this.OnPropertyChanged("Height");
            }
        }

        /// <summary>
        /// Gets or sets the aspect ratio of the video
        /// </summary>
        public double AspectRatio
        {
            // Read only; Width and Height do not raise AspectRatio, so bindings get it through the
            // model's own notifications.
            get { return this.Inner.AspectRatio; }
        }

        /// <summary>
        /// Gets the resolution belonging to <seealso cref="Width"/> and <seealso cref="Height"/>
        /// </summary>
        public string Resolution
        {
            // Read only; it is passed on the same way as AspectRatio.
            get { return this.Inner.Resolution; }
        }

        /// <summary>
        /// Gets or sets the frame rate of the video per second
        /// </summary>
        public double FrameRate
        {
            get { return this.Inner.FrameRate; }
            set
            {
                this.Inner.FrameRate = value;
                this.OnPropertyChanged("FrameRate");
            }
        }

        /// <summary>
        /// Gets or sets the duration of the movie
        /// </summary>
        public TimeSpan Duration
        {
            get { return this.Inner.Duration; }
            set
            {
                this.Inner.Duration = value;
                this.OnPropertyChanged("Duration");
            }
        }

        /// <summary>
        /// Gets or sets the bitrate of the video
        /// </summary>
        public int Bitrate
        {
            get { return this.Inner.Bitrate; }
            set
            {
                this.Inner.Bitrate = value;
                this.OnPropertyChanged("Bitrate");
            }
        }

        /// <summary>
        /// Gets or sets the audio streams inside this file.
        /// </summary>
        public System.Collections.Generic.List<AudioStream> AudioStreams
        {
            get { return this.Inner.AudioStreams; }
            set
            {
                this.Inner.AudioStreams = value;
                this.OnPropertyChanged("AudioStreams");
            }
        }

        /// <summary>
        /// Gets or sets the language of the video
        /// </summary>
        public MediaLanguage VideoLanguage
        {
            get { return this.Inner.VideoLanguage; }
            set
            {
                this.Inner.VideoLanguage = value;
                this.OnPropertyChanged("VideoLanguage");
            }
        }
        #endregion



        /// <summary>
        /// Gets the extension of the file
        /// </summary>
        public string FileExtension { get { return this.Inner.FileExtension; } }

        /// <summary>
        /// Gets the name of the folder containing the file
        /// </summary>
        public string FileFolderName { get { return this.Inner.FileFolderName; } }

        /// <summary>
        /// Gets the folder containing the file
        /// </summary>
        public string FileFolderPath { get { return this.Inner.FileFolderPath; } }

        /// <summary>
        /// Gets the name of the file
        /// </summary>
        public string FileName { get { return this.Inner.FileName; } }

        /// <summary>
        /// Gets the name of the file including extension
        /// </summary>
        public string FileNameExtension { get { return this.Inner.FileNameExtension; } }

        /// <summary>
        /// Gets the size of the file
        /// </summary>
        public long FileSize { get { return this.Inner.FileSize; } }

        /// <summary>
        /// Gets a value indicating whether the file does not exist.
        /// </summary>
        public bool IsFileMissing { get { return this.Inner.IsFileMissing; } }

        /// <summary>
        /// Gets a value indicating whether the parent folder does not exist.
        /// </summary>
        public bool IsFolderMissing { get { return this.Inner.IsFolderMissing; } }

        /// <summary>
        /// Gets a value indicating whether the drive is ready or not.
        /// </summary>
        public bool IsDriveUnavailable { get { return this.Inner.IsDriveUnavailable; } }

        #region IFilm
        /// <summary>
        /// Gets or sets the name of the movie
        /// </summary>
        public string FilmName
        {
            get { return this.Inner.FilmName; }
            set
            {
                this.Inner.FilmName = value;
                this.OnPropertyChanged("FilmName");
            }
        }

        /// <summary>
        /// Gets or sets the alternative name of the movie
        /// </summary>
        public string AlternativeName
        {
            get { return this.Inner.AlternativeName; }
            set
            {
                this.Inner.AlternativeName = value;
                this.OnPropertyChanged("AlternativeName");
            }
        }

        /// <summary>
        /// Gets or sets the TMDb Id of the movie
        /// </summary>
        public string TmdbId
        {
            get { return this.Inner.TmdbId; }
            set
            {
                this.Inner.TmdbId = value;
                this.OnPropertyChanged("TmdbId");
            }
        }

        /// <summary>
        /// Gets the popularity of the movie on TMDb
        /// </summary>
        public string Popularity
        {
            get { return this.Inner.Popularity; }
            set
            {
                this.Inner.Popularity = value;
                this.OnPropertyChanged("Popularity");
            }
        }

        /// <summary>
        /// Gets or sets the tagline of the movie
        /// </summary>
        public string Tagline
        {
            get { return this.Inner.Tagline; }
            set
            {
                this.Inner.Tagline = value;
                this.OnPropertyChanged("Tagline");
            }
        }

        /// <summary>
        /// Gets or sets the certification of the movie
        /// </summary>
        public string Certification
        {
            get { return this.Inner.Certification; }
            set
            {
                this.Inner.Certification = value;
                this.OnPropertyChanged("Certification");
            }
        }

        /// <summary>
        /// Gets or sets the amount of money made by the distribution of the movie
        /// </summary>
        public string Income
        {
            get { return this.Inner.Income; }
            set
            {
                this.Inner.Income = value;
                this.OnPropertyChanged("Income");
            }
        }

        /// <summary>
        /// Gets or Sets the homepage of the movie
        /// </summary>
        public string Homepage
        {
            get { return this.Inner.Homepage; }
            set
            {
                this.Inner.Homepage = value;
                this.OnPropertyChanged("Homepage");
            }
        }

        /// <summary>
        /// Gets or sets the trailer link of the movie
        /// </summary>
        public string TrailerLink
        {
            get { return this.Inner.TrailerLink; }
            set
            {
                this.Inner.TrailerLink = value;
                this.OnPropertyChanged("TrailerLink");
            }
        }

        /// <summary>
        /// Gets or sets all genres of the movie
        /// </summary>
        public string[] Genres
        {
            get { return this.Inner.Genres; }
            set
            {
                this.Inner.Genres = value;
                this.OnPropertyChanged("Genres");
            }
        }

        /// <summary>
        /// Gets or sets all studios contributed to this movie
        /// </summary>
        public string[] Studios
        {
            get { return this.Inner.Studios; }
            set
            {
                this.Inner.Studios = value;
                this.OnPropertyChanged("Studios");
            }
        }

        /// <summary>
        /// Gets or sets all countries contributed to this movie
        /// </summary>
        public string[] Countries
        {
            get { return this.Inner.Countries; }
            set
            {
                this.Inner.Countries = value;
                this.OnPropertyChanged("Countries");
            }
        }

        /// <summary>
        /// Gets or sets the actors and the crew of the movie
        /// </summary>
        public MovieCast Cast
        {
            get { return this.Inner.Cast; }
            set
            {
                this.Inner.Cast = value;
                this.OnPropertyChanged("Cast");
            }
        }

        /// <summary>
        /// Gets or sets the plot of the movie
        /// </summary>
        public string Plot
        {
            get { return this.Inner.Plot; }
            set
            {
                this.Inner.Plot = value;
                this.OnPropertyChanged("Plot");
            }
        }

        /// <summary>
        /// Gets or sets the online user rating of this movie
        /// </summary>
        public double OnlineRating
        {
            get { return this.Inner.OnlineRating; }
            set
            {
                this.Inner.OnlineRating = value;
                this.OnPropertyChanged("OnlineRating");
            }
        }

        /// <summary>
        /// Gets or sets the user rating of this movie
        /// </summary>
        public double UserRating
        {
            get { return this.Inner.UserRating; }
            set
            {
                this.Inner.UserRating = value;
                this.OnPropertyChanged("UserRating");
            }
        }

        /// <summary>
        /// Gets or sets the URL to the movie info on TMDb
        /// </summary>
        public string TmdbUrl
        {
            get { return this.Inner.TmdbUrl; }
            set
            {
                this.Inner.TmdbUrl = value;
                this.OnPropertyChanged("TmdbUrl");
            }
        }

        /// <summary>
        /// Gets or sets the released date of the movie
        /// </summary>
        public DateTime Released
        {
            get { return this.Inner.Released; }
            set
            {
                this.Inner.Released = value;
                this.OnPropertyChanged("Released");
            }
        }

        /// <summary>
        /// Gets or sets the the name of the series
        /// </summary>
        public string SeriesName
        {
            get { return this.Inner.SeriesName; }
            set
            {
                this.Inner.SeriesName = value;
                this.OnPropertyChanged("SeriesName");
            }
        }

        /// <summary>
        /// Gets or sets the season of the series
        /// </summary>
        public int Season
        {
            get { return this.Inner.Season; }
            set
            {
                this.Inner.Season = value;
                this.OnPropertyChanged("Season");
            }
        }

        /// <summary>
        /// Gets or sets the episode of the series
        /// </summary>
        public int Episode
        {
            get { return this.Inner.Episode; }
            set
            {
                this.Inner.Episode = value;
                this.OnPropertyChanged("Episode");
            }
        }

        /// <summary>
        /// Gets or sets cover path
        /// </summary>
        public ObservableCollection<string> CoverPaths
        {
            get { return this.Inner.CoverPaths; }
            set
            {
                this.Inner.CoverPaths = value;
                this.OnPropertyChanged("CoverPaths");
            }
        }

        /// <summary>
        /// Gets or sets the index of the favourite cover.
        /// </summary>
        public int FavouriteCover
        {
            get { return this.Inner.FavouriteCover; }
            set
            {
                this.Inner.FavouriteCover = value;
                this.OnPropertyChanged("FavouriteCover");
                this.OnPropertyChanged("FavouriteCoverPath");
                // Setting the index also raises FavouriteCoverPath and Error, which both depend on
                // it.
                this.OnPropertyChanged("Error");
            }
        }

        /// <summary>
        /// Gets or sets fanart path
        /// </summary>
        public ObservableCollection<string> FanartPaths
        {
            get { return this.Inner.FanartPaths; }
            set
            {
                this.Inner.FanartPaths = value;
                this.OnPropertyChanged("FanartPaths");
            }
        }

        /// <summary>
        /// Gets or sets the index of the favourite fanart.
        /// </summary>
        public int FavouriteFanart
        {
            get { return this.Inner.FavouriteFanart; }
            set
            {
                this.Inner.FavouriteFanart = value;
                this.OnPropertyChanged("FavouriteFanart");
                this.OnPropertyChanged("FavouriteFanartPath");
                // Setting the index also raises FavouriteFanartPath and Error, which both depend
                // on it.
                this.OnPropertyChanged("Error");
            }
        }
        #endregion

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        public Guid Id
        {
            get { return this.Inner.Id; }
            set
            {
                this.Inner.Id = value;
                this.OnPropertyChanged("Id");
            }
        }

        /// <summary>
        /// Gets the last error message.
        /// </summary>
        public string Error { get { return this.Inner.Error; } }

        /// <summary>
        /// Gets the series according to <see cref="SeriesId"/>
        /// </summary>
        public SeriesViewModel Series
        {
            // The model stores the series id as a string; the view model is looked up in the cache
            // by its integer value.
            get
            {
                int key;

                // Check if the id is a valid number
                if (!int.TryParse(this.Inner.SeriesId, out key))
                {
                    // Null, empty or non-numeric ids give no series instead of throwing.
                    return null;
                }

                // Lookup is by parsed number: for example an id "42" reads entry 42 of the cache.
                return SeriesViewModelCache.Current[key];
            }
            // A null value throws NullReferenceException here, so clearing the series goes through
            // SeriesId instead.
            set
            {
                // Stored as text, which keeps SeriesId and Series consistent with each other.
                this.Inner.SeriesId = value.Id.ToString();
                this.OnPropertyChanged("Series");
                this.OnPropertyChanged("SeriesId");
            }
        }

        /// <summary>
        /// Gets or sets the series id according to <see cref="Series"/>
        /// </summary>
        public string SeriesId
        {
            // Setting the id also raises Series, because Series is worked out from it.
            get { return this.Inner.SeriesId; }
            set
            {
                this.Inner.SeriesId = value;
                this.OnPropertyChanged("SeriesId");
                this.OnPropertyChanged("Series");
            }
        }

        #region ViewSupport
        /// <summary>
        /// Gets the best audio stream. Prefering first PCM then most channels.
        /// </summary>
        public AudioStream BestAudioStream { get { return this.Inner.BestAudioStream; } }

        /// <summary>
        /// Gets path to the favourite cover
        /// </summary>
        public string FavouriteCoverPath
        {
            get
            {
                string res;

                // An index of -1 means no favourite cover has been chosen.
                if (this.FavouriteCover == -1)
                {
                    // Use the series poster for series episodes if available, otherwise the substitute image
                    if (this.Type == MovieType.Series && this.Series != null && System.IO.File.Exists(this.Series.PosterPath))
                    {
                        // An episode falls back to its series poster only if the poster file
                        // exists on disk.
                        res = this.Series.PosterPath;
                    }
                    else
                    {
                        // The other flag value is passed for fanart, so covers and fanart get
                        // different substitute images.
                        res = ProgramSettings.Current.GetSubstituteImage(DefaultImageKind.Detail, true);
                    }
                }
                else
                {
                    // Any index other than -1 is used as given, so an index outside CoverPaths
                    // throws.
                    res = this.CoverPaths[this.FavouriteCover];
                }

                return res;
            }
        }

        /// <summary>
        /// Gets path to the favourite fanart
        /// </summary>
        public string FavouriteFanartPath
        {
            get
            {
                // Same -1 rule as covers, but without a series fallback.
                return this.FavouriteFanart == -1
                    ? ProgramSettings.Current.GetSubstituteImage(DefaultImageKind.Detail, false)
                    : this.FanartPaths[this.FavouriteFanart];
            }
        }
        /// <summary>
        /// Gets the displayed value telling the name
        /// </summary>
        public string DescribingName
        {
            get
            {
                // Series numbers are padded to two digits, for example season 1, episode 5 gives
                // "S01E05: name"; values of 100 or more keep all their digits.
                return this.Type == MovieType.Series
                    ? string.Format("S{0:00}E{1:00}: {2}", this.Season, this.Episode, this.FilmName)
                    : this.FilmName;
            }
        }

        /// <summary>
        /// Gets the displayed value telling the name with series preceding the episode.
        /// </summary>
        public string ExtendedDescribingName
        {
            get
            {
                // Same as DescribingName with the series name in front, for example "Show S02E10:
                // name".
                return this.Type == MovieType.Series
                    ? string.Format("{0} S{1:00}E{2:00}: {3}", this.SeriesName, this.Season, this.Episode, this.FilmName)
                    : this.FilmName;
            }
        }

        /// <summary>
        /// TellingResolution
        /// </summary>
        public string TellingResolution
        {
            // Sorts by width with tolerance; the order matters, because the first matching bucket
            // wins.
            get
            {
                string res;
                // Widths close to 1920 give "1080p" whatever the height.
                if (Misc.InRangeTenPx(this.Width, 1920))
                {
                    res = "1080p";
                }
                else if (Misc.InRange(this.Width, 1280 - 10, 1280 + 10))
                {
                    res = "720p";
                }
                else if (Misc.InRange(this.Width, 2048 - 10, 2048 + 10))
                {
                    res = "2k";
                }
                else if (Misc.InRangeTenPx(this.Width, 4096))
                {
                    res = "4k";
                }
                else if (Misc.InRangeTenPx(this.Width, 720) && (Misc.InRangeTenPx(this.Height, 540) || Misc.InRangeTenPx(this.Height, 405)))
                {
                    res = "PAL (DVD)";
                }
                else if (Misc.InRangeTenPx(this.Width, 704))
                {
                    // NTSC is decided by width alone.
                    res = "NTSC (DVD)";
                }
                else
                {
                    // Any width outside these buckets shows the model's plain resolution text.
                    res = this.Resolution;
                }

                return res;
            }
        }
        #endregion

        /// <summary>
        /// Removes the mediafile from the library
        /// </summary>
        public InjectionCommand RemoveCommand { get { return _RemoveCommand; } private set { _RemoveCommand = value; } }

        #region IDataErrorInfo
        /// <summary>
        /// Gets a value indicating whether this instance has errors.
        /// </summary>
        public bool HasErrors { get { return this.Inner.Error != string.Empty; } }

        /// <summary>
        /// Gets the <see cref="System.String"/> with the specified column name.
        /// </summary>
        public string this[string columnName] { get { return this.Inner[columnName]; } }
        #endregion
        #endregion

        #region Methods

        #region IWrapper
        /// <summary>
        /// Checks whether the inner object equals the passed MediaFile.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool IsWrapping(MediaFile item)
        {
            // Matching is done on the model, so the wrapper collection can pair this view model
            // with its MediaFile.
            return this.Inner.Equals(item);
        }
        #endregion

        /// <summary>
        /// Initialize the shell: Everything which should be done NOT in constructor
        /// </summary>
        public override void InitShell()
        {
            // Hands the model, not this view model, to the index command.
            this.RemoveCommand = new InjectionCommand(x => Controller.Current.IndexViewModel.RemoveMediaFileCommand.Execute(this.Inner));
        }

        #region override

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            // Equality uses Id alone, matching GetHashCode, so two wrappers of media files with
            // the same Id count as equal.
            if (!(obj is MediaFileViewModel))
            {
                return false;
            }

            MediaFileViewModel other = obj as MediaFileViewModel;

            return this.Id == other.Id;
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
        /// </returns>
        public override int GetHashCode()
        {
            // Must stay consistent with Equals; changing Id while the object is in a hashed
            // collection would make it impossible to find there.
            return this.Id.GetHashCode();
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return this.FilmName + "  " + this.Id;
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Ends the edit.
        /// </summary>
        /// <param name="revertChanges">if set to <c>true</c> [revert changes].</param>
        public void EndEdit(bool revertChanges)
        {
            if (revertChanges)
            {
                // Copies the values of the clone taken in BeginEdit back into the model, so the
                // index keeps its own object and the model passes each change on. FileInfo is left
                // out, as it would only set File again as a full path.
                foreach (PropertyInfo pi in typeof(MediaFile).GetProperties().Where(x => x.CanWrite && x.Name != "FileInfo"))
                {
                    pi.SetValue(this.Inner, pi.GetValue(this.revertChangesClone, null), null);
                }
                // Raises every bound property by hand, also those worked out from the model.
                this.OnPropertyChanged("AlternativeName");
                this.OnPropertyChanged("AspectRatio");
                this.OnPropertyChanged("AudioStreams");
                this.OnPropertyChanged("Bitrate");
                this.OnPropertyChanged("Cast");
                this.OnPropertyChanged("Certification");
                this.OnPropertyChanged("CodecUrl");
                this.OnPropertyChanged("Countries");
                this.OnPropertyChanged("CoverPaths");
                this.OnPropertyChanged("DescribingName");
                this.OnPropertyChanged("Duration");
                this.OnPropertyChanged("Episode");
                this.OnPropertyChanged("Error");
                this.OnPropertyChanged("ExtendedDescribingName");
                this.OnPropertyChanged("FanartPaths");
                this.OnPropertyChanged("FavouriteCover");
                this.OnPropertyChanged("FavouriteCoverPath");
                this.OnPropertyChanged("FavouriteFanart");
                this.OnPropertyChanged("FavouriteFanartPath");
                this.OnPropertyChanged("File");
                this.OnPropertyChanged("FileExtension");
                this.OnPropertyChanged("FileFolderName");
                this.OnPropertyChanged("FileFolderPath");
                this.OnPropertyChanged("FileInfo");
                this.OnPropertyChanged("FileName");
                this.OnPropertyChanged("FileNameExtension");
                this.OnPropertyChanged("FileSize");
                this.OnPropertyChanged("FilmName");
                this.OnPropertyChanged("FormatProfile");
                this.OnPropertyChanged("FormatUrl");
                this.OnPropertyChanged("FrameRate");
                this.OnPropertyChanged("Genres");
                this.OnPropertyChanged("Height");
                this.OnPropertyChanged("Homepage");
                this.OnPropertyChanged("Id");
                this.OnPropertyChanged("ImageLocation");
                this.OnPropertyChanged("Income");
                this.OnPropertyChanged("IsDriveUnavailable");
                this.OnPropertyChanged("IsFileMissing");
                this.OnPropertyChanged("IsFolderMissing");
                this.OnPropertyChanged("OnlineRating");
                this.OnPropertyChanged("Plot");
                this.OnPropertyChanged("Popularity");
                this.OnPropertyChanged("Released");
                this.OnPropertyChanged("Resolution");
                this.OnPropertyChanged("Season");
                this.OnPropertyChanged("Series");
                this.OnPropertyChanged("SeriesId");
                this.OnPropertyChanged("SeriesName");
                this.OnPropertyChanged("Studios");
                this.OnPropertyChanged("Tagline");
                this.OnPropertyChanged("TellingResolution");
                this.OnPropertyChanged("TmdbId");
                this.OnPropertyChanged("TmdbUrl");
                this.OnPropertyChanged("TrailerLink");
                this.OnPropertyChanged("Type");
                this.OnPropertyChanged("UserRating");
                this.OnPropertyChanged("VideoCodec");
                this.OnPropertyChanged("VideoFormat");
                this.OnPropertyChanged("VideoLanguage");
                this.OnPropertyChanged("Width");
            }
        }

        /// <summary>
        /// Begins the edit.
        /// </summary>
        public void BeginEdit()
        {
            // Must be called before EndEdit(true); otherwise the clone field is still null or out
            // of date when it is restored.
            this.revertChangesClone = this.Inner.DeepClone();
        }
        #endregion

        /// <summary>
        /// A simple Sample for the designer
        /// </summary>
        public static MediaFileViewModel Sample = new MediaFileViewModel(MediaFile.Sample);
        #endregion
    }
}
