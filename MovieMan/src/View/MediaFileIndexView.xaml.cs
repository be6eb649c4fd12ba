using FenraNix.Mvvm;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using MovieMan.ViewModel;
using Controller = MovieMan.ViewModel.Controller;

namespace MovieMan.View
{
   /// <summary>
   /// Lists the playlists of the index; the one selected is shown by the items view.
   /// </summary>
   public partial class MediaFileIndexView : UserControl, IView
   {
      public MediaFileIndexView()
      {
         InitializeComponent();

         // A reloaded index comes with a new view model, which the view then shows.
         Controller.Current.PropertyChanged += ControllerPropertyChanged;
         Loaded += (s, a) =>
         {
            if (HardcodedList.SelectedItem == null && FixedList.SelectedItem == null && SmartList.SelectedItem == null)
               ShowAllMedia();
         };
      }

      private MediaFileIndexViewModel ViewModel
      {
         get { return (MediaFileIndexViewModel)DataContext; }
      }

      private void ControllerPropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         if (e.PropertyName == "IndexViewModel" && DataContext != Controller.Current.IndexViewModel)
         {
            DataContext = Controller.Current.IndexViewModel;
            ShowAllMedia();
         }
      }

      private void ShowAllMedia()
      {
         HardcodedList.SelectedIndex = 0;
         ViewModel.RaiseSelectedItemChanged(ViewModel.HardcodedPlaylists.First());
      }

      /// <summary>
      /// One playlist is shown at a time, so the other lists give up their selection.
      /// </summary>
      private void PlaylistSelectionChanged(object sender, SelectionChangedEventArgs e)
      {
         if (e.AddedItems.Count == 0)
            return;

         foreach (ListBox list in new[] { HardcodedList, FixedList, SmartList }.Where(x => x != sender))
         {
            list.SelectedItem = null;
         }
         ViewModel.RaiseSelectedItemChanged((MediaFilePlaylistViewModelBase)e.AddedItems[0]);
      }

      /// <summary>
      /// The name box of a playlist being renamed takes the keyboard; queued, so that a closing
      /// menu does not take the focus back.
      /// </summary>
      private void NameBoxIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
      {
         if ((bool)e.NewValue)
         {
            TextBox box = (TextBox)sender;
            Dispatcher.BeginInvoke(new Action(() =>
            {
               box.Focus();
               box.SelectAll();
            }), DispatcherPriority.Input);
         }
      }

      private void NameBoxKeyDown(object sender, KeyEventArgs e)
      {
         if (e.Key == Key.Enter)
            EndRenaming(sender);
      }

      private void NameBoxLostFocus(object sender, RoutedEventArgs e)
      {
         EndRenaming(sender);
      }

      private static void EndRenaming(object nameBox)
      {
         ((MediaFilePlaylistViewModelBase)((FrameworkElement)nameBox).DataContext).IsRenaming = false;
      }
   }
}
