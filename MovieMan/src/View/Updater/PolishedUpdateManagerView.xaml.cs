using FenraNix.Mvvm;
using System.Windows.Controls;

namespace MovieMan.View.Updater
{
   /// <summary>
   /// Shows the updater's ready, working, finished and issued items; the Controller binds it to a
   /// PolishedUpdateManagerViewModel.
   /// </summary>
   public partial class PolishedUpdateManagerView : UserControl, IView
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="PolishedUpdateManagerView"/> class.
      /// </summary>
      public PolishedUpdateManagerView()
      {
         InitializeComponent();
      }
   }
}
