using System.Globalization;
using System.Windows;
using System.Windows.Markup;

namespace MovieMan.View
{
   /// <summary>
   /// Edits the shared values of several media files. The opener sets a
   /// MultiMediaFileRepresentationViewModel as DataContext; its ApplyCommand writes the ticked
   /// values to every file and closes the window, Cancel closes it without writing.
   /// </summary>
   public partial class MultiMediaFileEditingWindow : Window
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="MultiMediaFileEditingWindow"/> class.
      /// </summary>
      public MultiMediaFileEditingWindow()
      {
         InitializeComponent();

         // Numbers are shown and read in the user's culture, as NumberValidationRule checks them.
         Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);
      }

      private void OnCancelClick(object sender, RoutedEventArgs e)
      {
         Close();
      }
   }
}
