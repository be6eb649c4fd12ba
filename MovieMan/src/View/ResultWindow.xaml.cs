using System.Windows;

namespace MovieMan.View
{
   /// <summary>
   /// Window that hosts the <see cref="ResultView"/>.
   /// </summary>
   public partial class ResultWindow : Window
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="ResultWindow"/> class.
      /// </summary>
      public ResultWindow()
      {
         InitializeComponent();
      }
   }
}
