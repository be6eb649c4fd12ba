/*
 * Declares an enum of seventeen window kinds with implicit values counting up from zero, so
 * MainWindow is 0 and AboutBox is 16.
 */
namespace MovieMan.ViewModel
{
   /// <summary>
   /// The windows Controller registers and opens.
   /// </summary>
   public enum WindowKind
   {
      MainWindow,
      MultiEpisodeUpdaterWindow,
      MultiFileEditingWindow,
      SettingsWindow,
      SingleFileEditingWindow,
      UpdaterWindow,
      PlaylistEditingWindow,
      SeriesEditingWindow,
      MediaFileResultWindow,
      OutputManagerWindow,
      OutputHelpWindow,
      OutputExecutionWindow,
      RatingAssistantWindow,
      SelectFilesWindow,
      SeriesInfoWindow,
      SplitMovieWindow,
      /// <summary>
      /// A new member placed before this one shifts the numeric value of every member after it.
      /// </summary>
      AboutBox
   }
}
