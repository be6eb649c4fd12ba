using System.Windows;

namespace MovieMan.View
{
   /// <summary>
   /// Dialog for a smart playlist's name and filter tree; AutoElementsPlaylistViewModel creates it
   /// with itself as DataContext. OK returns the dialog result true, which keeps the edited rules;
   /// Cancel returns false, which reverts them.
   /// </summary>
   public partial class SmartPlaylistEditingWindow : Window
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="SmartPlaylistEditingWindow"/> class.
      /// </summary>
      public SmartPlaylistEditingWindow()
      {
         InitializeComponent();
      }

      private void OnOkClick(object sender, RoutedEventArgs e)
      {
         DialogResult = true;
      }
   }
}
