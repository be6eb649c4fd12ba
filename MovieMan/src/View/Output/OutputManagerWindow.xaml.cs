using System.Windows;

namespace MovieMan.View.Output
{
   /// <summary>
   /// Window that hosts the <see cref="OutputManagerView"/>.
   /// </summary>
   public partial class OutputManagerWindow : Window
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="OutputManagerWindow"/> class.
      /// </summary>
      public OutputManagerWindow()
      {
         InitializeComponent();
      }
   }
}
