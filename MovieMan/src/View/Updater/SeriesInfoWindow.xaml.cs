using FenraNix.Mvvm;
using System.Windows;

namespace MovieMan.View.Updater
{
   /// <summary>
   /// Browses the local TheTVDB cache: the cached series, and for the selected one its data,
   /// seasons and episodes. The Controller binds a CachedSeriesInfoViewModel.
   /// </summary>
   public partial class SeriesInfoWindow : Window, IView
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="SeriesInfoWindow"/> class.
      /// </summary>
      public SeriesInfoWindow()
      {
         InitializeComponent();
      }
   }
}
