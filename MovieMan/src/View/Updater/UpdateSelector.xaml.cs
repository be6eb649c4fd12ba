using System.Windows;
using MovieMan.Model.Updater;
using MovieMan.ViewModel;

namespace MovieMan.View.Updater
{
   /// <summary>
   /// Asks which updater to open: the updater for single files (WindowKind.UpdaterWindow) or the
   /// one for a folder of episodes of one series (WindowKind.MultiEpisodeUpdaterWindow), whose
   /// items go on to the single-file updater for their episode data.
   /// </summary>
   public partial class UpdateSelector : Window
   {
      /// <summary>
      /// The single-file updater, built at once: its update manager must be registered with the
      /// Controller before Startup, because MainWindowViewModel.RegisterUpdater subscribes to it.
      /// </summary>
      private readonly Window updaterWindow;

      private WindowKind chosenUpdater;

      /// <summary>
      /// Initializes a new instance of the <see cref="UpdateSelector"/> class.
      /// </summary>
      public UpdateSelector()
      {
         InitializeComponent();
         updaterWindow = Controller.Current.InitRegisteredWindowKind(WindowKind.UpdaterWindow);
      }

      /// <summary>
      /// Shows the choice and then the chosen updater, each as a dialog.
      /// </summary>
      public void Startup()
      {
         if (ShowDialog() != true)
         {
            updaterWindow.Close();
            return;
         }

         if (chosenUpdater == WindowKind.UpdaterWindow)
         {
            updaterWindow.ShowDialog();
            return;
         }

         PolishedUpdateManager updateManager = Controller.Current.RegisteredUpdateManager;
         Window multiEpisodeWindow = Controller.Current.InitRegisteredWindowKind(WindowKind.MultiEpisodeUpdaterWindow);
         bool handedOver = false;
         // The episodes come with their series chosen; the single-file updater downloads their
         // episode data and artwork, and its Apply brings them into the index.
         Controller.Current.RegisteredMultiSeriesSearcher.Completed += (sender, args) =>
         {
            foreach (UpdateItem item in args.Items)
            {
               updateManager.AllItems.Add(item);
            }
            handedOver = true;
            multiEpisodeWindow.Close();
         };
         multiEpisodeWindow.ShowDialog();

         if (handedOver)
         {
            updaterWindow.ShowDialog();
         }
         else
         {
            updaterWindow.Close();
         }
      }

      private void SingleFilesClick(object sender, RoutedEventArgs e)
      {
         chosenUpdater = WindowKind.UpdaterWindow;
         DialogResult = true;
      }

      private void MultiEpisodeClick(object sender, RoutedEventArgs e)
      {
         chosenUpdater = WindowKind.MultiEpisodeUpdaterWindow;
         DialogResult = true;
      }
   }
}
