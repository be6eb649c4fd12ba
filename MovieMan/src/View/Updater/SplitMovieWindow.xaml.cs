using FenraNix.Mvvm;
using System.Windows;

namespace MovieMan.View.Updater
{
   /// <summary>
   /// Dialog in which the user groups the files of multi-part movie candidates; the Controller
   /// binds it to a SplitMovieViewModel.
   /// </summary>
   public partial class SplitMovieWindow : Window, IView
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="SplitMovieWindow"/> class.
      /// </summary>
      public SplitMovieWindow()
      {
         InitializeComponent();
      }

      private void OkClick(object sender, RoutedEventArgs e)
      {
         DialogResult = true;
      }
   }
}
