using System.Windows;

namespace MovieMan.View.Updater
{
   /// <summary>
   /// The updater window (WindowKind.UpdaterWindow); it hosts the <see cref="PolishedUpdateManagerView"/>.
   /// </summary>
   public partial class PolishedUpdateWindow : Window
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="PolishedUpdateWindow"/> class.
      /// </summary>
      public PolishedUpdateWindow()
      {
         InitializeComponent();
      }
   }
}
