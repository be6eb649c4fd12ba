using FenraNix.Mvvm;
using System.Windows;

namespace MovieMan.View
{
   /// <summary>
   /// Interaction logic for MainWindow.xaml
   /// </summary>
   public partial class MainWindow : Window, IView
   {
      /// <summary>
      /// Hosts the content area; its layout lives in MainWindow.xaml.
      /// </summary>
      public MainWindow()
      {
         // Builds the XAML layout; MainContent exists only after this call.
         InitializeComponent();
      }
   }
}
