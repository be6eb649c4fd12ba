using FenraNix.Mvvm;
using System.Globalization;
using System.Windows;
using System.Windows.Markup;

namespace MovieMan.View
{
   /// <summary>
   /// Edits one media file: details, cast, technical data, artwork and links. The opener sets a
   /// MediaFileEditingViewModel as DataContext; the window takes the edit snapshot when it is
   /// loaded and reverts the changes on Cancel only. OK and any other close keep them, as in the
   /// other editing dialogs (DeleteFileCommand closes the window and then removes the entry it
   /// wraps).
   /// </summary>
   public partial class MediaFileEditingWindow : Window
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="MediaFileEditingWindow"/> class.
      /// </summary>
      public MediaFileEditingWindow()
      {
         InitializeComponent();

         // Numbers are shown and read in the user's culture, as NumberValidationRule checks them.
         Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);

         Loaded += (s, a) =>
         {
            IEditable editable = DataContext as IEditable;
            if (editable != null)
               editable.BeginEdit();
         };
      }

      private void OnOkClick(object sender, RoutedEventArgs e)
      {
         Close();
      }

      private void OnCancelClick(object sender, RoutedEventArgs e)
      {
         IEditable editable = DataContext as IEditable;
         if (editable != null)
            editable.EndEdit(true);
         Close();
      }
   }
}
