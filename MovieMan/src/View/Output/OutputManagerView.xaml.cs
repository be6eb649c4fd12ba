using FenraNix.Mvvm;
using System.Windows.Controls;

namespace MovieMan.View.Output
{
   /// <summary>
   /// Lists and edits the output scripts; the Controller binds it to the OutputManagerViewModel.
   /// </summary>
   public partial class OutputManagerView : UserControl, IView
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="OutputManagerView"/> class.
      /// </summary>
      public OutputManagerView()
      {
         InitializeComponent();
      }
   }
}
