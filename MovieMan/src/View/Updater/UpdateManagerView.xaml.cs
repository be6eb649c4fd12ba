using FenraNix.Mvvm;
using System.Windows.Controls;

namespace MovieMan.View.Updater
{
   /// <summary>
   /// Shows the items of the older update manager; the Controller binds it to an
   /// UpdateManagerViewModel.
   /// </summary>
   public partial class UpdateManagerView : UserControl, IView
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="UpdateManagerView"/> class.
      /// </summary>
      public UpdateManagerView()
      {
         InitializeComponent();
      }
   }
}
