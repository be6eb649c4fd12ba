using FenraNix.Mvvm;
using System.Windows;
using System.Windows.Controls;
using MovieMan.ViewModel;

namespace MovieMan.View
{
   /// <summary>
   /// Dialog listing the media files of another index; the Controller binds its
   /// ChooseMediaFilesViewModel. The list's selection is mirrored into SelectedItems, and Import
   /// returns the dialog result true, on which the opener imports the selection.
   /// </summary>
   public partial class ChooseMediaFilesWindow : Window, IView
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="ChooseMediaFilesWindow"/> class.
      /// </summary>
      public ChooseMediaFilesWindow()
      {
         InitializeComponent();
      }

      /// <summary>
      /// A list's SelectedItems cannot be bound, so each change is passed on here.
      /// </summary>
      private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
      {
         ChooseMediaFilesViewModel viewModel = DataContext as ChooseMediaFilesViewModel;
         if (viewModel == null)
            return;

         foreach (MediaFileViewModel item in e.RemovedItems)
            viewModel.SelectedItems.Remove(item);
         foreach (MediaFileViewModel item in e.AddedItems)
            viewModel.SelectedItems.Add(item);
      }

      private void OnOkClick(object sender, RoutedEventArgs e)
      {
         DialogResult = true;
      }
   }
}
