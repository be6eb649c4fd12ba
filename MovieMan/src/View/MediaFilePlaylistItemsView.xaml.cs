using FenraNix.Mvvm;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using MovieMan.ViewModel;
using Controller = MovieMan.ViewModel.Controller;

namespace MovieMan.View
{
   /// <summary>
   /// Shows the items of the current playlist as tiles, a list or series entries; double-click or
   /// Enter activates an item.
   /// </summary>
   public partial class MediaFilePlaylistItemsView : UserControl, IView, IItemNavigator
   {
      public MediaFilePlaylistItemsView()
      {
         InitializeComponent();
      }

      private MediaFilePlaylistItemsViewModel ViewModel
      {
         get { return (MediaFilePlaylistItemsViewModel)DataContext; }
      }

      /// <summary>
      /// Selects the item and scrolls to it; an item outside the current playlist is looked for
      /// among all media.
      /// </summary>
      public void NavigateToItem(MediaFileListViewModel item)
      {
         if (item == null)
            return;

         // The playlist holds its own view models of the files, equal to the given one by id.
         object shown = ItemsList.Items.Cast<object>().FirstOrDefault(x => x.Equals(item));
         if (shown == null)
         {
            MediaFileIndexViewModel index = Controller.Current.IndexViewModel;
            index.RaiseSelectedItemChanged(index.HardcodedPlaylists.First());
            shown = ItemsList.Items.Cast<object>().FirstOrDefault(x => x.Equals(item));
         }

         if (shown != null)
         {
            ItemsList.SelectedItem = shown;
            ItemsList.ScrollIntoView(shown);
            ItemsList.Focus();
         }
      }

      public void SelectAll()
      {
         ItemsList.SelectAll();
      }

      public void DeselectAll()
      {
         ItemsList.UnselectAll();
      }

      /// <summary>
      /// Keeps the view model's selected items in step with the list.
      /// </summary>
      private void ItemsSelectionChanged(object sender, SelectionChangedEventArgs e)
      {
         foreach (MediaFileListViewModel item in e.RemovedItems)
         {
            ViewModel.SelectedItems.Remove(item);
         }
         foreach (MediaFileListViewModel item in e.AddedItems)
         {
            ViewModel.SelectedItems.Add(item);
         }
      }

      private void ItemDoubleClick(object sender, MouseButtonEventArgs e)
      {
         if (e.ChangedButton == MouseButton.Left)
            ViewModel.ActivateItemCommand.Execute(((ListBoxItem)sender).DataContext);
      }

      private void ItemsKeyDown(object sender, KeyEventArgs e)
      {
         if (e.Key == Key.Enter && ItemsList.SelectedItem != null)
            ViewModel.ActivateItemCommand.Execute(ItemsList.SelectedItem);
      }
   }
}
