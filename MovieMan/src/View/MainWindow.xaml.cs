using FenraNix.Mvvm;
using System.Windows;
using MovieMan.ViewModel;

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

      /// <summary>
      /// Starts the tasks that need the shown window (monitor, update check, download messages).
      /// </summary>
      private void MainWindowLoaded(object sender, RoutedEventArgs e)
      {
         ((MainWindowViewModel)DataContext).ApplicationStartupCommand.Execute(null);
      }

      private void ExitClick(object sender, RoutedEventArgs e)
      {
         Close();
      }
   }
}
