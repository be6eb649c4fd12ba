using System.Windows;

namespace MovieMan.View.Output
{
   /// <summary>
   /// Static help for output scripts: the variables that the output actions replace.
   /// </summary>
   public partial class OutputHelpWindow : Window
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="OutputHelpWindow"/> class.
      /// </summary>
      public OutputHelpWindow()
      {
         InitializeComponent();
      }
   }
}
