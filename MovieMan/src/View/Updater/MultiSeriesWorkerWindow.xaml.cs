using System.Windows;

namespace MovieMan.View.Updater
{
   /// <summary>
   /// The multi-episode updater window (WindowKind.MultiEpisodeUpdaterWindow); it hosts the
   /// <see cref="MultiSeriesWorkerView"/>.
   /// </summary>
   public partial class MultiSeriesWorkerWindow : Window
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="MultiSeriesWorkerWindow"/> class.
      /// </summary>
      public MultiSeriesWorkerWindow()
      {
         InitializeComponent();
      }
   }
}
