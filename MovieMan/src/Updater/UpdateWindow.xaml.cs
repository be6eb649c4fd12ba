/*
 * Collects media files, walks each through a web-search step sequence, and hands the finished
 * results to a listener. Files arrive through a file dialog, a recursive folder walk or
 * AddMoviesForEditing, and each becomes a MovieWebSearcher in updateHelper.MovieList, which the
 * movie list view shows. Selecting an item makes it CurrentMovie and binds the details group to
 * it. The search and choose handlers then store the keyword or the chosen id on it, advance its
 * step and poke the movie worker. Applying splits the Completed entries by IsEditMode into new and
 * changed lists, raises ApplyUpdateProcess, and then closes the window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GongSolutions.Wpf.DragDrop;
using GongSolutions.Wpf.DragDrop.Utilities;
using log4net;
using Microsoft.Win32;
using MovieMan.Model;
using MovieMan.Settings;
using MovieMan.Updater.WebSearch;
using Ookii.Dialogs.Wpf;

namespace MovieMan.Updater
{
    /// <summary>
    /// Interaction logic for UpdateWindow.xaml
    /// </summary>
    public partial class UpdateWindow : Window
    {
        #region members

        /// <summary>
        /// Backing store for CurrentMovie. The registered name must match the wrapper property
        /// below for GetValue and SetValue to agree.
        /// </summary>
        public static DependencyProperty CurrentMovieProperty
            = DependencyProperty.Register("CurrentMovie", typeof(MovieWebSearcher), typeof(UpdateWindow));

        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Holds the movie and series lists shown by the two list views, the done list, and the
        /// movie worker that PokeMovieWorker and PleaseStopDownloadingMovies drive.
        /// </summary>
        private UpdateHelper updateHelper;

        #endregion

        #region public methods

        /// <summary>
        /// Initialize the updater window
        /// </summary>
        public UpdateWindow()
        {
            InitializeComponent();
            updateHelper = new UpdateHelper();
            // The views use the helper's lists as their sources, so every add and remove below
            // goes through updateHelper rather than the views.
            movieListView.ItemsSource = updateHelper.MovieList;
            seriesListView.ItemsSource = updateHelper.SeriesList;
        }

        MovieWebSearcher CurrentMovie
        {
            get { return (MovieWebSearcher) GetValue(CurrentMovieProperty); }
            set { SetValue(CurrentMovieProperty, value); }
        }

        /// <summary>
        /// Add the passed entries to be edited
        /// </summary>
        /// <param name="movieList">The movies to edit</param>
        public void AddMoviesForEditing(IEnumerable<MediaFile> movieList)
        {
            foreach (MediaFile movie in movieList)
            {
                // IsEditMode marks the entry as an existing record, so OnApplyUpdateProcess
                // reports it under ChangedMedia rather than NewMedia.
                MovieWebSearcher item = new MovieWebSearcher(movie) {IsEditMode = true};
                updateHelper.MovieList.Add(item);
            }
        }

        /// <summary>
        /// Raise the update
        /// </summary>
        protected void OnApplyUpdateProcess()
        {
            // With no subscriber nothing is collected, so ApplyChangesClick just closes the window
            // and the results are dropped.
            if (ApplyUpdateProcess != null)
            {
                // Only Completed entries go out. For example, one Completed new movie, one
                // Completed edited movie and one still at ResultChoose yield one NewMedia item and
                // one ChangedMedia item, and the third is dropped.
                var futureMovies = updateHelper.MovieList.Where(x => x.CurrentStep == SearchStep.Completed && !x.IsEditMode);
                var oldMovies = updateHelper.MovieList.Where(x => x.CurrentStep == SearchStep.Completed && x.IsEditMode);
                var futureSeries = updateHelper.SeriesList.Where(x => x.CurrentStep == SearchStep.Completed && !x.IsEditMode);
                var oldSeries = updateHelper.SeriesList.Where(x => x.CurrentStep == SearchStep.Completed && x.IsEditMode);

                var newMedia = futureMovies.Concat<WebSearchBase>(futureSeries);
                var changedMedia = oldMovies.Concat<WebSearchBase>(oldSeries);

                // ToList runs the deferred queries here, so the handler gets fixed lists rather
                // than queries evaluated later against lists that may have changed.
                ApplyUpdateProcessEventArgs arguments = new ApplyUpdateProcessEventArgs(newMedia.ToList(), changedMedia.ToList());

                ApplyUpdateProcess(this, arguments);
            }
        }

        public event EventHandler<ApplyUpdateProcessEventArgs> ApplyUpdateProcess;

        #endregion

        #region eventhandling

        private void AddMovieFileButtonClick(object sender, RoutedEventArgs e)
        {
            MovieOpenFileDialog();
        }

        private void AddMovieFolderButtonClick(object sender, RoutedEventArgs e)
        {
            MovieOpenFolderDialog();
        }

        private void MovieRemoveItemsClick(object sender, RoutedEventArgs e)
        {
            IEnumerable<MovieWebSearcher> selectedItems = movieListView.SelectedItems.Cast<MovieWebSearcher>();
            // The selection is copied first, because removing items from the source changes
            // SelectedItems and would invalidate enumerating it directly.
            List<MovieWebSearcher> toRemove = new List<MovieWebSearcher>(selectedItems);

            foreach (MovieWebSearcher search in toRemove)
            {
                updateHelper.MovieList.Remove(search);
            }
        }

        private void MovieOpenFileDialog()
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            // Several files may be picked, and each one is filtered by extension in AddMovieFiles.
            fileDialog.Multiselect = true;
            fileDialog.Title = "Wählen Sie Filme aus.";

            if (fileDialog.ShowDialog() == true)
            {
                AddMovieFiles(fileDialog.FileNames);
            }
        }

        private void MovieOpenFolderDialog()
        {
            VistaFolderBrowserDialog folderDialog = new VistaFolderBrowserDialog();
            folderDialog.Description = "Wählen Sie einen Ordner aus.";
            folderDialog.ShowNewFolderButton = false;
            folderDialog.UseDescriptionForTitle = true;
            
            
            if (folderDialog.ShowDialog() == true)
            {
                AddMovieFolder(folderDialog.SelectedPath);
            }
        }

        private void AddMovieFolder(string folderName)
        {
            // Adds the files of this folder, then recurses into each subfolder. A failure reading
            // the files is logged and the subfolders are still visited, and a failure in one
            // subfolder is logged while its siblings continue.
            if (Directory.Exists(folderName))
            {
                try
                {
                    AddMovieFiles(Directory.GetFiles(folderName));
                }
                catch (Exception ex)
                {
                    Logger.ErrorFormat("Error accessing subfiles of {0}: {1}", folderName, ex);
                }

                foreach (string dir in Directory.GetDirectories(folderName))
                {
                    try
                    {
                        AddMovieFolder(dir);
                    }
                    catch (Exception ex)
                    {
                        Logger.ErrorFormat("Error adding folder {0}: {1}", folderName, ex);
                    }
                }
            }
        }

        private void AddMovieFiles(IEnumerable<string> filenames)
        {
            foreach (string filename in filenames)
            {
                try
                {
                    // The extension includes the leading dot, so "film.mkv" gives ".mkv", and the
                    // configured extensions must be in that form to match.
                    string extension = Path.GetExtension(filename);

                    if (ProgramSettings.Current.MediaFileExtensions.Contains(extension))
                    {
                        // Any exception while building the MediaFile is caught below per file, so
                        // one bad path does not stop the remaining files.
                        MediaFile file = new MediaFile(filename);

                        updateHelper.MovieList.Add(new MovieWebSearcher(file));
                    }
                }
                catch (Exception ex)
                {
                    Logger.ErrorFormat("Error adding file {0}: {1}", filename, ex);
                }
            }
        }

        private void MovieListViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The as-cast gives null when nothing is selected, for example after the selected item
            // was removed. The search and choose handlers check for that null.
            CurrentMovie = movieListView.SelectedItem as MovieWebSearcher;
            OnCurrentMovieChanged();
        }

        private void SearchMovieClick(object sender, RoutedEventArgs e)
        {
            // Without a selected movie (none selected yet, or the selected one removed) there is
            // nothing to search for.
            if (CurrentMovie == null)
            {
                return;
            }
            CurrentMovie.NewEntry.EnteredKeyword = movieSearchComboBox.Text;  //Text have to be set this way or the textblock will not get updated because the update is initiated by the backing property.
            // The keyword is stored before the step is set, so the worker, once poked, searches
            // with the text just entered.
            CurrentMovie.SetFirstSearchStep();
            updateHelper.PokeMovieWorker();
        }

        private void MovieSearchComboBoxKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                SearchMovieClick(this, new RoutedEventArgs());
            }
        }

        private void MovieResultComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (movieSearchComboBox.SelectedIndex != -1)
            {
                // Picking an entry applies it at once, the same as pressing the choose button.
                ResultChooseClick(this, null);
            }
        }

        private void ResultChooseClick(object sender, RoutedEventArgs e)
        {
            if (CurrentMovie != null && movieResultComboBox.SelectedIndex != -1)
            {
                // The combo's selected index is used directly as an index into Suggestions, so the
                // combo's items must be in the same order as NewEntry.Suggestions.
                CurrentMovie.NewEntry.SearchTmdId = CurrentMovie.NewEntry.Suggestions[movieResultComboBox.SelectedIndex].Id;
                // Passing true moves an entry at ResultChoose on to InformationDownload, which the
                // poked worker then processes.
                CurrentMovie.SetNextStep(true);
                updateHelper.PokeMovieWorker();
            }
        }


        private void OnCurrentMovieChanged()
        {
            if (CurrentMovie != null)
            {
                groupDetails.DataContext = CurrentMovie;
            }
        }

        private void RefreshClick(object sender, RoutedEventArgs e)
        {
            // The done list is rebuilt on each call, and ItemsSource is reassigned so the list box
            // shows the new list.
            updateHelper.RefreshDoneList();
            doneListBox.ItemsSource = updateHelper.DoneList;
        }

        private void LayoutRootSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selecting the third page of LayoutRoot refreshes the done list, the same as clicking
            // Refresh.
            if (LayoutRoot.SelectedIndex == 2)
            {
                RefreshClick(sender, null);
            }
        }

        private void StopMovieWorkClick(object sender, RoutedEventArgs e)
        {
            // This only sets a flag for the worker to read. Nothing is interrupted here.
            updateHelper.PleaseStopDownloadingMovies = true;
        }

        private void StartMovieWorkClick(object sender, RoutedEventArgs e)
        {
            // The flag is cleared before poking, so the poked worker does not see the old stop
            // request.
            updateHelper.PleaseStopDownloadingMovies = false;
            updateHelper.PokeMovieWorker();
        }

        private void ApplyChangesClick(object sender, RoutedEventArgs e)
        {
            // Listeners receive the results before Close runs.
            OnApplyUpdateProcess();
            Close();
        }

        private void AbortClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion
    }
}
