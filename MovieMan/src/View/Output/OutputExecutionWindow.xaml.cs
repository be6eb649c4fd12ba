using FenraNix.Mvvm;
using System.Windows;

namespace MovieMan.View.Output
{
   /// <summary>
   /// Shows the progress and errors of a running output script; the Controller binds it to the
   /// script's OutputScriptViewModel.
   /// </summary>
   public partial class OutputExecutionWindow : Window, IView
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="OutputExecutionWindow"/> class.
      /// </summary>
      public OutputExecutionWindow()
      {
         InitializeComponent();
      }
   }
}
