using FenraNix.Mvvm;
using System;
using System.Windows;
using System.Windows.Controls;
using MovieMan.ViewModel.Updater;

namespace MovieMan.View.Updater
{
   /// <summary>
   /// Matches a folder of episode files to one series; the Controller binds it to a
   /// MultiSeriesWorkerViewModel.
   /// </summary>
   public partial class MultiSeriesWorkerView : UserControl, IView
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="MultiSeriesWorkerView"/> class.
      /// </summary>
      public MultiSeriesWorkerView()
      {
         InitializeComponent();
         // The layout values are a nested enum, which XAML cannot name.
         StructureBox.ItemsSource = Enum.GetValues(typeof(MovieMan.Model.Updater.MultiEpisodeDataSuggestor.AdditionalParseInformation));
      }

      private void BrowseClick(object sender, RoutedEventArgs e)
      {
         string directory;
         if (UserPromtHelper.Current.PromptOpenFolder(out directory, false, "Select the folder of the series"))
         {
            ((MultiSeriesWorkerViewModel)DataContext).BaseFolder = directory;
         }
      }
   }
}
