using FenraNix.Mvvm;
using System.Windows;

namespace MovieMan.View
{
   /// <summary>
   /// Dialog of the rating assistant; the Controller binds its RatingAssistantViewModel. OK returns
   /// the dialog result true, on which the opener takes the final score.
   /// </summary>
   public partial class RatingAssistantWindow : Window, IView
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="RatingAssistantWindow"/> class.
      /// </summary>
      public RatingAssistantWindow()
      {
         InitializeComponent();
      }

      private void OnOkClick(object sender, RoutedEventArgs e)
      {
         DialogResult = true;
      }
   }
}
