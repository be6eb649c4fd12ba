using System.Globalization;
using System.Windows;
using System.Windows.Markup;

namespace MovieMan.View
{
   /// <summary>
   /// Dialog for a series' data and artwork; SeriesViewModel.EditSeries sets itself as
   /// DataContext. OK returns the dialog result true, which keeps the edits; Cancel reverts them.
   /// </summary>
   public partial class SeriesEditingWindow : Window
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="SeriesEditingWindow"/> class.
      /// </summary>
      public SeriesEditingWindow()
      {
         InitializeComponent();

         // Numbers are shown and read in the user's culture, as NumberValidationRule checks them.
         Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);
      }

      private void OnOkClick(object sender, RoutedEventArgs e)
      {
         DialogResult = true;
      }
   }
}
