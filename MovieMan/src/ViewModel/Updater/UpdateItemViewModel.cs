/*
 * Wraps an UpdateItem for the UI: most properties read and write straight through to the wrapped
 * item and raise a change notification under the same name, and every PropertyChanged event of the
 * item is re-raised as well. Images in ImageData are sorted into CoverData and FanartData by their
 * IsCover flag, kept in step by a CollectionChanged handler that moves with the collection when it
 * is swapped. Commands built in InitShell reset search state or copy UI-only choices (season,
 * episode, cached series) into the item. Equality and hashing follow the wrapped item, and a small
 * factory makes one wrapper per item.
 */
using FenraNix.Mvvm;
using FenraNix.Collections;
using MovieMan.Model.Updater;
using MovieMan.Model.Updater.Thetvdb;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

using TMDbLib.Client;
using TMDbLib.Objects.Search;

namespace MovieMan.ViewModel.Updater
{
	public class UpdateItemViewModel : ViewModelBase, IWrapper<UpdateItem>
	{
		/// <summary>
		/// Held only on the view model and never written to the wrapped item.
		/// </summary>
		private bool isSelected;
		/// <summary>
		/// Staging values for the season, episode and series pickers; they reach the item only
		/// through ApplySeriesSelectionCommand and SelectCachedSeriesCommand.
		/// </summary>
		private int uiSeasonNumber;
		private int uiEpisodeNumber;
		private ThetvdbCachedSeries uiSelectedSeries;
		/// <summary>
		/// Backing lists for CoverData and FanartData, filled only by ImageDataChanged.
		/// </summary>
		private ObservableCollection<WebImage> coverData;
		private ObservableCollection<WebImage> fanartData;

		#region Constructor

		/// <summary>
		/// The two image lists are created before the handler is attached, because ImageDataChanged
		/// adds into them and would fail on null lists.
		/// </summary>
		public UpdateItemViewModel(UpdateItem inner)
		{
			CoverData = new ObservableCollection<WebImage>();
			FanartData = new ObservableCollection<WebImage>();

			Inner = inner;
			// Re-raises each property change of the item under the same name, so bindings on the
			// forwarding properties refresh when the model changes itself.
			Inner.PropertyChanged += (sender, args) => OnPropertyChanged(args.PropertyName);
			ImageData.CollectionChanged += ImageDataChanged;

			// The pickers start from the item's current values; later edits to these staging
			// properties raise no notification and leave the item untouched.
			this.UiEpisodeNumber = inner.EpisodeNumber;
			this.UiSeasonNumber = inner.SeasonNumber;
			this.UiSelectedSeries = inner.SelectedSeries;

			// Command properties are null until InitShell has run.
			this.InitShell();
		}

		#endregion

		#region Data Forwarding Properties

		public AnalyzeState AnalyzeStatus
		{
			get => Inner.AnalyzeStatus;
			set
			{
				Inner.AnalyzeStatus = value;
				OnPropertyChanged(nameof(AnalyzeStatus));
			}
		}
		public bool CanDoMovieArtworkDownload => Inner.CanDoMovieArtworkDownload;

		/// <summary>
		/// Gets a viewmodel describing the item to analyze.
		/// </summary>
		public MediaFileViewModel Data => new MediaFileViewModel(Inner.Data);
		/// <summary>
		/// Swapping the collection moves the CollectionChanged handler from the old instance to the
		/// new one and refills CoverData and FanartData from the new collection's images, so only
		/// the current collection feeds them.
		/// </summary>
		public ObservableCollection<WebImage> ImageData
		{
			get => Inner.ImageData;
			set
			{
				// The handler is detached from the old collection first, so its later changes no
				// longer reach CoverData or FanartData.
				if (Inner.ImageData != null)
					ImageData.CollectionChanged -= ImageDataChanged;

				Inner.ImageData = value;
				CoverData.Clear();
				FanartData.Clear();

				if (value != null)
				{
					ImageData.CollectionChanged += ImageDataChanged;
					// Replays the whole new collection as one Add event; for example, two covers
					// and one fanart yield a CoverData of two and a FanartData of one.
					ImageDataChanged(value, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new List<WebImage>(value)));
				}

				OnPropertyChanged(nameof(ImageData));
			}
		}

		/// <summary>
		/// Gets or sets a list of possible movie posters.
		/// </summary>
		public ObservableCollection<WebImage> CoverData { get => coverData; private set => coverData = value; }
		/// <summary>
		/// Gets or sets a list of possible movie fanarts.
		/// </summary>
		public ObservableCollection<WebImage> FanartData { get => fanartData; private set => fanartData = value; }
		public bool IsAnalyzeDone
		{
			get => Inner.IsAnalyzeDone;
			set
			{
				Inner.IsAnalyzeDone = value;
				OnPropertyChanged(nameof(IsAnalyzeDone));
			}
		}
		public bool IsAnalyzeEnabled
		{
			get => Inner.IsAnalyzeEnabled;
			set
			{
				Inner.IsAnalyzeEnabled = value;
				OnPropertyChanged(nameof(IsAnalyzeEnabled));
			}
		}
		public bool IsBusy
		{
			get => Inner.IsBusy;
			set
			{
				Inner.IsBusy = value;
				OnPropertyChanged(nameof(IsBusy));
			}
		}
		public bool IsCoverDownloadDone
		{
			get => Inner.IsCoverDownloadDone;
			set
			{
				Inner.IsCoverDownloadDone = value;
				OnPropertyChanged(nameof(IsCoverDownloadDone));
			}
		}
		public bool IsCoverDownloadEnabled
		{
			get => Inner.IsCoverDownloadEnabled;
			set
			{
				Inner.IsCoverDownloadEnabled = value;
				OnPropertyChanged(nameof(IsCoverDownloadEnabled));
			}
		}
		public bool IsManualCoverSelection
		{
			get => Inner.IsManualCoverSelection;
			set
			{
				Inner.IsManualCoverSelection = value;
				OnPropertyChanged(nameof(IsManualCoverSelection));
			}
		}
		public bool IsMovieWebsearchDone
		{
			get => Inner.IsMovieWebsearchDone;
			set
			{
				Inner.IsMovieWebsearchDone = value;
				OnPropertyChanged(nameof(IsMovieWebsearchDone));
			}
		}
		public bool IsMovieWebsearchEnabled
		{
			get => Inner.IsMovieWebsearchEnabled;
			set
			{
				Inner.IsMovieWebsearchEnabled = value;
				OnPropertyChanged(nameof(IsMovieWebsearchEnabled));
			}
		}

		/// <summary>
		/// Describes if this item is new in the collection so that the UI can highlight it.
		/// </summary>
		public bool IsNew
		{
			get => Inner.IsNew;
			set
			{
				Inner.IsNew = value;
				OnPropertyChanged(nameof(IsNew));
			}
		}
		public bool IsSeriesWebsearchDone
		{
			get => Inner.IsSeriesWebsearchDone;
			set
			{
				Inner.IsSeriesWebsearchDone = value;
				OnPropertyChanged(nameof(IsSeriesWebsearchDone));
			}
		}
		public bool IsSeriesWebsearchEnabled
		{
			get => Inner.IsSeriesWebsearchEnabled;
			set
			{
				Inner.IsSeriesWebsearchEnabled = value;
				OnPropertyChanged(nameof(IsSeriesWebsearchEnabled));
			}
		}
		/// <summary>
		/// This will be true if there is no further work to be done on this item.
		/// </summary>
		public bool IsUpdateFinished
		{
			get => Inner.IsUpdateFinished;
			set
			{
				Inner.IsUpdateFinished = value;
				OnPropertyChanged(nameof(IsUpdateFinished));
			}
		}
		public string UserSeriesSearchName
		{
			get => Inner.UserSeriesSearchName;
			set
			{
				Inner.UserSeriesSearchName = value;
				OnPropertyChanged(nameof(UserSeriesSearchName));
			}
		}
		public string ShortName
		{
			get
			{
				// The count includes the main file: an item with two additional files shows as
				// "name (3 files)".
				if (Inner.Data.IsMultiMediaFile)
					return String.Format("{0} ({1} files)", Inner.ShortName, Inner.Data.AdditionalFiles.Count + 1);
				else
					return Inner.ShortName;
			}
		}
		public ImageDownloadState MovieImageWebsearchStatus
		{
			get => Inner.MovieImageWebsearchStatus;
			set
			{
				Inner.MovieImageWebsearchStatus = value;
				OnPropertyChanged(nameof(MovieImageWebsearchStatus));
			}
		}
		public NameSuggestions MovieSuggestions
		{
			get => Inner.MovieSuggestions;
			set
			{
				Inner.MovieSuggestions = value;
				OnPropertyChanged(nameof(MovieSuggestions));
			}
		}
		public ObservableCollection<MovieWebsearchResult> MovieWebsearchResults
		{
			get => Inner.MovieWebsearchResults;
			set
			{
				Inner.MovieWebsearchResults = value;
				OnPropertyChanged(nameof(MovieWebsearchResults));
			}
		}
		public MovieWebsearchState MovieWebsearchStatus
		{
			get => Inner.MovieWebsearchStatus;
			set
			{
				Inner.MovieWebsearchStatus = value;
				OnPropertyChanged(nameof(MovieWebsearchStatus));
			}
		}
		public NameSuggestions SeriesSuggestions
		{
			get => Inner.SeriesSuggestions;
			set
			{
				Inner.SeriesSuggestions = value;
				OnPropertyChanged(nameof(SeriesSuggestions));
			}
		}
		public SeriesWebsearchState SeriesWebsearchStatus
		{
			get => Inner.SeriesWebsearchStatus;
			set
			{
				Inner.SeriesWebsearchStatus = value;
				OnPropertyChanged(nameof(SeriesWebsearchStatus));
			}
		}
		/// <summary>
		/// Status displayed in the UI as a label.
		/// </summary>
		public string Status
		{
			get => Inner.Status;
			set
			{
				Inner.Status = value;
				OnPropertyChanged(nameof(Status));
			}
		}
		public string UiActionRequired
		{
			get => Inner.UiActionRequired;
			set
			{
				Inner.UiActionRequired = value;
				OnPropertyChanged(nameof(UiActionRequired));
			}
		}
		public string UserMovieSearchName
		{
			get => Inner.UserMovieSearchName;
			set
			{
				Inner.UserMovieSearchName = value;
				OnPropertyChanged(nameof(UserMovieSearchName));
			}
		}
		public string Name => Inner.Name;
		public bool CanChooseMovieResult => Inner.CanChooseMovieResult;
		public bool CanEnterMovieName => Inner.CanEnterMovieName;
		public bool CanEnterSeriesName => Inner.CanEnterSeriesName;
		public bool CanSelectArtwork => Inner.CanSelectArtwork;
		public bool CanSelectSeasonAndEpisode => Inner.CanSelectSeasonAndEpisode;
		public bool CanChooseSeriesResult => Inner.CanChooseSeriesResult;
		public string Error
		{
			get => Inner.Error;
			set
			{
				Inner.Error = value;
				OnPropertyChanged(nameof(Error));
			}
		}
		public int WorkedCount
		{
			get => Inner.WorkedCount;
			set
			{
				Inner.WorkedCount = value;
				OnPropertyChanged(nameof(WorkedCount));
			}
		}
		public ObservableCollection<SeriesWebsearchResult> SeriesWebsearchResults
		{
			get => Inner.SeriesWebsearchResults;
			set
			{
				Inner.SeriesWebsearchResults = value;
				OnPropertyChanged(nameof(SeriesWebsearchResults));
			}
		}
		public int EpisodeNumber
		{
			get => Inner.EpisodeNumber;
			set
			{
				Inner.EpisodeNumber = value;
				OnPropertyChanged(nameof(EpisodeNumber));
			}
		}
		public int SeasonNumber
		{
			get => Inner.SeasonNumber;
			set
			{
				Inner.SeasonNumber = value;
				OnPropertyChanged(nameof(SeasonNumber));
			}
		}
		public ThetvdbCachedSeries SelectedSeries
		{
			get => Inner.SelectedSeries;
			set
			{
				Inner.SelectedSeries = value;
				OnPropertyChanged(nameof(SelectedSeries));
			}
		}
		public int SuggestedEpisodeNumber
		{
			get => Inner.SuggestedEpisodeNumber;
			set
			{
				Inner.SuggestedEpisodeNumber = value;
				OnPropertyChanged(nameof(SuggestedEpisodeNumber));
			}
		}
		public int SuggestedSeasonNumber
		{
			get => Inner.SuggestedSeasonNumber;
			set
			{
				Inner.SuggestedSeasonNumber = value;
				OnPropertyChanged(nameof(SuggestedSeasonNumber));
			}
		}
		public string SearchLanguageCode
		{
			get => Inner.SearchLanguageCode;
			set
			{
				Inner.SearchLanguageCode = value;
				OnPropertyChanged(nameof(SearchLanguageCode));
			}
		}
		/// <summary>
		/// Unlike most properties here, the value lives on the view model, so different wrappers of
		/// the same item keep their own selection.
		/// </summary>
		public bool IsSelected
		{
			get => isSelected;
			set
			{
				isSelected = value;
				OnPropertyChanged(nameof(IsSelected));
			}
		}
		/// <summary>
		/// These setters raise no change notification, so the UI writes into them but is not told
		/// when code changes them.
		/// </summary>
		public int UiSeasonNumber { get => uiSeasonNumber; set => uiSeasonNumber = value; }
		public int UiEpisodeNumber { get => uiEpisodeNumber; set => uiEpisodeNumber = value; }
		public ThetvdbCachedSeries UiSelectedSeries { get => uiSelectedSeries; set => uiSelectedSeries = value; }
		/// <summary>
		/// Read from the shared provider on every access rather than stored per item.
		/// </summary>
		public List<ThetvdbCachedSeries> CachedSeries => ThetvdbSeriesCacheInfoProvider.Current.CachedSeries;
		public bool HasIssue
		{
			get => Inner.HasIssue;
			set
			{
				Inner.HasIssue = value;
				OnPropertyChanged(nameof(HasIssue));
			}
		}
		public List<ImageUriJob> Images => Inner.Images;
		public IssueKind Issue
		{
			get => Inner.Issue;
			set
			{
				Inner.Issue = value;
				OnPropertyChanged(nameof(Issue));
			}
		}
		#endregion

		#region Commands

		public InjectionCommand FinishArtworkSelectionCommand { get; private set; }
		public InjectionCommand ResearchMovieCommand { get; private set; }
		public InjectionCommand ResearchSeriesCommand { get; private set; }
		public InjectionCommand ApplySeriesSelectionCommand { get; private set; }
		public InjectionCommand SelectCachedSeriesCommand { get; private set; }

		#endregion

		// Hack properties
		public UpdateItem Inner { get; set; }

		public override void InitShell()
		{
			/* User finished with selecting a movie artwork. */
			FinishArtworkSelectionCommand = new InjectionCommand(param =>
			{
				// Only advances from ImageSelection to ImageDownload; in any other state the
				// command does nothing.
				if (this.MovieImageWebsearchStatus == ImageDownloadState.ImageSelection)
					this.MovieImageWebsearchStatus = ImageDownloadState.ImageDownload;
			});

			/* Original web search was not good - try another serch name. */
			ResearchMovieCommand = new InjectionCommand(param =>
			{
				// The results, the offered artwork and the queued images are cleared and the done
				// flags reset before the status changes. Anything reacting to NameSearch then sees
				// an item with nothing of the previous film.
				MovieWebsearchResults.Clear();
				ImageData.Clear();
				Images.Clear();
				IsMovieWebsearchDone = false;
				IsCoverDownloadDone = false;

				// The remembered search name is emptied so no earlier name stays recorded on the
				// item.
				Inner.LastUserMovieSearchName = String.Empty;
				MovieWebsearchStatus = MovieWebsearchState.NameSearch;
			});

			// Mirrors ResearchMovieCommand: results, selected series and the done flag are reset
			// before the status moves to NameSearch, so anything reacting to that status sees no
			// earlier series.
			ResearchSeriesCommand = new InjectionCommand(param =>
			{
				SeriesWebsearchResults.Clear();
				SelectedSeries = null;
				IsSeriesWebsearchDone = false;

				Inner.LastUserSeriesSearchName = String.Empty;
				SeriesWebsearchStatus = SeriesWebsearchState.NameSearch;
			});

			ApplySeriesSelectionCommand = new InjectionCommand(param =>
			{
				// Copies the staged picker values into the item; the forwarding setters raise the
				// SeasonNumber and EpisodeNumber notifications.
				SeasonNumber = UiSeasonNumber;
				EpisodeNumber = UiEpisodeNumber;
			});

			SelectCachedSeriesCommand = new InjectionCommand(param =>
			{
				// The series is set before the status changes, so anything reacting to
				// InformationDownload already finds the chosen series on the item.
				SelectedSeries = UiSelectedSeries;
				SeriesWebsearchStatus = SeriesWebsearchState.InformationDownload;
			});
		}


		/// <summary>
		/// Keeps CoverData and FanartData in step with ImageData: each image goes to CoverData when
		/// IsCover is true and to FanartData when it is false, and removals take it out of the same
		/// list.
		/// </summary>
		private void ImageDataChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					foreach (WebImage image in e.NewItems)
					{
						if (image.IsCover == true)
							CoverData.Add(image);
						else if (image.IsCover == false)
							FanartData.Add(image);
					}
					break;
				case NotifyCollectionChangedAction.Remove:
					foreach (WebImage image in e.OldItems)
					{
						if (image.IsCover == true)
							CoverData.Remove(image);
						else if (image.IsCover == false)
							FanartData.Remove(image);
					}
					break;
				case NotifyCollectionChangedAction.Replace:
					// Should not be required.
					break;
				case NotifyCollectionChangedAction.Move:
					// Should not be required.
					break;
				// Raised when ImageData is cleared, as ResearchMovieCommand does; both lists are
				// emptied without looking at individual images.
				case NotifyCollectionChangedAction.Reset:
					CoverData.Clear();
					FanartData.Clear();
					break;
				default:
					// Any action outside the five handled ones throws instead of being ignored.
					throw new ArgumentOutOfRangeException();
			}

			/* Notify the UI that it needs to request a coverflow reupdate. */
			OnPropertyChanged(nameof(CoverData));
			// Both notifications are raised after every event, including Replace and Move, where
			// the lists are left unchanged.
			OnPropertyChanged(nameof(FanartData));
		}

		/// <summary>
		/// Relies on UpdateItem's own Equals to tell whether this wrapper belongs to the given
		/// item.
		/// </summary>
		public bool IsWrapping(UpdateItem item)
		{
			return Inner.Equals(item);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as UpdateItemViewModel);
		}

		/// <summary>
		/// Null gives false and the same reference gives true; otherwise two wrappers are equal
		/// when their items are, compared with static object.Equals so a null Inner on either side
		/// is handled.
		/// </summary>
		public bool Equals(UpdateItemViewModel other)
		{
			if (ReferenceEquals(null, other)) return false;
			if (ReferenceEquals(this, other)) return true;
			return Equals(other.Inner, Inner);
		}

		/// <summary>
		/// Hashes the wrapped item, or 0 when there is none, matching Equals, which also compares
		/// only the items.
		/// </summary>
		public override int GetHashCode()
		{
			return Inner != null ? Inner.GetHashCode() : 0;
		}

		public static bool operator ==(UpdateItemViewModel left, UpdateItemViewModel right)
		{
			// Static object.Equals treats two nulls as equal and one null as unequal, and
			// otherwise calls the overridden Equals, so these operators compare wrapped items, not
			// references.
			return Equals(left, right);
		}

		public static bool operator !=(UpdateItemViewModel left, UpdateItemViewModel right)
		{
			return !Equals(left, right);
		}

		public override string ToString()
		{
			// Shows whatever text the wrapped item gives for itself.
			return Inner.ToString();
		}
	}

	/// <summary>
	/// Builds a fresh wrapper on every call; wrappers made for the same item still compare equal
	/// because equality follows the item.
	/// </summary>
	public class UpdateItemViewModelFactory : IWrapperFactory<UpdateItemViewModel, UpdateItem>
	{
		public UpdateItemViewModel WrapItem(UpdateItem item)
		{
			return new UpdateItemViewModel(item);
		}
	}
}
