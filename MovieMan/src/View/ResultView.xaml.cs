using FenraNix.Mvvm;
using System.Windows.Controls;

namespace MovieMan.View
{
   /// <summary>
   /// Lists media files grouped by the process they belong to; the Controller binds it to a
   /// HandleResultViewModel.
   /// </summary>
   public partial class ResultView : UserControl, IView
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="ResultView"/> class.
      /// </summary>
      public ResultView()
      {
         InitializeComponent();
      }
   }
}
