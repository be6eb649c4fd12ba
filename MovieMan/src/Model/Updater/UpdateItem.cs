using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using MovieMan.Model.Updater.Thetvdb;
using MovieMan.Settings;
using TMDbLib.Client;
using TMDbLib.Objects.General;
using TMDbLib.Objects.Movies;

namespace MovieMan.Model.Updater
{
	/// <summary>
	/// Item for the updater dialog
	/// </summary>
	public class UpdateItem : INotifyPropertyChanged
	{
		private bool isAnalyzeDone;
		private bool isAnalyzeEnabled;
		private bool isManualCoverSelection;
		private bool isMovieWebsearchDone;
		private bool isMovieWebsearchEnabled;
		private bool isSeriesWebsearchDone;
		private bool isSeriesWebsearchEnabled;
		private bool isBusy;
		private bool isCoverDownloadDone;
		private bool isCoverDownloadEnabled;
		private bool isUpdateFinished;
		private string status;
		private string uiActionRequired;
		private string userMovieSearchName;
		private string userSeriesSearchName;
		private string error;
		private MovieWebsearchState movieWebsearchStatus;
		private SeriesWebsearchState seriesWebsearchStatus;
		private ImageDownloadState movieImageWebsearchStatus;
		private AnalyzeState analyzeStatus;
		private NameSuggestions movieSuggestions;
		private NameSuggestions seriesSuggestions;
		private ObservableCollection<MovieWebsearchResult> movieWebsearchResults;
		private ObservableCollection<SeriesWebsearchResult> seriesWebsearchResults;
		private ThetvdbCachedSeries selectedSeries;
		private int seasonNumber;
		private int episodeNumber;
		private int suggestedEpisodeNumber;
		private int suggestedSeasonNumber;

		/// <summary>
		/// Initializes a new instance of the <see cref="UpdateItem"/> class.
		/// </summary>
		/// <param name="data">The mediafile to analyze</param>
		public UpdateItem(MediaFile data)
		{
			this.Data = data;
			// Both searches start enabled. Which one applies is decided later by the file type in
			// SeemsFinished.
			IsMovieWebsearchEnabled = true;
			IsSeriesWebsearchEnabled = true;
			IsAnalyzeDone = false;
			IsMovieWebsearchDone = false;
			IsSeriesWebsearchDone = false;
			AnalyzeStatus = AnalyzeState.Initializing;
			IsManualCoverSelection = true;
			// IsCoverDownloadEnabled is not set here, so it starts false. SeemsFinished then
			// ignores the cover step until it is enabled.
			IsCoverDownloadDone = false;
			MovieWebsearchStatus = MovieWebsearchState.Initializing;
			SeriesWebsearchStatus = SeriesWebsearchState.Initializing;
			Status = "Initialized";
			// The collections are created here, so the Count checks in the Can* properties need no
			// null test.
			ImageData = new ObservableCollection<WebImage>();
			MovieSuggestions = new NameSuggestions();
			SeriesSuggestions = new NameSuggestions();
			MovieWebsearchResults = new ObservableCollection<MovieWebsearchResult>();
			SeriesWebsearchResults = new ObservableCollection<SeriesWebsearchResult>();
			Images = new List<ImageUriJob>();
			UiActionRequired = string.Empty;
			// This replaces the value set earlier in the constructor. Manual cover selection is
			// the inverse of the automatic image download setting.
			IsManualCoverSelection = !MovieMan.Settings.ProgramSettings.Current.AutomaticallyDownloadImages;
			IsAnalyzeEnabled = MovieMan.Settings.ProgramSettings.Current.DoAnalyze;
			// Settings are read once, at construction. Later settings changes do not reach
			// existing items.
			SearchLanguageCode = MovieMan.Settings.ProgramSettings.Current.WebsearchLocale;

			// -1 marks season and episode as not chosen yet. CanDoSeriesDetailDownload stays false
			// while either number is still -1. The chained assignment sets SeasonNumber first,
			// then EpisodeNumber.
			EpisodeNumber = SeasonNumber = -1;
			// Items start as new. Callers clear this for files that are already known.
			IsNew = true;
			
		}

		/// <summary>
		/// Gets or sets a value indicating whether audio/video analysis is done
		/// </summary>
		public bool IsAnalyzeDone
		{
			get
			{
				return this.isAnalyzeDone;
			}

			set
			{
				this.isAnalyzeDone = value;
				this.OnPropertyChanged("IsAnalyzeDone");
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether audio/video analysis is enabled
		/// </summary>
		public bool IsAnalyzeEnabled
		{
			get
			{
				return this.isAnalyzeEnabled;
			}

			set
			{
				this.isAnalyzeEnabled = value;
				this.OnPropertyChanged("IsAnalyzeEnabled");
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether manual cover selection is enabled
		/// </summary>
		public bool IsManualCoverSelection
		{
			get
			{
				return this.isManualCoverSelection;
			}

			set
			{
				this.isManualCoverSelection = value;
				this.OnPropertyChanged("IsManualCoverSelection");
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether cover download is done
		/// </summary>
		public bool IsCoverDownloadDone
		{
			get
			{
				return this.isCoverDownloadDone;
			}

			set
			{
				this.isCoverDownloadDone = value;
				this.OnPropertyChanged("IsCoverDownloadDone");
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether cover download is enabled
		/// </summary>
		public bool IsCoverDownloadEnabled
		{
			get
			{
				return this.isCoverDownloadEnabled;
			}

			set
			{
				this.isCoverDownloadEnabled = value;
				this.OnPropertyChanged("IsCoverDownloadEnabled");
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether a movie websearch is done
		/// </summary>
		public bool IsMovieWebsearchDone
		{
			get
			{
				return this.isMovieWebsearchDone;
			}

			set
			{
				this.isMovieWebsearchDone = value;
				this.OnPropertyChanged("IsMovieWebsearchDone");
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether a movie websearch is enabled
		/// </summary>
		public bool IsMovieWebsearchEnabled
		{
			get
			{
				return this.isMovieWebsearchEnabled;
			}

			set
			{
				this.isMovieWebsearchEnabled = value;
				this.OnPropertyChanged("IsMovieWebsearchEnabled");
				// CanEnterMovieName is derived from this flag. It must be raised here or bindings
				// keep the old value.
				this.OnPropertyChanged("CanEnterMovieName");
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether a series websearch is done
		/// </summary>
		public bool IsSeriesWebsearchDone
		{
			get
			{
				return this.isSeriesWebsearchDone;
			}

			set
			{
				this.isSeriesWebsearchDone = value;
				this.OnPropertyChanged("IsSeriesWebsearchDone");
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether a series websearch is enabled
		/// </summary>
		public bool IsSeriesWebsearchEnabled
		{
			get
			{
				return this.isSeriesWebsearchEnabled;
			}

			set
			{
				this.isSeriesWebsearchEnabled = value;
				this.OnPropertyChanged("IsSeriesWebsearchEnabled");
				// CanEnterSeriesName is derived from this flag and is raised only from here.
				this.OnPropertyChanged("CanEnterSeriesName");
			}
		}

		/// <summary>
		/// Gets a value indicating whether can do movie artwork download
		/// </summary>
		public bool CanDoMovieArtworkDownload
		{
			// A null or empty TmdbId means no movie artwork download is possible.
			get { return !String.IsNullOrEmpty(Data.TmdbId); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this file is new
		/// </summary>
		public bool IsNew { get; set; }
		/// <summary>
		/// Gets or sets a value indicating whether we are done with the update process for this item
		/// </summary>
		public bool IsUpdateFinished
		{
			get
			{
				return this.isUpdateFinished;
			}

			set
			{
				this.isUpdateFinished = value;
				this.OnPropertyChanged("IsUpdateFinished");
			}
		}

		/// <summary>
		/// Gets or sets the season number for the episode
		/// </summary>
		public int SeasonNumber
		{
			get
			{
				return this.seasonNumber;
			}

			set
			{
				this.seasonNumber = value;
				this.OnPropertyChanged("SeasonNumber");
				// CanDoSeriesDetailDownload depends on the season number, so it is raised with it.
				this.OnPropertyChanged("CanDoSeriesDetailDownload");
			}
		}

		/// <summary>
		/// Gets or sets the episode number for the episode
		/// </summary>
		public int EpisodeNumber
		{
			get
			{
				return this.episodeNumber;
			}

			set
			{
				this.episodeNumber = value;
				this.OnPropertyChanged("EpisodeNumber");
				// CanDoSeriesDetailDownload depends on the episode number, so it is raised with
				// it.
				this.OnPropertyChanged("CanDoSeriesDetailDownload");
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the websearch thread is busy
		/// </summary>
		public bool IsBusy
		{
			get
			{
				return this.isBusy;
			}

			set
			{
				this.isBusy = value;
				this.OnPropertyChanged("IsBusy");

				// Clearing the busy flag always overwrites Status with "Ready", whatever was shown
				// while busy. Setting it to true leaves Status unchanged.
				if (!value)
				{
					this.Status = "Ready";
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether user can enter name myself
		/// </summary>
		public bool CanEnterMovieName
		{
			get
			{
				return IsMovieWebsearchEnabled;
			}
		}

		/// <summary>
		/// Gets a value indicating whether user can choose from a list
		/// </summary>
		public bool CanChooseMovieResult
		{
			get
			{
				return IsMovieWebsearchEnabled && this.MovieWebsearchResults.Count > 0;
			}
		}

		/// <summary>
		/// Gets a value indicating whether can choose artwork (either from movie or series details)
		/// </summary>
		public bool CanSelectArtwork
		{
			get
			{
				// The result is true if either search is enabled and at least one image is loaded.
				// ImageData is created in the constructor, so Count is safe unless ImageData is
				// later replaced with null.
				return (this.IsSeriesWebsearchEnabled || this.IsMovieWebsearchEnabled) && ImageData.Count > 0;
			}
		}

		/// <summary>
		/// Gets a value indicating whether user can enter name myself
		/// </summary>
		public bool CanEnterSeriesName
		{
			get { return IsSeriesWebsearchEnabled; }
		}

		/// <summary>
		/// Gets a value indicating whether user can choose from a list
		/// </summary>
		public bool CanChooseSeriesResult
		{
			get
			{
				// Once a series is selected, the result list is no longer offered for choice.
				return IsSeriesWebsearchEnabled && this.SeriesWebsearchResults.Count > 0 && SelectedSeries == null;
			}
		}

		/// <summary>
		/// Gets a value indicating whether can select the series/season/episode numbers
		/// </summary>
		public bool CanSelectSeasonAndEpisode
		{
			get
			{
				// Season and episode can be picked only after a series is selected and the series
				// search has reached InformationDownload.
				return SelectedSeries != null && SeriesWebsearchStatus == SeriesWebsearchState.InformationDownload;
			}
		}

		/// <summary>
		/// Gets a value indicating whether can do series detail download
		/// </summary>
		public bool CanDoSeriesDetailDownload
		{
			get
			{
				// -1 is the "not chosen" value set in the constructor. 0 counts as a valid number
				// here.
				return SelectedSeries != null && EpisodeNumber != -1 && SeasonNumber != -1;
			}
		}

		/// <summary>
		/// Gets the list of images to download
		/// </summary>
		public List<ImageUriJob> Images { get; private set; }

		/// <summary>
		/// Gets or sets how many items out of imagecount we've done
		/// </summary>
		public int WorkedCount { get; set; }

		/// <summary>
		/// Gets the short name
		/// </summary>
		public string ShortName { get { return this.Data.FileNameExtension; } }

		/// <summary>
		/// Gets or sets the search language code
		/// </summary>
		public string SearchLanguageCode { get; set; }

		/// <summary>
		/// Gets the name with its folder
		/// </summary>
		public string Name { get { return Data.FileName + " in " + Data.FileFolderName; } }

		/// <summary>
		/// Gets or sets the data of this item
		/// </summary>
		public MediaFile Data { get; set; }

		/// <summary>
		/// Gets or sets the status
		/// </summary>
		public string Status
		{
			get
			{
				return this.status;
			}

			set
			{
				// Unlike the other setters, this one raises PropertyChanged only when the text
				// actually changes.
				if (this.status != value)
				{
					this.status = value;
					this.OnPropertyChanged("Status");
				}
			}
		}

		/// <summary>
		/// Gets or sets the error description
		/// </summary>
		public string Error
		{
			get
			{
				return this.error;
			}

			set
			{
				this.error = value;
				this.OnPropertyChanged("Error");
			}
		}

		/// <summary>
		/// Gets or sets the ui action required
		/// </summary>
		public string UiActionRequired
		{
			get
			{
				return uiActionRequired;
			}

			set
			{
				uiActionRequired = value;
				OnPropertyChanged("UiActionRequired");
			}
		}

		/// <summary>
		/// Gets or sets he user chosen movie name
		/// </summary>
		public string UserMovieSearchName
		{
			get
			{
				return this.userMovieSearchName;
			}

			set
			{
				this.userMovieSearchName = value;
				this.OnPropertyChanged("UserMovieSearchName");
			}
		}

		/// <summary>
		/// Last used search name
		/// </summary>
		public string LastUserMovieSearchName { get; set; }

		/// <summary>
		/// Gets or sets he user chosen Series name
		/// </summary>
		public string UserSeriesSearchName
		{
			get
			{
				return this.userSeriesSearchName;
			}

			set
			{
				this.userSeriesSearchName = value;
				this.OnPropertyChanged("UserSeriesSearchName");
			}
		}

		/// <summary>
		/// Last used UserSeriesSearchName
		/// </summary>
		public string LastUserSeriesSearchName { get; set; }

		/// <summary>
		/// Gets or sets the analyzesttate
		/// </summary>
		public AnalyzeState AnalyzeStatus
		{
			get
			{
				return analyzeStatus;
			}
			set
			{
				this.analyzeStatus = value;
				this.OnPropertyChanged("AnalyzeStatus");
			}
		}

		/// <summary>
		/// Gets or sets the movie websearch state
		/// </summary>
		public MovieWebsearchState MovieWebsearchStatus
		{
			get
			{
				return movieWebsearchStatus;
			}
			set
			{
				this.movieWebsearchStatus = value;
				this.OnPropertyChanged("MovieWebsearchStatus");
				// CanChooseMovieResult and CanSelectArtwork are refreshed for bindings when this
				// status is set. The result and image counts are read at that moment.
				this.OnPropertyChanged("CanChooseMovieResult");
				this.OnPropertyChanged("CanSelectArtwork");
			}
		}

		/// <summary>
		/// Gets or sets the series websearch state
		/// </summary>
		public SeriesWebsearchState SeriesWebsearchStatus
		{
			get
			{
				return seriesWebsearchStatus;
			}
			set
			{
				this.seriesWebsearchStatus = value;
				this.OnPropertyChanged("SeriesWebsearchStatus");
				// The series Can* flags are refreshed from here. CanSelectSeasonAndEpisode depends
				// directly on this status.
				this.OnPropertyChanged("CanChooseSeriesResult");
				this.OnPropertyChanged("CanSelectSeasonAndEpisode");
				this.OnPropertyChanged("CanSelectArtwork");
			}
		}

		/// <summary>
		/// Gets or sets the movie image download state
		/// </summary>
		public ImageDownloadState MovieImageWebsearchStatus
		{
			get
			{
				return movieImageWebsearchStatus;
			}
			set
			{
				this.movieImageWebsearchStatus = value;
				this.OnPropertyChanged("MovieImageWebsearchStatus");
				// CanSelectArtwork is also refreshed when the image download state changes.
				this.OnPropertyChanged("CanSelectArtwork");
			}
		}

		/// <summary>
		/// Gets or sets the series suggestions
		/// </summary>
		public NameSuggestions SeriesSuggestions
		{
			get
			{
				return this.seriesSuggestions;
			}
			set
			{
				this.seriesSuggestions = value;
				this.OnPropertyChanged("SeriesSuggestions");
			}
		}

		/// <summary>
		/// Gets or sets the season number suggestion
		/// </summary>
		public int SuggestedSeasonNumber
		{
			get
			{
				return this.suggestedSeasonNumber;
			}
			set
			{
				this.suggestedSeasonNumber = value;
				this.OnPropertyChanged("SuggestedSeasonNumber");
			}
		}

		/// <summary>
		/// Gets or sets the episode number suggestion
		/// </summary>
		public int SuggestedEpisodeNumber
		{
			get
			{
				return this.suggestedEpisodeNumber;
			}
			set
			{
				this.suggestedEpisodeNumber = value;
				this.OnPropertyChanged("SuggestedEpisodeNumber");
			}
		}

		/// <summary>
		/// Gets or sets the movie suggestions
		/// </summary>
		public NameSuggestions MovieSuggestions
		{
			get
			{
				return this.movieSuggestions;
			}
			set
			{
				this.movieSuggestions = value;
				this.OnPropertyChanged("MovieSuggestions");
			}
		}

		/// <summary>
		/// Gets or sets the collection of images
		/// </summary>
		public ObservableCollection<WebImage> ImageData { get; set; }

		/// <summary>
		/// Gets or sets the resultset of websearches
		/// </summary>
		public ObservableCollection<MovieWebsearchResult> MovieWebsearchResults
		{
			get
			{
				return this.movieWebsearchResults;
			}
			set
			{
				this.movieWebsearchResults = value;
				this.OnPropertyChanged("MovieWebsearchResults");
			}
		}

		/// <summary>
		/// Gets or sets the resultset of websearches
		/// </summary>
		public ObservableCollection<SeriesWebsearchResult> SeriesWebsearchResults
		{
			get
			{
				return this.seriesWebsearchResults;
			}
			set
			{
				this.seriesWebsearchResults = value;
				this.OnPropertyChanged("SeriesWebsearchResults");
			}
		}

		/// <summary>
		/// Gets or sets the selected series object
		/// </summary>
		public ThetvdbCachedSeries SelectedSeries
		{
			get
			{
				return this.selectedSeries;
			}
			set
			{
				this.selectedSeries = value;
				this.OnPropertyChanged("SelectedSeries");
				// The derived flags read SelectedSeries. Setting it to null turns the last two false.
				this.OnPropertyChanged("CanChooseSeriesResult");
				this.OnPropertyChanged("CanSelectSeasonAndEpisode");
				this.OnPropertyChanged("CanDoSeriesDetailDownload");
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether is issue with this file
		/// </summary>
		public bool HasIssue { get; set; }

		/// <summary>
		/// Gets or sets the kind of issue
		/// </summary>
		public IssueKind Issue { get; set; }

		/// <summary>
		/// Gets a value indicating whether this item seems to be finished
		/// </summary>
		public bool SeemsFinished
		{
			get
			{
				// An enabled step counts only once its Done flag is set, and a disabled step
				// counts as finished. Only Cinema and Series files need a websearch. Other types
				// skip that check. For example, a Series file with series search enabled and done,
				// analysis disabled, and cover download enabled but not done gives false.
				return
					(Data.Type == MovieType.Cinema ? !this.IsMovieWebsearchEnabled || this.IsMovieWebsearchDone :
					Data.Type == MovieType.Series ? !this.IsSeriesWebsearchEnabled || this.IsSeriesWebsearchDone :
					true) &&
					(!this.IsAnalyzeEnabled || this.IsAnalyzeDone) &&
					(!this.IsCoverDownloadEnabled || this.IsCoverDownloadDone);
			}
		}

		/// <summary>
		/// String representation of the mediafile
		/// </summary>
		/// <returns>A string with the ids</returns>
		public override string ToString()
		{
			// Only ToString tolerates a null Data. Name, ShortName, CanDoMovieArtworkDownload and
			// SeemsFinished dereference it.
			if (Data != null)
			{
				switch (Data.Type)
				{
				case MovieType.Cinema:
						return string.Format("{0} is {1}", this.ShortName, this.Data.FilmName);
				case MovieType.Series:
						// Numbers are not zero-padded, so season 3, episode 7 prints as "S3E7".
						// Unset numbers print as "S-1E-1". When no series is selected, the series
						// name is empty.
						return string.Format("{0} is {1} S{2}E{3}: {4}", this.ShortName, this.SelectedSeries == null ? string.Empty : this.SelectedSeries.Name, this.SeasonNumber, this.EpisodeNumber, this.Data.FilmName);
				}
			}

			// This is used when Data is null or the type is neither Cinema nor Series.
			return base.ToString();
		}

		/// <summary>
		/// Event to indicate a propertychanged
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Event to indicate a propertychanged
		/// </summary>
		/// <param name="propertyName">Propertyname that has been changed</param>
		protected virtual void OnPropertyChanged(string propertyName)
		{
			// If nothing has subscribed, no event is raised.
			if (this.PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
